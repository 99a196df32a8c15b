using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the palette group <see cref="MoreBaltie2DCommandsFakeUnionCommand"/>.
	/// </summary>
	[Serializable]
	public class MoreBaltie2DCommandsFakeUnionGlyph : FakeUnionGlyph
	{
		protected MoreBaltie2DCommandsFakeUnionGlyph(MoreBaltie2DCommandsFakeUnionCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 417; }
		}
	}
}
