using System;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of the keyword <see cref="SwitchKeywordCommand"/>.
	/// </summary>
	[Serializable]
	public class SwitchKeywordGlyph : KeywordGlyph, IBodyMethodGlyph
	{
		protected SwitchKeywordGlyph(SwitchKeywordCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 467; }
		}

		// IBodyMethodGlyph

		public virtual bool IsBodyMethodGlyph
		{
			get { return true; }
		}
	}
}
