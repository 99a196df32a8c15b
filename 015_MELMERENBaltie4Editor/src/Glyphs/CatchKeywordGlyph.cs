using System;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the keyword <see cref="CatchKeywordCommand"/>.
	/// </summary>
	[Serializable]
	public class CatchKeywordGlyph : KeywordGlyph, IBodyMethodGlyph
	{
		protected CatchKeywordGlyph(CatchKeywordCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 462; }
		}

		// IBodyMethodGlyph

		public virtual bool IsBodyMethodGlyph
		{
			get { return true; }
		}
	}
}
