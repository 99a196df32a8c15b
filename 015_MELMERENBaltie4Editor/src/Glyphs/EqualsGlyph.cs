using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the command <see cref="EqualsCommand"/>.
	/// </summary>
	[Serializable]
	public class EqualsGlyph : StandartImageGlyph
	{
		protected EqualsGlyph(EqualsCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 440; }
		}
	}
}
