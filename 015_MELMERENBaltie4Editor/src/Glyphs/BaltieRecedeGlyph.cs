using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the character command <see cref="BaltieRecedeCommand"/>.
	/// </summary>
	[Serializable]
	public class BaltieRecedeGlyph : CharacterGlyph
	{
		protected BaltieRecedeGlyph(BaltieRecedeCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 404; }
		}
	}
}
