/*
 * Lets callers read the page line count and fold display state, and scroll the editor by unit, by
 * line offset or to the caret.
 */
namespace MELMEREN.TextDocument.Editor {
	public interface ITextEditorConnection
	{
		int PageLines {
			get;
		}
		
		bool FoldsDisplaying {
			get;
		}
		
		void ScrollHorizontal(bool up, TextEditorScrollUnit unit);
		
		void ScrollVertical(bool up, TextEditorScrollUnit unit);
		
		void ScrollOffset(int lineOffset);
		
		void ScrollToCaret();
	}
}
