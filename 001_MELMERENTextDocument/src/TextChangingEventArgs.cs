/*
 * Arguments for the Changing event, raised before a replace: the coordinate range about to be
 * replaced plus the text that will replace it.
 */
using System;

using MELMEREN.SourceCode;

namespace MELMEREN.TextDocument
{
	public class TextChangingEventArgs : TextChangeEventArgs
	{
		private readonly string withText;

		public TextChangingEventArgs( TextCoordinates start, TextCoordinates end, string withText )
			: base( start, end )
		{
			// Only null is rejected; an empty replacement text is allowed.
			if ( withText == null ) throw new ArgumentNullException( "withText" );
			this.withText = withText;
		}

		public string WithText { get { return withText; } }
	}
}
