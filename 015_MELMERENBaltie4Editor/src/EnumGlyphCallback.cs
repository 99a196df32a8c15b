using MELMEREN.Baltie4.Editor.Glyphs;

namespace MELMEREN.Baltie4.Editor
{
	/// <summary>
	/// Called by <see cref="BaltieEditorControl.EnumerateGlyphs"/> for each glyph of a range with
	/// its row and column; <paramref name="data"/> carries the caller's state between calls.
	/// </summary>
	public delegate void EnumGlyphCallback(Glyph currentGlyph, int row, int col, ref object data);
}
