using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the character command <see cref="BaltieDirectionCommand"/>.
	/// </summary>
	[Serializable]
	public class BaltieDirectionGlyph : CharacterGlyph
	{
		protected BaltieDirectionGlyph(BaltieDirectionCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 401; }
		}
	}
}
