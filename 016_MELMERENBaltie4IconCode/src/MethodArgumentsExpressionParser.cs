/*
 * Parses an icon-command argument list, such as ( a , b ), into an IconCommandExpression whose
 * region spans the brackets and whose Expressions hold one parameter expression per argument.
 * ParseExpression runs a small state machine over commands fetched with NextCommand, which skips
 * whitespace, line ends and line comments. ReadParameter collects one argument up to a comma or
 * closing round bracket, and SkipParenthesis jumps over nested groups so their contents do not end
 * an argument.
 */
using System;

namespace MELMEREN.Baltie4.IconCode
{
	public class MethodArgumentsExpressionParser
	{
		ICommandVisitor visitor;

		public MethodArgumentsExpressionParser()
		{
			visitor = DefaultCommandVisitor.Instance;
		}

		/// <summary>
		/// Leaves cmd on the close parenthesis matching the one passed in, recursing for nested
		/// groups; cmd ends null if the group never closes.
		/// </summary>
		private void SkipParenthesis(ref IconCommand cmd, ParenthesisCommand parCmd)
		{
			cmd = NextCommand(cmd);
			while (cmd != null)
			{
				if (visitor.IsOpenParenthesisCommand(cmd))
					SkipParenthesis(ref cmd, (ParenthesisCommand)cmd);
				else if (visitor.IsCloseParenthesisCommand(cmd))
				{
					System.Diagnostics.Debug.Assert(cmd == null || parCmd.GetType() == cmd.GetType());
					return;
				}
				cmd = NextCommand(cmd);
			}
		}

		/// <summary>
		/// Returns with cmd on the comma or closing round bracket ending the argument, or null; the
		/// first command sets both region ends and later ones move the end forward.
		/// </summary>
		private IconCommandParameterExpression ReadParameter(ref IconCommand cmd)
		{
			int state = 0;

			IconCommandParameterExpression expr = new IconCommandParameterExpression();

			while (cmd != null && !visitor.IsCommaCommand(cmd) && !visitor.IsCloseRoundBracketCommand(cmd))
			{
				switch (state)
				{
					case 0:
						if (expr.Region.StartCommand == null)
						{
							expr.Region.StartCommand = cmd;
							expr.Region.EndCommand = cmd;
						}
						// Only the first text comment becomes the Comment; later ones extend the
						// region like any other command.
						if (visitor.IsTextCommentCommand(cmd) && expr.Comment == null)
						{
							expr.Comment = (TextCommentCommand)cmd;
						}
						else
							if (visitor.IsOpenParenthesisCommand(cmd))
							{
								SkipParenthesis(ref cmd, (ParenthesisCommand)cmd);
								expr.Region.EndCommand = cmd;
								cmd = this.NextCommand(cmd);
								continue;
							}
							else
							{
								if (visitor.IsCommaCommand(cmd) || visitor.IsCloseRoundBracketCommand(cmd))
								{
									state = -2;
								}
								else
								{
									expr.Region.EndCommand = cmd;
								}
							}
						break;

					default:
						throw new ArgumentOutOfRangeException(state.ToString());
				}
				if (state == -2)
					break;
				cmd = this.NextCommand(cmd);
			}

			return expr;
		}


		public IconCommandExpression ParseExpression(IconCommand startCommand)
		{
			if (startCommand == null)
				throw new ArgumentNullException("startCommand");

			IconCommandExpression expr = new IconCommandExpression();
			IconCommand lastCommand = startCommand.PreviosCommand;
			while (lastCommand != null && (visitor.IsWhitespaceCommand(lastCommand) || visitor.IsEndOfLineCommand(lastCommand)))
				lastCommand = lastCommand.PreviosCommand;

			IconCommand cmd = startCommand;
			int state = 0;
			while (cmd != null)
			{
				switch (state)
				{
					case 0:
						// Anything but whitespace before the opening round bracket means there is
						// no argument list, and the region is cleared.
						if (visitor.IsOpenRoundBracketCommand(cmd))
						{
							expr.Region.StartCommand = cmd;
							state = 1;
						}
						else
							if (!visitor.IsWhitespaceCommand(cmd))
							{
								state = -1;
							}
						break;

					case 1:

						// An immediate closing bracket still adds one empty argument, so () yields
						// one argument with no commands and (a,) yields two.
						if (visitor.IsCloseRoundBracketCommand(cmd))
						{
							IconCommandParameterExpression argument = new IconCommandParameterExpression();
							argument.Region.LeadingCommand = lastCommand;
							expr.Expressions.Add(argument);
							state = -2;
						}
						else
						{
							IconCommandParameterExpression argument = ReadParameter(ref cmd);
							argument.Region.LeadingCommand = lastCommand;
							expr.Expressions.Add(argument);
							if (visitor.IsCloseRoundBracketCommand(cmd))
								state = -2;
						}
						break;

					default:
						throw new ArgumentOutOfRangeException(state.ToString());
				}

				if (state == -2)
				{
					expr.Region.EndCommand = cmd;
					break;
				}
				else
					if (state == -1)
					{
						expr.Region.StartCommand = null;
						expr.Region.EndCommand = null;
						break;
					}

				// Each argument's LeadingCommand is the bracket or comma before it: for ( a , b )
				// they are ( and the comma.
				lastCommand = cmd;
				cmd = NextCommand(cmd);
				if (cmd == null)
					break;
			} // while

			return expr;
		}

		private IconCommand NextCommand(IconCommand cmd)
		{
			if (cmd == null)
				return null;

			cmd = cmd.FollowingCommand;
			while (cmd != null)
			{
				// A text comment is not skipped even when it counts as whitespace, so it reaches
				// ReadParameter as a command.
				if (visitor.IsWhitespaceCommand(cmd) && !visitor.IsTextCommentCommand(cmd))
					cmd = cmd.FollowingCommand;
				else
					if (visitor.IsEndOfLineCommand(cmd))
						cmd = cmd.FollowingCommand;
					else
						if (visitor.IsLineCommentCommand(cmd))
							cmd = cmd.FollowingCommand;
						else
							break;
			}
			return cmd;
		}
	}
}
