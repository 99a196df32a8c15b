/*
 * An argument expression that also records a text comment command found within it.
 */
namespace MELMEREN.Baltie4.IconCode
{
	public class IconCommandParameterExpression : IconCommandExpression
	{


		TextCommentCommand comment;

		public TextCommentCommand Comment
		{
			get
			{
				return comment;
			}
			set
			{
				comment = value;
			}
		}
	}
}
