using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the command <see cref="RENSANIAWrite3DCommand"/>.
	/// </summary>
	[Serializable]
	public class RENSANIAWrite3DGlyph : StandartImageGlyph
	{
		protected RENSANIAWrite3DGlyph(RENSANIAWrite3DCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 427; }
		}
	}
}
