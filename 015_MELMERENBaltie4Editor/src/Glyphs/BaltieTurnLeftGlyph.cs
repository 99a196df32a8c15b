using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the character command <see cref="BaltieTurnLeftCommand"/>.
	/// </summary>
	[Serializable]
	public class BaltieTurnLeftGlyph : CharacterGlyph
	{
		protected BaltieTurnLeftGlyph(BaltieTurnLeftCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 447; }
		}
	}
}
