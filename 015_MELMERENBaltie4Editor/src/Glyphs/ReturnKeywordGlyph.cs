using System;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the keyword <see cref="ReturnKeywordCommand"/>.
	/// </summary>
	[Serializable]
	public class ReturnKeywordGlyph : KeywordGlyph, IBodyMethodGlyph
	{
		protected ReturnKeywordGlyph(ReturnKeywordCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 465; }
		}

		// IBodyMethodGlyph

		public virtual bool IsBodyMethodGlyph
		{
			get { return true; }
		}
	}
}
