using System.ComponentModel;
using System.Drawing;

using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Windows.Forms;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	/// <summary>
	/// Button of the inline glyph editors: a <see cref="FlatButton"/> that shows a glyph, drawn as
	/// in the editor, in place of its image.
	/// </summary>
	public class EditorButton : FlatButton
	{
		private Glyph glyph;

		/// <summary>
		/// Gets or sets the glyph shown on the button; null shows the image.
		/// </summary>
		[Browsable(false), DefaultValue(null)]
		public Glyph Glyph
		{
			get { return glyph; }
			set
			{
				if (glyph != value)
				{
					glyph = value;
					Invalidate();
				}
			}
		}

		protected override bool ContainsImage
		{
			get { return glyph != null || base.ContainsImage; }
		}

		/// <summary>
		/// A glyph takes its own width and the editor's row height.
		/// </summary>
		protected override Size ImageSize
		{
			get
			{
				if (glyph != null)
					return new Size(glyph.GridWidth, glyph.EditorGridHeight);
				return base.ImageSize;
			}
		}

		protected override void DrawImage(Rectangle rect, Graphics g)
		{
			if (glyph == null)
			{
				base.DrawImage(rect, g);
				return;
			}
			DrawGlyphState state = glyph.State;
			if (!Enabled)
				state |= DrawGlyphState.Inactive;
			glyph.FirePaint(new DrawGlyphEventArgs(g, glyph, rect, Font, state, 0, 0));
		}
	}
}
