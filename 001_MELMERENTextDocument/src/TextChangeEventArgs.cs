/*
 * Base event arguments holding the start and end coordinates of a changed range; the two derived
 * classes add the replacement text or the new end.
 */
using System;

using MELMEREN.SourceCode;

namespace MELMEREN.TextDocument
{
	public class TextChangeEventArgs : EventArgs
	{
		private readonly TextCoordinates start;
		private readonly TextCoordinates end;

		public TextChangeEventArgs( TextCoordinates start, TextCoordinates end )
		{
			this.start = start;
			this.end = end;
		}

		public TextCoordinates Start { get { return start; } }

		public TextCoordinates End { get { return end; } }
	}
}
