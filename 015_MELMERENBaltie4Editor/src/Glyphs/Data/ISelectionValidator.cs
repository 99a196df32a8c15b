/*
 * Validates a selection at a glyph for a parenthesis type, optionally requiring an opening one.
 */
namespace MELMEREN.Baltie4.Editor.Glyphs.Data {
    public interface ISelectionValidator {
        bool ValidateSelection(Glyph currentGlyph, ValidateSelectionArgs e, string parenthesisType, bool openRequired);
        bool ValidateSelection(Glyph currentGlyph, ValidateSelectionArgs e, string parenthesisType);
    }
}
