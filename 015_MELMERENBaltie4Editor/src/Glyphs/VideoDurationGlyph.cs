using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the command <see cref="VideoDurationCommand"/>.
	/// </summary>
	[Serializable]
	public class VideoDurationGlyph : StandartImageGlyph
	{
		protected VideoDurationGlyph(VideoDurationCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 504; }
		}
	}
}
