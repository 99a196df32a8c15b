using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the character command <see cref="BaltieUnconjureCubeCommand"/>.
	/// </summary>
	[Serializable]
	public class BaltieUnconjureCubeGlyph : CharacterGlyph
	{
		protected BaltieUnconjureCubeGlyph(BaltieUnconjureCubeCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 416; }
		}
	}
}
