/*
 * Checks whether a drag event gets special handling, then performs that drop at a given point.
 */
using System.Windows.Forms;
using System.Drawing;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data {
    public interface IGlyphDragDropMechanism {
        bool SupportsSpecialDragDrop(DragEventArgs e);
        void PerformSpecialDragDrop(DragEventArgs e, Point insertLocation);
    }
}
