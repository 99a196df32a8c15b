namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// What an inline C# icon holds, as the tokenizer classifies it after pre-parsing it
	/// with the C# parser; each value maps to its own icon-code symbol.
	/// </summary>
	public enum InlineCodeParseClassification
	{
		Empty = 0,
		Error,
		Comment,
		SingleStatement,
		MultipleStatements,
		ExpressionGeneral,
		ExpressionAssignment,
		ExpressionInvocation,
		ExpressionIncrementDecrement,
		ExpressionNewObject,
		/// <summary>
		/// The head of a statement whose body follows as icons.
		/// </summary>
		PartialIf,
		PartialElse,
		PartialWhile,
		PartialDo,
		PartialFor,
		PartialForeach,
		PartialLock,
		PartialUsing,
		PartialNewObject
	}
}
