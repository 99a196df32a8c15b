using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the character command <see cref="BaltieSayCommand"/>.
	/// </summary>
	[Serializable]
	public class BaltieSayGlyph : CharacterGlyph
	{
		protected BaltieSayGlyph(BaltieSayCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 433; }
		}
	}
}
