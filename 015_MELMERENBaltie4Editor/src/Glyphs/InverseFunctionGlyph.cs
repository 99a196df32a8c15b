/*
 * Image glyph for an InverseFunctionCommand, which the parameterless constructor creates; it draws
 * the fixed image-list entry returned by ImageIndex.
 */
using System;

using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	[Serializable]
	public class InverseFunctionGlyph : StandartImageGlyph
	{
		protected InverseFunctionGlyph () : this(new InverseFunctionCommand ())
		{
		}

		protected InverseFunctionGlyph (InverseFunctionCommand command) : base(command)
		{
		}

        public override int ImageIndex
        {
            get { return 196; }
        }
	}
}
