/*
 * Adds the hooks an editor calls on a text-editable glyph: key events, validity checks on
 * candidate text, change notices with old and new values, and its font.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.SourceCode;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design {
    public interface ITextEditableGlyph : IHasStringValue {
        void EditKeyPress(KeyPressEventArgs e);
        void EditKeyUp(KeyEventArgs e);
        IconCommand IconCommand { get; }
        bool IsValid(String value);
        void EditKeyDown(KeyEventArgs e);
        Font Font { get; }
        void NotifyTextChangedByEditor(String oldValue, String newValue);
        void EditTextChanged();
    }
}
