#region using
using System;

using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
#endregion

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Summary description for ContinueKeywordGlyph.
	/// </summary>
	[
	Serializable
	]
	public class ContinueKeywordGlyph : StandartImageGlyph, IBodyMethodGlyph
	{
		protected ContinueKeywordGlyph() : this(new ContinueKeywordCommand())
		{
		}

		protected ContinueKeywordGlyph(ContinueKeywordCommand command) : base(command)
		{
		}

		public override int ImageIndex
		{
			get 
			{
				// Position of this icon in the shared image list.
				return 124;
			}
		}

		// IBodyMethodGlyph

		public virtual bool IsBodyMethodGlyph
		{
			get 
			{
				return true;
			}
		}
	}
}
