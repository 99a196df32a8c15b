/*
 * Abstract glyph that draws an image after the base content; subclasses supply DrawImage, and
 * DrawCross paints a shared cross bitmap centred in a rectangle.
 */
using MELMEREN.Windows.Forms;
using System.Drawing;
using MELMEREN.Baltie4.IconCode;
using System;
namespace MELMEREN.Baltie4.Editor.Glyphs
{
	[Serializable]
	public abstract class ImageGlyph : Glyph
	{
		protected ImageGlyph (MELMEREN.Baltie4.IconCode.IconCommand command) : base(command)
		{
		}

		protected override void DrawContent (MELMEREN.Baltie4.Editor.Glyphs.Data.DrawGlyphEventArgs e)
		{
			base.DrawContent (e);
			DrawImage (e);
		}

		private static System.Drawing.Bitmap CrossBitmap;

		protected void DrawCross (System.Drawing.Graphics g, System.Drawing.Rectangle rect)
		{
			// Loaded once from an embedded resource and kept in a static field shared by all
			// glyphs.
			if (CrossBitmap == null){
				lock (typeof(ImageGlyph)){
					System.IO.Stream imageStream = System.Reflection.Assembly.GetExecutingAssembly ().GetManifestResourceStream (
					                                                              "MELMEREN.Baltie4.Editor.Images.cross.png");
					CrossBitmap = (Bitmap)ImageUtility.FromStreamFast(imageStream);
				}

			}
			// Centred at native size: a 40-pixel-wide rectangle and a 16-pixel bitmap put it 12
			// pixels from the left edge, while a smaller rectangle gives a negative offset and the
			// image overhangs.
			g.DrawImage (CrossBitmap
				, new Rectangle (new Point (rect.Left + (rect.Width - CrossBitmap.Width) / 2
				                   , rect.Top + (rect.Height - CrossBitmap.Height) / 2)
				                   , CrossBitmap.Size)
				 , new Rectangle (new Point (), CrossBitmap.Size)
				 , GraphicsUnit.Pixel);
		}

		protected abstract void DrawImage (MELMEREN.Baltie4.Editor.Glyphs.Data.DrawGlyphEventArgs e);
	}
}
