/*
 * Declares the handler signature for events carrying TextEditorKeyDisabledEventArgs.
 */
namespace MELMEREN.Windows.Forms.Editor {
	public delegate void TextEditorKeyDisabledEventHandler(object sender, TextEditorKeyDisabledEventArgs e);
}
