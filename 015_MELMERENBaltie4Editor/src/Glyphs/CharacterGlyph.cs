using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Base of the glyphs of commands a character performs (go, turn, say, conjure …).
	/// </summary>
	[Serializable]
	public abstract class CharacterGlyph : StandartImageGlyph
	{
		protected CharacterGlyph(IconCommand command) : base(command)
		{
		}
	}
}
