using System;
using System.Drawing;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of a pen (<see cref="PenCommand"/>): its picture over a bar of its colour.
	/// </summary>
	[Serializable]
	public class PenGlyph : StandartImageGlyph
	{
		protected PenGlyph(PenCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 520; }
		}

		protected override void DrawImage(DrawGlyphEventArgs e)
		{
			Rectangle bar = new Rectangle(e.Bounds.X + 4, e.Bounds.Y + 27 - 7, 37 - 6, 5);
			using (Brush brush = new SolidBrush(((PenCommand)IconCommand).Color.Value))
			{
				e.Graphics.FillRectangle(brush, bar);
			}
			base.DrawImage(e);
		}
	}
}
