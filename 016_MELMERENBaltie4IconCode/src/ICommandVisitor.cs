namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Tells the kinds of icons apart for the parsers that walk icon collections by hand (method
	/// arguments, method headers).
	/// </summary>
	public interface ICommandVisitor
	{
		bool IsMethodHeaderCommand(IconCommand command);
		bool IsIndentCommand(IconCommand command);
		bool IsLineCommentCommand(IconCommand command);
		bool IsWhitespaceCommand(IconCommand command);
		bool IsTextCommentCommand(IconCommand command);
		bool IsCommaCommand(IconCommand command);
		bool IsOpenParenthesisCommand(IconCommand command);
		bool IsCloseParenthesisCommand(IconCommand command);
		bool IsOpenBraceCommand(IconCommand command);
		bool IsCloseBraceCommand(IconCommand command);
		bool IsOpenSquareBracketCommand(IconCommand command);
		bool IsCloseSquareBracketCommand(IconCommand command);
		bool IsOpenRoundBracketCommand(IconCommand command);
		bool IsCloseRoundBracketCommand(IconCommand command);
		bool IsBlockKeywordCommand(IconCommand command);
		bool IsEndOfLineCommand(IconCommand command);
		bool IsVariableHeaderCommand(IconCommand command);
	}
}
