using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using DrawTextFlags = MELMEREN.Win32.Utilities.DrawTextFlags;

using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.IconCode.Xml;
using MELMEREN.Baltie4.Editor.Glyphs.Data;

#if UNSAFE
using Point = System.Drawing.Point;
#endif
 
namespace MELMEREN.Baltie4.Editor.Glyphs.Xml {
	public abstract class AbstractClosingXmlTagGlyph : AbstractXmlTagGlyph {
		protected AbstractClosingXmlTagGlyph(IconCommand command) : base(command) {
		}
		protected override void DrawString(MELMEREN.Baltie4.Editor.Glyphs.Data.DrawGlyphEventArgs e) {
			Glyph.DrawString(e, TagFont, "</" + this.AbstractXmlTagCommand.TagName + ">", e.Bounds, e.ForeColor, e.ForeBrush, Color.Transparent, Brushes.Transparent, DrawTextFlags.DT_BOTTOM | DrawTextFlags.DT_SINGLELINE | DrawTextFlags.DT_CENTER, true);
		}
		public AbstractClosingXmlTagCommand AbstractClosingXmlTagCommand {
			get {return (AbstractClosingXmlTagCommand)IconCommand;}
		}
		protected internal override void ValidateSelection(ValidateSelectionArgs e) {
			if (this.IconCommand.IconCode != null && ParenthesisSelectionValidator.Instance.ValidateSelection(this, e, this.AbstractClosingXmlTagCommand.ParenthesisType, false)) {
				return;
			}
			base.ValidateSelection(e);
		}
	}
}
