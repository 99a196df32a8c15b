using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the character command naming a model <see cref="BaltieModelInFrontOfCommand"/>.
	/// </summary>
	[Serializable]
	public class BaltieModelInFrontOfGlyph : BaltieModelGlyph
	{
		protected BaltieModelInFrontOfGlyph(BaltieModelInFrontOfCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 442; }
		}
	}
}
