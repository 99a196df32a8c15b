/*
 * Image glyph base that draws the image-list entry named by ImageIndex at 37 by 27 pixels, one
 * pixel inside the bounds, and skips indexes of zero or less.
 */
namespace MELMEREN.Baltie4.Editor.Glyphs
{
	public abstract class StandartImageGlyph : ImageGlyph
	{
		protected StandartImageGlyph (MELMEREN.Baltie4.IconCode.IconCommand command) : base(command)
		{
		}

		protected override void DrawImage (MELMEREN.Baltie4.Editor.Glyphs.Data.DrawGlyphEventArgs e)
		{
			if (ImageIndex > 0) {
				GraphicsTheme.ImageList.Draw (
												e.Graphics,
												e.Bounds.X + 1, e.Bounds.Y + 1,
												37, 27,
												ImageIndex);
			}
		}
	}
}
