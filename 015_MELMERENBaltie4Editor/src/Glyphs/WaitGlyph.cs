using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the command <see cref="WaitCommand"/>.
	/// </summary>
	[Serializable]
	public class WaitGlyph : StandartImageGlyph
	{
		protected WaitGlyph(WaitCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 434; }
		}
	}
}
