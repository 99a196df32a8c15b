/*
 * Image glyph for a StopAndResetTimerCommand, created by default when no command is given, drawing
 * the fixed image-list entry from ImageIndex.
 */
using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	[Serializable]
	public class StopAndResetTimerGlyph : StandartImageGlyph
	{
		protected StopAndResetTimerGlyph () : this(new StopAndResetTimerCommand ())
		{
		}

		protected StopAndResetTimerGlyph (StopAndResetTimerCommand command) : base(command)
		{
		}

        public override int ImageIndex
        {
            get { return 668; }
        }
	}
}
