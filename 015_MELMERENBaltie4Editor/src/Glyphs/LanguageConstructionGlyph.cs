using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the palette group <see cref="LanguageConstructionCommand"/>.
	/// </summary>
	[Serializable]
	public class LanguageConstructionGlyph : FakeUnionGlyph
	{
		protected LanguageConstructionGlyph(LanguageConstructionCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 402; }
		}
	}
}
