/*
 * Handler type for ITextBuffer's Changing and Changed events.
 */
namespace MELMEREN.TextDocument {
	public delegate void TextBufferChangeEventHandler(object sender, TextBufferChangeEventArgs e);
}
