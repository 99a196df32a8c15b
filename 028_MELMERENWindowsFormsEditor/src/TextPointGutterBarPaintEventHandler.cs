/*
 * Declares the handler signature for events carrying TextPointGutterBarPaintEventArgs.
 */
namespace MELMEREN.Windows.Forms.Editor {
	public delegate void TextPointGutterBarPaintEventHandler(object sender, TextPointGutterBarPaintEventArgs e);
}
