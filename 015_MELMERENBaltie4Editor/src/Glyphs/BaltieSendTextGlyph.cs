using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the character command <see cref="BaltieSendTextCommand"/>.
	/// </summary>
	[Serializable]
	public class BaltieSendTextGlyph : CharacterGlyph
	{
		protected BaltieSendTextGlyph(BaltieSendTextCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 405; }
		}
	}
}
