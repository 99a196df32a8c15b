using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the command <see cref="LastKeyCharCommand"/>.
	/// </summary>
	[Serializable]
	public class LastKeyCharGlyph : StandartImageGlyph
	{
		protected LastKeyCharGlyph(LastKeyCharCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 421; }
		}
	}
}
