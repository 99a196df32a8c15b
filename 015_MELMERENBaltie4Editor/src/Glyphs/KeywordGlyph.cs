using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Base of the glyphs of language keywords (for, while, try …): the keyword's picture from the
	/// standard glyph strip.
	/// </summary>
	[Serializable]
	public abstract class KeywordGlyph : StandartImageGlyph
	{
		protected KeywordGlyph(IconCommand command) : base(command)
		{
		}
	}
}
