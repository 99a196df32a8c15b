/*
 * Supplies the string value under edit and highlights a text range in it.
 */
using MELMEREN.SourceCode;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design {
    public interface IHasStringValue {
        IStringValue GetEditingStringValue();
        void SetTextHighlightSelection(int startIndex, int length);
    }
}
