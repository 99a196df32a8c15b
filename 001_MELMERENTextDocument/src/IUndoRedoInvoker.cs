/*
 * Callbacks handed to Undo and Redo so the buffer can reselect text, place the cursor and scroll
 * to it.
 */
namespace MELMEREN.TextDocument {
	using MELMEREN.SourceCode;

	public interface IUndoRedoInvoker : ISynchronized
	{
		void Select(TextCoordinates start, TextCoordinates end);
		
		void SetTextCursor(TextCoordinates coords);
		
		void ScrollToCursor(bool unfoldEvenTouches);
	}
}
