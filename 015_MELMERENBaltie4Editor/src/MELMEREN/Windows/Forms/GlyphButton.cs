using System.ComponentModel;

using MELMEREN.Baltie4.Editor.Glyphs;
using MELMEREN.Baltie4.Editor.Glyphs.Design;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Button of the number pad and the method viewer: an <see cref="EditorButton"/> showing an
	/// image glyph, or its image when it has none.
	/// </summary>
	public class GlyphButton : EditorButton
	{
		/// <summary>
		/// Gets or sets the image glyph shown on the button.
		/// </summary>
		[Browsable(false), DefaultValue(null)]
		public CachedImageGlyph CachedImageGlyph
		{
			get { return Glyph as CachedImageGlyph; }
			set { Glyph = value; }
		}
	}
}
