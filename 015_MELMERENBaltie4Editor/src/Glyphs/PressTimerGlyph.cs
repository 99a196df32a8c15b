/*
 * Image glyph for a PressTimerCommand, which the parameterless constructor creates, drawing the
 * fixed image-list entry from ImageIndex.
 */
using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	[Serializable]
	public class PressTimerGlyph : StandartImageGlyph
	{
		protected PressTimerGlyph () : this(new PressTimerCommand ())
		{
		}

		protected PressTimerGlyph (PressTimerCommand command) : base(command)
		{
		}

        public override int ImageIndex
        {
            get { return 667; }
        }
	}
}
