namespace MELMEREN.Baltie4.Editor
{
	/// <summary>
	/// Handles a glyph added to or removed from a <see cref="BaltieEditorControl"/>.
	/// </summary>
	public delegate void GlyphEventHandler(object sender, GlyphEventArgs e);
}
