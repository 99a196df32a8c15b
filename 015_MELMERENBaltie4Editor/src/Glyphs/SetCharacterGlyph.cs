using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the character command naming a model <see cref="SetCharacterCommand"/>.
	/// </summary>
	[Serializable]
	public class SetCharacterGlyph : BaltieModelGlyph
	{
		protected SetCharacterGlyph(SetCharacterCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 473; }
		}
	}
}
