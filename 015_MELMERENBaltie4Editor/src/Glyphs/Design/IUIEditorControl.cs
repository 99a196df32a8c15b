/*
 * Editor control that checks and edits a glyph, takes paste, wheel and key input, and can reset or
 * close.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design {
    public interface IUIEditorControl { 
        void EditValue(Glyph value);
        bool CanEdit(Glyph value);
        void ResetValue();
        void Paste();
        void OnMouseWheel(MouseEventArgs e);
        void OnKeyDown(KeyEventArgs e);
        void Close();
        Glyph EditingGlyph { get; }
        Size Size { get; }
    }
}
