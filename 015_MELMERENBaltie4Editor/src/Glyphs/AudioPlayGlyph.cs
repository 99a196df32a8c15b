using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the command <see cref="AudioPlayCommand"/>.
	/// </summary>
	[Serializable]
	public class AudioPlayGlyph : StandartImageGlyph
	{
		protected AudioPlayGlyph(AudioPlayCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 494; }
		}
	}
}
