/*
 * Declares the handler signature for events carrying TextPointGutterBarChangeEventArgs.
 */
namespace MELMEREN.Windows.Forms.Editor {
	public delegate void TextPointGutterBarChangeEventHandler(object sender, TextPointGutterBarChangeEventArgs e);
}
