using System;
using System.Collections;
using System.Drawing;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of a palette group (<see cref="FakeUnionCommand"/>): one icon standing for several
	/// commands, whose pictures its tooltip shows in a row.
	/// </summary>
	[Serializable]
	public abstract class FakeUnionGlyph : StandartImageGlyph
	{
		protected FakeUnionGlyph(FakeUnionCommand command) : base(command)
		{
		}

		/// <summary>
		/// Draws the glyphs of the grouped commands side by side, as the palette shows them.
		/// </summary>
		public Image GetImageUnderTooltip()
		{
			ArrayList glyphs = new ArrayList();
			int width = 0;
			foreach (IconCommand command in ((ICommandsProvider)IconCommand).Commands)
			{
				Glyph glyph = GlyphFactory.CreateInstance(command);
				glyph.DesignMode = true;
				glyphs.Add(glyph);
				width += glyph.GridWidth;
			}
			if (glyphs.Count == 0)
				return null;
			Bitmap bitmap = new Bitmap(width, EditorGridHeight);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				int x = 0;
				foreach (Glyph glyph in glyphs)
				{
					Rectangle bounds = new Rectangle(x, 0, glyph.GridWidth, EditorGridHeight);
					glyph.FirePaint(new DrawGlyphEventArgs(g, glyph, bounds, Font, glyph.State | DrawGlyphState.Printing, 0, 0));
					x += glyph.GridWidth;
					glyph.Dispose();
				}
			}
			return bitmap;
		}
	}
}
