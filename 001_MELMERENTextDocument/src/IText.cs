/*
 * Lockable, line-structured text with access to its whole contents, a line collection and a
 * delimiter finder. It can take a substring of a range, or measure one, and replace a range,
 * optionally returning the new end. It raises three change events: Changing, PriorityChanged and
 * Changed.
 */
namespace MELMEREN.TextDocument {
	using MELMEREN.SourceCode;

	public interface IText : ISynchronized
	{
		string Contents {
			get;
			set;
		}

		int Length {
			get;
		}

		ITextLineCollection Lines
		{
			get;
		}
		
		ILineDelimiterService LineDelimiterFinder {
			get;
		}
		
		string Substring(TextCoordinates start, TextCoordinates end);
		
		int SubstringLength(TextCoordinates start, TextCoordinates end);
		
		void Replace(TextCoordinates start, TextCoordinates end, string withText);
		
		void Replace(TextCoordinates start, TextCoordinates end, string withText, out TextCoordinates newEnd);

		event TextChangingEventHandler Changing;
		
		event TextReplaceEventHandler PriorityChanged;
		
		event TextReplaceEventHandler Changed;
	}
}
