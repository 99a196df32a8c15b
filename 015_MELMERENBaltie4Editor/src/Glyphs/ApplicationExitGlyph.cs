using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the command <see cref="ApplicationExitCommand"/>.
	/// </summary>
	[Serializable]
	public class ApplicationExitGlyph : StandartImageGlyph
	{
		protected ApplicationExitGlyph(ApplicationExitCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 403; }
		}
	}
}
