/*
 * Declares painting for a cell showing an image index, text or both. Measure methods cover each
 * part and their composite, and separate interfaces supply the image list and the name-to-index
 * lookup.
 */
using System.Windows.Forms;
using System.Drawing;

namespace MELMEREN.Windows.Forms {
	// ################################
	// Interfaces
	public interface IImageTextPainter {
		void Paint( Graphics g, Rectangle r, int imageIndex, string text, bool imageOnly, HeaderCellPaintFlags paintFlags );
		Size MeasureImage( int imageIndex );
		Size MeasureText( Graphics g, string text );
		Size MeasureComposite( Size imageSize, Size textSize );
		Size Measure( Graphics g, int imageIndex, string text, bool imageOnly );
	}
	public interface INameToIndexTranslator {
		int this[string name] { get; }
	}
	public interface IImageListProvider {
		ImageList ImageList { get; }
		INameToIndexTranslator NameMap { get; }
	}
}
