using System;
using System.Drawing;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the typed keyword <see cref="TypeCastKeywordCommand"/>.
	/// </summary>
	[Serializable]
	public class TypeCastKeywordGlyph : TypedKeywordGlyph
	{
		protected TypeCastKeywordGlyph(TypeCastKeywordCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 458; }
		}

		protected override Rectangle Margin
		{
			// The wide left margin leaves room for the icon drawn over the left edge.
			get { return new Rectangle(43, 1, 4, 1); }
		}

		protected override void DrawContent(DrawGlyphEventArgs e)
		{
			base.DrawContent(e);
			GraphicsTheme.ImageList.Draw(e.Graphics, e.Bounds.X + 1, e.Bounds.Y + 1, ImageIndex);
		}
	}
}
