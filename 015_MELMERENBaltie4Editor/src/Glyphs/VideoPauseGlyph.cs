using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the command <see cref="VideoPauseCommand"/>.
	/// </summary>
	[Serializable]
	public class VideoPauseGlyph : StandartImageGlyph
	{
		protected VideoPauseGlyph(VideoPauseCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 509; }
		}
	}
}
