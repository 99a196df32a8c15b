using System;
using System.Drawing;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of a solid brush (<see cref="SolidBrushCommand"/>): its picture over a bar of its colour.
	/// </summary>
	[Serializable]
	public class SolidBrushGlyph : StandartImageGlyph
	{
		protected SolidBrushGlyph(SolidBrushCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 521; }
		}

		protected override void DrawImage(DrawGlyphEventArgs e)
		{
			Rectangle bar = new Rectangle(e.Bounds.X + 4, e.Bounds.Y + 27 - 7, 37 - 6, 5);
			using (Brush brush = new SolidBrush(((SolidBrushCommand)IconCommand).Color.Value))
			{
				e.Graphics.FillRectangle(brush, bar);
			}
			base.DrawImage(e);
		}
	}
}
