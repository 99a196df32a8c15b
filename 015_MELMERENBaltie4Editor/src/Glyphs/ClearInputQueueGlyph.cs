using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the command <see cref="ClearInputQueueCommand"/>.
	/// </summary>
	[Serializable]
	public class ClearInputQueueGlyph : StandartImageGlyph
	{
		protected ClearInputQueueGlyph(ClearInputQueueCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 420; }
		}
	}
}
