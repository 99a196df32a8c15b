using System.Drawing;
using System.IO;
using System.Reflection;
using MELMEREN.Baltie4.Editor;
using Xunit;

namespace MELMEREN.Tests
{
	// The icon-code editor loads its pictures from the library's own resources:
	// GraphicsTheme cuts the glyph strips into cells with ImageListEx, and every glyph needs them.
	public class IconEditorTests
	{
		private static readonly Assembly Library = typeof(ImageListEx).Assembly;

		private static ImageListEx Strip(string name, int width, int height)
		{
			using (Stream stream = Library.GetManifestResourceStream("MELMEREN.Baltie4.Editor.Images." + name))
			using (Bitmap bitmap = new Bitmap(stream))
				return new ImageListEx(bitmap, new Size(width, height));
		}

		[Fact]
		public void GlyphStripsCutIntoTheCellsTheThemeReads()
		{
			ImageListEx glyphs = Strip("StandartGlyphs.png", 37, 27);
			// Glyph pictures are numbered up to 1013; 110 and 111 are false and true.
			Assert.True(glyphs.Images.Count > 1013);
			Assert.Equal(new Size(37, 27), glyphs.Images[1013].Size);
			Assert.Equal(new Size(39, 29), Strip("GlyphBackground.png", 39, 29).Images[0].Size);
			// ImageCannotBeLoaded is cell 1 of the missing-image strip.
			Assert.Equal(new Size(13, 15), Strip("ModelViewerStrip.png", 13, 15).Images[1].Size);
		}

		[Fact]
		public void StripOfAnotherCellSizeIsRefused()
		{
			Assert.Throws<System.ArgumentOutOfRangeException>(() => Strip("StandartGlyphs.png", 39, 29));
		}
	}
}
