using System;

namespace MELMEREN.CodeCompletion // Top Namespace
{
	#region SymbolOperatorCodeNode
	/// <summary>
	/// Represents a user-defined operator (<c>operator +</c> and so on). The parser subclasses it to name it
	/// by its framework name, which depends on the operator and the number of its parameters.
	/// </summary>
	public abstract class SymbolOperatorCodeNode : AbstractNontypeMemberCodeNode
	{
		/// <summary>
		/// Initializes the operator with its modifiers and return type.
		/// </summary>
		protected SymbolOperatorCodeNode(CodeCompletionAdditionals additionals, ITypeLiteral type)
			: base(null, additionals, type)
		{
		}

		/// <inheritdoc/>
		public override CodeCompletionClassification Classification
		{
			get
			{
				return CodeCompletionClassification.SymbolOperator;
			}
		}
	}
	#endregion SymbolOperatorCodeNode
}
