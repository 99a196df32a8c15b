using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the character command <see cref="BaltieHideCommand"/>.
	/// </summary>
	[Serializable]
	public class BaltieHideGlyph : CharacterGlyph
	{
		protected BaltieHideGlyph(BaltieHideCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 437; }
		}
	}
}
