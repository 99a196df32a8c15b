using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.IconCode.Xml;
using MELMEREN.Baltie4.Editor.Glyphs.Data;

#if UNSAFE
using Point = System.Drawing.Point;
#endif

namespace MELMEREN.Baltie4.Editor.Glyphs.Xml {
	public abstract class AbstractXmlTagGlyph : StandartImageGlyph {
		public static readonly Font TagFont;
		protected AbstractXmlTagGlyph(IconCommand command) : base(command) {
		}
		static AbstractXmlTagGlyph() {
			TagFont = MELMEREN.XUtility.XFontUtility.CreateFont("Courier New", 7, FontStyle.Bold);
		}
		protected override void DrawContent(DrawGlyphEventArgs e) {
			base.DrawContent(e);
			DrawString(e);
		}
		protected abstract void DrawString(DrawGlyphEventArgs e);
		public AbstractXmlTagCommand AbstractXmlTagCommand {
			get {return (AbstractXmlTagCommand)IconCommand;}
		}
		protected override bool RenderExtendedCommandAdornment {
			get {
				return false;
			}
		}
		public override int ImageIndex {
			get {
				return -1;
			}
		}
	}
}
