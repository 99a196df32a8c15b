/*
 * Image glyph for a StopResetAndStartTimerCommand, created by default when no command is given,
 * drawing the fixed image-list entry from ImageIndex.
 */
using System;
using MELMEREN.Baltie4.IconCode;
namespace MELMEREN.Baltie4.Editor.Glyphs
{
	[Serializable]
	public class StopResetAndStartTimerGlyph : StandartImageGlyph
	{
		protected StopResetAndStartTimerGlyph () : this(new StopResetAndStartTimerCommand ())
		{
		}

		protected StopResetAndStartTimerGlyph (StopResetAndStartTimerCommand command) : base(command)
		{
		}

        public override int ImageIndex
        {
            get { return 669; }
        }
	}
}
