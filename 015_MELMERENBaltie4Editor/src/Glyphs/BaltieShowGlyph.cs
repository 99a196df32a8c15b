using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the character command <see cref="BaltieShowCommand"/>.
	/// </summary>
	[Serializable]
	public class BaltieShowGlyph : CharacterGlyph
	{
		protected BaltieShowGlyph(BaltieShowCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 435; }
		}
	}
}
