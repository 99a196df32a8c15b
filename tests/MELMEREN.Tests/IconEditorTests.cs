using System.Drawing;
using System.IO;
using System.Reflection;
using MELMEREN.Baltie4.Editor;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using Xunit;

namespace MELMEREN.Tests
{
	// The icon-code editor loads its pictures and cursors from the library's own resources:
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

		[Fact]
		public void ApplicationIconHoldsBothSizes()
		{
			using (Stream stream = Library.GetManifestResourceStream("MELMEREN.Baltie4.Editor.Images.sgpbpr.ico"))
			using (Icon icon = new Icon(stream, 32, 32))
				Assert.Equal(32, icon.Width);
		}

		[Fact]
		public void ParenthesisStripsHoldWholeColourSchemas()
		{
			// BraceGlyph and the bracket glyphs refuse a strip not 54 high or not cut in 11-wide schemas.
			foreach (string name in new[] { "BraceParenthesis", "SquareBracketParenthesis", "RoundBracketParenthesis" })
			{
				using (Stream stream = Library.GetManifestResourceStream("MELMEREN.Baltie4.Editor.Images." + name + ".png"))
				using (Bitmap bitmap = new Bitmap(stream))
				{
					Assert.Equal(54, bitmap.Height);
					Assert.Equal(0, bitmap.Width % 11);
				}
			}
		}

		[Fact]
		public void SyncActionsNestAndTheInnermostOwnerIsResponsible()
		{
			// A row region begins an action before it changes the code model, so the change echoed
			// back is recognised by its owner; CodeObjectRowRegion ends and re-begins them all.
			var sync = new SyncBoolObject();
			object region = new object(), command = new object();
			Assert.False(sync.SyncRoot);
			Assert.Null(sync.ParentResponsible);
			sync.BeginAction(region);
			sync.BeginAction(command);
			Assert.True(sync.SyncRoot);
			Assert.Same(command, sync.ParentResponsible);
			Assert.Same(command, sync.EndAction());
			Assert.Same(region, sync.ParentResponsible);
			Assert.Same(region, sync.EndAction());
			Assert.False(sync.SyncRoot);
		}

		[Fact]
		public void CursorsLoadOnceAndSelectToolsKeepTheirOwnInstances()
		{
			Assert.NotNull(BaltieCursors.HandHold);
			Assert.Same(BaltieCursors.Zoom, BaltieCursors.Zoom);
			Assert.NotSame(BaltieCursors.SelectTile, BaltieCursors.SelectModel);
			Assert.NotNull(BaltieCursors.ArrowCom);
		}
	}
}
