namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// Handles the painting of a glyph.
	/// </summary>
	public delegate void DrawGlyphEventHandler(object sender, DrawGlyphEventArgs e);
}
