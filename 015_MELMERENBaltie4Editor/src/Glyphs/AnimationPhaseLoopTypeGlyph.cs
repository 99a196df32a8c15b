using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the command <see cref="AnimationPhaseLoopTypeCommand"/>.
	/// </summary>
	[Serializable]
	public class AnimationPhaseLoopTypeGlyph : StandartImageGlyph
	{
		protected AnimationPhaseLoopTypeGlyph(AnimationPhaseLoopTypeCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 484; }
		}
	}
}
