using System;
using System.Drawing;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of a colour (<see cref="ColorCommand"/>): a swatch of the colour inside the glyph.
	/// </summary>
	[Serializable]
	public class ColorGlyph : StandartImageGlyph
	{
		protected ColorGlyph(ColorCommand command) : base(command)
		{
		}

		public ColorCommand ColorCommand
		{
			get { return (ColorCommand)IconCommand; }
		}

		/// <summary>
		/// Gets or sets whether the colour is one of the named palette colours.
		/// </summary>
		public bool BaltieColor
		{
			get { return ColorCommand.BaltieColor; }
			set
			{
				if (ColorCommand.BaltieColor != value)
				{
					ColorCommand.BaltieColor = value;
					Invalidate();
				}
			}
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 519; }
		}

		/// <summary>
		/// The swatch fills the picture's cell, framed in the dark gray of the theme.
		/// </summary>
		protected override void DrawImage(DrawGlyphEventArgs e)
		{
			Rectangle swatch = new Rectangle(e.Bounds.X + 4, e.Bounds.Y + 4, 37 - 6, 27 - 6);
			using (Brush brush = new SolidBrush(ColorCommand.Color.Value))
			{
				e.Graphics.FillRectangle(brush, swatch);
			}
			e.Graphics.DrawRectangle(GraphicsTheme.DarkDarkGrayPen, swatch);
		}
	}
}
