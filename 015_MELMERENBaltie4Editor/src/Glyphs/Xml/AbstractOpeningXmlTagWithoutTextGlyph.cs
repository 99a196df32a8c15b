using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;

namespace MELMEREN.Baltie4.Editor.Glyphs.Xml {
	/// <summary>
	/// Opening tag shown by its picture alone: the tag name is not written over it.
	/// </summary>
	public abstract class AbstractOpeningXmlTagWithoutTextGlyph : AbstractOpeningXmlTagGlyph {
		protected AbstractOpeningXmlTagWithoutTextGlyph(IconCommand command) : base(command) {
		}
		protected override void DrawString(DrawGlyphEventArgs e) {
			// The picture names the tag; no text goes over it.
		}
	}
}
