/*
 * Handler type for text change notifications such as a decorator's LinesChanged.
 */
namespace MELMEREN.TextDocument {
	public delegate void TextChangeEventHandler(object sender, TextChangeEventArgs e);
}
