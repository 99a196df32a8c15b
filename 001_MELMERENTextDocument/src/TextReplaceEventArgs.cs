/*
 * Arguments for a completed replace: the inherited Start and End give the old range, and NewEnd
 * gives where the inserted text now ends.
 */
using MELMEREN.SourceCode;

namespace MELMEREN.TextDocument
{
	public class TextReplaceEventArgs : TextChangeEventArgs
	{
		private readonly TextCoordinates newEnd;

		public TextReplaceEventArgs( TextCoordinates start, TextCoordinates end, TextCoordinates newEnd )
			: base( start, end )
		{
			this.newEnd = newEnd;
		}

		public TextCoordinates NewEnd { get { return newEnd; } }
	}
}
