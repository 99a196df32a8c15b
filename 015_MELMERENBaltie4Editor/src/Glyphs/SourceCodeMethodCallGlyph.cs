using System;
using System.Drawing;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.SourceCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of a call of a method of the pupil's class (<see cref="SourceCodeMethodCallCommand"/>):
	/// the call picture at the left edge and the method's name, edited as text.
	/// </summary>
	[Serializable]
	public class SourceCodeMethodCallGlyph : TextGlyph
	{
		protected SourceCodeMethodCallGlyph(SourceCodeMethodCallCommand command) : base(command)
		{
		}

		public SourceCodeMethodCallCommand SourceCodeMethodCallCommand
		{
			get { return (SourceCodeMethodCallCommand)IconCommand; }
		}

		public override IStringValue GetEditingStringValue()
		{
			return SourceCodeMethodCallCommand.Name;
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 529; }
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
