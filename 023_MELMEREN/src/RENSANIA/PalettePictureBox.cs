/*
 * A PictureBox that repaints an HLS colour palette into its Image on every resize and lets the
 * caller pick a colour by position. The left area maps row to hue, from 360 at the top to 0 at the
 * bottom, and column to lightness. The right tenth is a gray column where row maps to lightness.
 * SetCursorPosition clamps a point and converts it to a colour, while the SelectedColor setter
 * converts a colour back to a point; both then refresh so OnPaint can draw the cursor rings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace RENSANIA
{
	internal class PalettePictureBox : PictureBox
	{
		// Some variables to speed up the drawing
		int selectedColorX;
		int selectedColorY;
		Color selectedColor = Color.Empty;
		int paletteWidth;
		int paletteHeight;
		int grayColumnWidth;

		/// <summary>
		/// The setter moves the cursor to the colour's computed pixel, which is truncated, and
		/// repaints.
		/// </summary>
		public Color SelectedColor { get { return selectedColor; } set { selectedColor = value; PosFromColor(selectedColor, out selectedColorX, out selectedColorY); this.Refresh(); } }

		/// <summary>
		/// Returns the color in the palette for the given coordinates
		/// </summary>
		private Color ColorFromPos(int x, int y)
		{
			MELMEREN.XUtility.XColorUtility.ColorAHLS color = new MELMEREN.XUtility.XColorUtility.ColorAHLS();
			// l1 runs from 1 on the top row to 0 on the bottom row; with a height of 120, y = 0
			// gives 1 and y = 119 gives 0.
			double l1 = 1.0d - (double)y / (paletteHeight - 1);
			color.A = 1;
			// Columns at or beyond paletteWidth belong to the gray column: saturation is 0, hue is
			// left unset, and lightness comes from the row.
			if (x >= paletteWidth)
			{
				color.S = 0;
				color.L = l1;
			}
			else
			{
				color.H = l1 * 360;
				// Lightness goes from 0 at the left edge to 1 at column paletteWidth-1. Saturation
				// peaks at L = 0.5 and falls off linearly, so L = 0.75 gives S = 0.5.
				color.L = x / (double)(paletteWidth - 1);
				if (color.L > 0.5d)
					color.S = (1 - color.L) * 2;
				else
					color.S = color.L * 2;
			}
			return MELMEREN.XUtility.XColorUtility.ToARGB(color);
		}

		/// <summary>
		/// Returns the cursor position for drawing from a color
		/// </summary>
		private void PosFromColor(Color color, out int x, out int y)
		{
			MELMEREN.XUtility.XColorUtility.ColorAHLS c = MELMEREN.XUtility.XColorUtility.ToAHLS(color);
			double l1, l2;
			// Zero-saturation colours map into the gray column. After the multiplication below, x
			// comes out near paletteWidth + grayColumnWidth/2; for example, 100 and 11 give about
			// 105.
			if (c.S == 0)
			{
				l1 = c.L;
				l2 = (paletteWidth + grayColumnWidth / 2) / (double)(paletteWidth - 1);
			}
			else
			{
				// This inverts ColorFromPos, with the hue fraction giving the row and lightness
				// giving the column. Saturation has no position, so colours differing only in
				// saturation share a point.
				l1 = c.H / 360d;
				l2 = c.L;
			}

			x = (int)(l2 * (paletteWidth - 1));
			y = (int)((1 - l1) * (paletteHeight - 1));
		}

		public int SelectedColorX { get { return selectedColorX; } }
		public int SelectedColorY { get { return selectedColorY; } }

		/// <summary>
		/// Sets the position of the cursor on a position
		/// </summary>
		/// <param name="x">The X position in image.</param>
		/// <param name="y">The Y position in image</param>
		public void SetCursorPosition(int x, int y)
		{
			// Clamping uses the whole Image, gray column included, so this needs
			// CreatePaletteImage to have produced an Image.
			if (x < 0)
				selectedColorX = 0;
			else if (x >= Image.Width)
				selectedColorX = Image.Width - 1;
			else
				selectedColorX = x;

			if (y < 0)
				selectedColorY = 0;
			else if (y >= Image.Height)
				selectedColorY = Image.Height - 1;
			else
				selectedColorY = y;
			// The field is written directly rather than through the property, so the cursor stays
			// exactly on the requested pixel.
			selectedColor = ColorFromPos(selectedColorX, selectedColorY);
			this.Refresh();
		}

		public PalettePictureBox()
			: base()
		{
		}

		/// <summary>
		/// Draws the cursor
		/// </summary>
		private void DrawCursor(Graphics g)
		{
			// Black, white and black rings of widths 5, 7 and 9 keep the cursor visible on both
			// light and dark areas.
			g.DrawEllipse(new Pen(Color.Black, 1), selectedColorX - 3, selectedColorY - 3, 5, 5);
			g.DrawEllipse(new Pen(Color.White, 1), selectedColorX - 4, selectedColorY - 4, 7, 7);
			g.DrawEllipse(new Pen(Color.Black, 1), selectedColorX - 5, selectedColorY - 5, 9, 9);
		}

		// Drawing methods
		#region Drawing Methods
		public int PaletteWidth { get { return paletteWidth; } }
		public int PaletteHeight { get { return paletteHeight; } }
		public int GrayColumnWidth { get { return grayColumnWidth; } }

		/// <summary>
		/// Paints band y (0 to 5) as a vertical gradient across the palette width. It then overlays
		/// black fading to transparent on the left half and transparent fading to white on the
		/// right half. Each band is h6 + 1 rows tall, so it overlaps the next band by one row.
		/// </summary>
		private void __DrawPalettePart(Graphics gimage, int y, Color fromColor, Color toColor)
		{
			int w2 = paletteWidth / 2;
			int h6 = paletteHeight / 6;

			Bitmap bmp1 = new Bitmap(paletteWidth / 2, h6 + 1);
			Bitmap bmp2 = new Bitmap(paletteWidth / 2, h6 + 1);

			using (Graphics g = Graphics.FromImage(bmp1))
			{
				g.FillRectangle(
					new LinearGradientBrush(new Rectangle(0, 0, paletteWidth / 2, h6 + 1), Color.Black, Color.FromArgb(0, 0, 0, 0), LinearGradientMode.Horizontal),
					new Rectangle(0, 0, paletteWidth / 2, h6 + 1));
			}

			using (Graphics g = Graphics.FromImage(bmp2))
			{
				g.FillRectangle(
				new LinearGradientBrush(new Rectangle(0, 0, paletteWidth / 2, h6 + 1), Color.FromArgb(0, 255, 255, 255), Color.White, LinearGradientMode.Horizontal),
				new Rectangle(0, 0, paletteWidth / 2, h6 + 1));
			}

			gimage.FillRectangle(
				new LinearGradientBrush(new Rectangle(0, h6 * y, paletteWidth, h6 + 1), fromColor, toColor, LinearGradientMode.Vertical),
				new Rectangle(0, h6 * y, paletteWidth, h6 + 1));

			gimage.DrawImage(bmp1, 0, h6 * y);
			gimage.DrawImage(bmp2, paletteWidth - w2, h6 * y);

			bmp1.Dispose();
			bmp2.Dispose();
		}

		private void CreatePaletteImage()
		{
			this.SuspendLayout();

			try
			{
				// Sizes below six rows are skipped because each of the six bands needs at least
				// one row.
				if (this.ClientSize.Height < 6 || this.ClientSize.Width <= 0)
					return;
				// Trims the control so its client height is a multiple of six; for example, 125
				// becomes 120, giving six bands of 20 rows.
				this.Height = this.Height - this.ClientSize.Height + (this.ClientSize.Height / 6) * 6;
				Image = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);
				Graphics g = Graphics.FromImage(Image);
				try
				{
					// A client width of 111 gives an 11-pixel gray column and a palette width of
					// 100.
					grayColumnWidth = this.ClientSize.Width / 10;
					paletteWidth = this.ClientSize.Width - grayColumnWidth;
					paletteHeight = this.ClientSize.Height;
					// The gray column fades from white at the top to black at the bottom, matching
					// the gray lightness mapping in ColorFromPos.
					g.FillRectangle(
						new LinearGradientBrush(
						new Rectangle(paletteWidth, 0, grayColumnWidth, paletteHeight),
						Color.White,
						Color.Black,
						90),
						new Rectangle(paletteWidth, 0, grayColumnWidth, paletteHeight - 1));
					g.DrawLine(new Pen(Color.Black, 1), paletteWidth, paletteHeight - 1, paletteWidth + grayColumnWidth, paletteHeight - 1);

					// Top to bottom, the bands run red, magenta, blue, cyan, green, yellow and red
					// again. Hue therefore falls from 360 to 0 down the image, as ColorFromPos
					// assumes.
					__DrawPalettePart(g, 5, Color.Yellow, Color.Red);
					__DrawPalettePart(g, 4, Color.FromArgb(0, 255, 0), Color.Yellow);
					__DrawPalettePart(g, 3, Color.Cyan, Color.FromArgb(0, 255, 0));
					__DrawPalettePart(g, 2, Color.Blue, Color.Cyan);
					__DrawPalettePart(g, 1, Color.Magenta, Color.Blue);
					__DrawPalettePart(g, 0, Color.Red, Color.Magenta);
				}
				finally
				{
					g.Dispose();
				}
			}
			finally
			{
				this.ResumeLayout();
			}
		}
		#endregion

		#region Events

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// Color.Empty means nothing is selected yet, so no cursor is drawn.
			if (selectedColor != Color.Empty)
				DrawCursor(e.Graphics);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Rebuilding on each resize also recomputes the widths and height that the colour
			// mapping depends on.
			CreatePaletteImage();
		}
		#endregion
	}
}
