/*
 * Tells whether an object owns a parenthesis type on one side.
 */
namespace MELMEREN.Baltie4.Editor.Glyphs.Data {
    public interface IParenthesisOwner {
        bool IsParenthesisOwner(string parenthesisType, LeftRight leftRight);
    }
}
