/*
 * A glyph for a throw keyword command. The parameterless constructor creates a fresh
 * ThrowKeywordCommand, the glyph always reports itself as a body-method glyph, and it always draws
 * image index 195.
 */
using System;

using MELMEREN.Localization;
using MELMEREN.Tools.Resources;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	[Serializable]
	public class ThrowKeywordGlyph : StandartImageGlyph, IBodyMethodGlyph
	{
		protected ThrowKeywordGlyph() : this(new ThrowKeywordCommand())
		{
		}

		protected ThrowKeywordGlyph(ThrowKeywordCommand command) : base(command)
		{
		}

		public virtual bool IsBodyMethodGlyph
		{
			get { return true; }
		}

		public override int ImageIndex
		{
			get { return 195; }
		}
	}
}
