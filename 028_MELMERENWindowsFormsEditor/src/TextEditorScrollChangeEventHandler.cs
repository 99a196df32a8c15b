/*
 * Declares the handler signature for events carrying TextEditorScrollChangeEventArgs.
 */
namespace MELMEREN.Windows.Forms.Editor {
	public delegate void TextEditorScrollChangeEventHandler(object sender, TextEditorScrollChangeEventArgs e);
}
