using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the palette group <see cref="MoreBaltie3DCommandsFakeUnionCommand"/>.
	/// </summary>
	[Serializable]
	public class MoreBaltie3DCommandsFakeUnionGlyph : FakeUnionGlyph
	{
		protected MoreBaltie3DCommandsFakeUnionGlyph(MoreBaltie3DCommandsFakeUnionCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 418; }
		}
	}
}
