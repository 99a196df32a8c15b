/*
 * Declares the handler signature for events carrying TextEditorSelectionEventArgs.
 */
namespace MELMEREN.Windows.Forms.Editor {
	public delegate void TextEditorSelectionEventHandler(object sender, TextEditorSelectionEventArgs e);
}
