/*
 * Writable caret whose coordinates can be set, or adjusted for a text replacement.
 */
namespace MELMEREN.TextDocument {
	using MELMEREN.SourceCode;

	public interface ITextCaretController : ITextCaret
	{
		new TextCoordinates Coordinates {
			get;
			set;
		}
		
		void Replace(TextCoordinates start, TextCoordinates end, TextCoordinates newEnd);
	}
}
