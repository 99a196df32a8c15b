using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the character command <see cref="BaltieGoCommand"/>.
	/// </summary>
	[Serializable]
	public class BaltieGoGlyph : CharacterGlyph
	{
		protected BaltieGoGlyph(BaltieGoCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 441; }
		}
	}
}
