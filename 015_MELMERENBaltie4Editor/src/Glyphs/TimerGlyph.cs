/*
 * Image glyph for a TimerCommand, created by default without arguments, drawing the fixed
 * image-list entry returned by ImageIndex.
 */
using System;
using MELMEREN.Baltie4.IconCode;
namespace MELMEREN.Baltie4.Editor.Glyphs
{
	[Serializable]
	public class TimerGlyph : StandartImageGlyph
	{
		protected TimerGlyph () : this(new TimerCommand ())
		{
		}

		protected TimerGlyph (TimerCommand command) : base(command)
		{
		}

        public override int ImageIndex
        {
            get { return 385; }
        }
	}
}
