using System;
using MELMEREN.Baltie4.Editor.Glyphs;

namespace MELMEREN.Baltie4.Editor
{
	/// <summary>
	/// Innehåller data för ett rp_GlyphXXX event.
	/// </summary>
	public class GlyphEventArgs : EventArgs
	{
		/// <summary>
		/// Set once at construction; the event carries no other data.
		/// </summary>
		private Glyph glyph;

		/// <summary>
		/// Hämta glyfen som eventet gäller.
		/// </summary>
		public Glyph Glyph
		{
			get{return(glyph);}
		}

		public GlyphEventArgs(Glyph glyph)
		{
			this.glyph = glyph;
		}
	}
}
