#region using
using System;
#endregion

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// Carries an old glyph, its replacement and its position while a collection is rebuilt during
	/// cloning.
	/// </summary>
	public class CreateCloneForGlyphCollectionArgs
	{
		// when old glyphs are removed and new are inserted IndexOf works slowly, use this index
		public int Index;
		public Glyph NewGlyph;
		public Glyph OldGlyph;
		public GlyphCollection GlyphCollection;
	}
}
