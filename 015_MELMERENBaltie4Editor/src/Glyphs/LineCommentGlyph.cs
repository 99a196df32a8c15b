using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the command <see cref="LineCommentCommand"/>.
	/// </summary>
	[Serializable]
	public class LineCommentGlyph : StandartImageGlyph
	{
		protected LineCommentGlyph(LineCommentCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 451; }
		}
	}
}
