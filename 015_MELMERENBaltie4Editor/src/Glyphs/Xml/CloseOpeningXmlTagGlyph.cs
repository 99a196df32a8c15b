using System.Drawing;

using DrawTextFlags = MELMEREN.Win32.Utilities.DrawTextFlags;

using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.IconCode.Xml;
using MELMEREN.Baltie4.Editor.Glyphs.Data;

namespace MELMEREN.Baltie4.Editor.Glyphs.Xml {
	/// <summary>
	/// End of an opening tag written out with attributes: "&gt;", or "/&gt;" for an empty tag.
	/// It pairs with its opening tag when a selection is widened.
	/// </summary>
	public class CloseOpeningXmlTagGlyph : StandartImageGlyph {
		protected CloseOpeningXmlTagGlyph(CloseOpeningXmlTagCommand command) : base(command) {
		}
		public CloseOpeningXmlTagCommand CloseOpeningXmlTagCommand {
			get {return (CloseOpeningXmlTagCommand)IconCommand;}
		}
		protected override void DrawContent(DrawGlyphEventArgs e) {
			base.DrawContent(e);
			string text = this.CloseOpeningXmlTagCommand.IsClosing.Value ? "/>" : ">";
			Glyph.DrawString(e, AbstractXmlTagGlyph.TagFont, text, e.Bounds, e.ForeColor, e.ForeBrush, Color.Transparent, Brushes.Transparent, DrawTextFlags.DT_BOTTOM | DrawTextFlags.DT_SINGLELINE | DrawTextFlags.DT_CENTER, true);
		}
		protected internal override void ValidateSelection(ValidateSelectionArgs e) {
			if (this.IconCommand.IconCode != null && ParenthesisSelectionValidator.Instance.ValidateSelection(this, e, this.CloseOpeningXmlTagCommand.ParenthesisType, false)) {
				return;
			}
			base.ValidateSelection(e);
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
