/*
 * Picks a side; IParenthesisOwner uses it to ask about one parenthesis side.
 */
namespace MELMEREN.Baltie4.Editor.Glyphs.Data {
    public enum LeftRight {Left, Right}
}
