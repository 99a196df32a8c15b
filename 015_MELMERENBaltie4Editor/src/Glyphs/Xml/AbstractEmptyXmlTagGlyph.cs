using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using DrawTextFlags = MELMEREN.Win32.Utilities.DrawTextFlags;

using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.IconCode.Xml;

#if UNSAFE
using Point = System.Drawing.Point;
#endif
 
namespace MELMEREN.Baltie4.Editor.Glyphs.Xml {
	public abstract class AbstractEmptyXmlTagGlyph : AbstractOpeningXmlTagGlyph {
		protected AbstractEmptyXmlTagGlyph(IconCommand command) : base(command) {
		}
		protected override void DrawString(MELMEREN.Baltie4.Editor.Glyphs.Data.DrawGlyphEventArgs e) {
			if (DesignMode) {
				Glyph.DrawString(e, TagFont, this.AbstractXmlTagCommand.TagName, e.Bounds, e.ForeColor, e.ForeBrush, Color.Transparent, Brushes.Transparent, DrawTextFlags.DT_BOTTOM | DrawTextFlags.DT_SINGLELINE | DrawTextFlags.DT_CENTER, true);
			} else {
				if (this.AbstractOpeningXmlTagCommand.IsExtended.Value) {
					Glyph.DrawString(e, TagFont, "<" + this.AbstractXmlTagCommand.TagName, e.Bounds, e.ForeColor, e.ForeBrush, Color.Transparent, Brushes.Transparent, DrawTextFlags.DT_BOTTOM | DrawTextFlags.DT_SINGLELINE | DrawTextFlags.DT_CENTER, true);
				} else {
					Glyph.DrawString(e, TagFont, "<" + this.AbstractXmlTagCommand.TagName + "/>", e.Bounds, e.ForeColor, e.ForeBrush, Color.Transparent, Brushes.Transparent, DrawTextFlags.DT_BOTTOM | DrawTextFlags.DT_SINGLELINE | DrawTextFlags.DT_CENTER, true);
				}
			}
		}

		protected AbstractEmptyXmlTagCommand AbstractEmptyXmlTagCommand {
			get {return (AbstractEmptyXmlTagCommand)IconCommand;}
		}
	}
}
