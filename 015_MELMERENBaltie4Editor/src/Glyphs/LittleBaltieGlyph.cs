using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the character command <see cref="LittleBaltieCommand"/>.
	/// </summary>
	[Serializable]
	public class LittleBaltieGlyph : CharacterGlyph
	{
		protected LittleBaltieGlyph(LittleBaltieCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 472; }
		}
	}
}
