using System;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the keyword <see cref="OutKeywordCommand"/>.
	/// </summary>
	[Serializable]
	public class OutKeywordGlyph : KeywordGlyph, IBodyMethodGlyph
	{
		protected OutKeywordGlyph(OutKeywordCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 411; }
		}

		// IBodyMethodGlyph

		public virtual bool IsBodyMethodGlyph
		{
			get { return true; }
		}
	}
}
