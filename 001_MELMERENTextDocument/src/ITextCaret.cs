/*
 * Read-only caret position, with events for when its coordinates are changing and have changed.
 */
namespace MELMEREN.TextDocument {
	using MELMEREN.SourceCode;

	public interface ITextCaret
	{
		TextCoordinates Coordinates {
			get;
		}
		
		event TextCaretCoordinatesEventHandler CoordinatesChanging;
		
		event TextCaretCoordinatesEventHandler CoordinatesChanged;
	}
}
