using System;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph that ends a row (<see cref="EndOfLineCommand"/>); the editor finds row ends by its
	/// <see cref="DrawGlyphState.EndOfLine"/> state.
	/// </summary>
	[Serializable]
	public class EndOfLineGlyph : WhitespaceGlyph
	{
		protected EndOfLineGlyph() : this(new EndOfLineCommand())
		{
		}

		protected EndOfLineGlyph(EndOfLineCommand command) : base(command)
		{
			StateInternal |= DrawGlyphState.EndOfLine;
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 528; }
		}
	}
}
