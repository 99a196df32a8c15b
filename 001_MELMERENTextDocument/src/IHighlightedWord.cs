/*
 * One highlighted span of a line: its start index, length, color configuration and custom text
 * renderer.
 */
namespace MELMEREN.TextDocument {
	using MELMEREN.TextDocument.Editor;
	
	public interface IHighlightedWord
	{
		int Index {
			get;
		}
		
		int Length {
			get;
		}
		
		TextColorConfiguration Configuration {
			get;
		}
		
		IDocumentTextRenderer CustomRenderer {
			get;
		}
	}
}
