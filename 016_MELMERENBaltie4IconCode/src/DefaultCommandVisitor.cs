/*
 * Sorts icon commands into kinds by testing each command's runtime type, so callers can ask
 * whether it is a header, an indent, a comment, punctuation, a block keyword or a line end. Each
 * kind of paired delimiter has one command type, and the open and close checks tell the two apart
 * by the command's IconDirection value, Start or End. Every check uses the is operator, so a
 * subclass of a tested type also matches. One shared visitor is created on the first read of
 * Instance and reused after that.
 */
namespace MELMEREN.Baltie4.IconCode
{
    public class DefaultCommandVisitor : ICommandVisitor
    {

        /// <summary>
        /// Backing field for Instance; it stays null until the property is first read.
        /// </summary>
        private static ICommandVisitor instance;

        public bool IsMethodHeaderCommand(IconCommand command)
        {
            return command is SourceCodeMethodHeaderCommand;
        }

        public bool IsIndentCommand(IconCommand command)
        {
            return command is IndentCommand;
        }
        #region IsLineCommentCommand
        public bool IsLineCommentCommand(IconCommand command)
        {
            return command is LineCommentCommand;
        }

        public bool IsWhitespaceCommand(IconCommand command)
        {
            return command is WhitespaceCommand;
        }

        public bool IsTextCommentCommand(IconCommand command)
        {
            return command is TextCommentCommand;
        }

        public bool IsCommaCommand(IconCommand command)
        {
            return command is CommaCommand;
        }

        /// <summary>
        /// Both the type and the direction must match: a ParenthesisCommand whose direction is End
        /// gives false here and true in IsCloseParenthesisCommand, and a BraceCommand gives false
        /// in both.
        /// </summary>
        public bool IsOpenParenthesisCommand(IconCommand command)
        {
            return command is ParenthesisCommand && (command as ParenthesisCommand).IconDirection.Value == IconDirection.Start;
        }

        public bool IsCloseParenthesisCommand(IconCommand command)
        {
            return command is ParenthesisCommand && (command as ParenthesisCommand).IconDirection.Value == IconDirection.End;
        }

        public bool IsOpenBraceCommand(IconCommand command)
        {
            return command is BraceCommand && (command as BraceCommand).IconDirection.Value == IconDirection.Start;
        }

        public bool IsCloseBraceCommand(IconCommand command)
        {
            return command is BraceCommand && (command as BraceCommand).IconDirection.Value == IconDirection.End;
        }

        public bool IsOpenSquareBracketCommand(IconCommand command)
        {
            return command is SquareBracketCommand && (command as SquareBracketCommand).IconDirection.Value == IconDirection.Start;
        }

        public bool IsCloseSquareBracketCommand(IconCommand command)
        {
            return command is SquareBracketCommand && (command as SquareBracketCommand).IconDirection.Value == IconDirection.End;
        }

        public bool IsOpenRoundBracketCommand(IconCommand command)
        {
            return command is RoundBracketCommand && (command as RoundBracketCommand).IconDirection.Value == IconDirection.Start;
        }

        public bool IsCloseRoundBracketCommand(IconCommand command)
        {
            return command is RoundBracketCommand && (command as RoundBracketCommand).IconDirection.Value == IconDirection.End;
        }
        #endregion

        public bool IsBlockKeywordCommand(IconCommand command)
        {
            // Gives true when the command is any of these seventeen keyword types. For example, an
            // ElseKeywordCommand or a CountedCycleCommand gives true, while a CommaCommand gives
            // false.
            return command is WhileKeywordCommand || command is TryKeywordCommand || command is CatchKeywordCommand ||
                   command is FinallyKeywordCommand || command is ForKeywordCommand || command is ForeachKeywordCommand ||
                   command is IfKeywordCommand || command is DoKeywordCommand || command is CheckedKeywordCommand ||
                   command is UncheckedKeywordCommand || command is CountedCycleCommand || command is SwitchCaseKeywordCommand ||
                   command is SwitchDefaultKeywordCommand || command is SwitchKeywordCommand || command is LockKeywordCommand ||
                   command is UsingKeywordCommand || command is ElseKeywordCommand;

        }

        public bool IsEndOfLineCommand(IconCommand command)
        {
            return command is EndOfLineCommand;
        }

        public bool IsVariableHeaderCommand(IconCommand command)
        {
            return command is VariableHeaderCommand;
        }

        /// <summary>
        /// Returns the shared visitor, so callers need not construct their own.
        /// </summary>
        public static ICommandVisitor Instance
        {
            get
            {
                // The first read creates the visitor, and every later read returns that same
                // object.
                if (instance == null)
                {
                    instance = new DefaultCommandVisitor();
                }
                return instance;
            }
        }
    }
}
