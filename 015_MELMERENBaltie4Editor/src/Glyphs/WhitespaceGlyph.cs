/*
 * Serves as the base for whitespace glyphs drawn from the standard image strip. Their back color
 * turns faint translucent white when the command is joined to a neighbour on either side.
 */
using System.Drawing;
using MELMEREN.IDE;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;

namespace MELMEREN.Baltie4.Editor.Glyphs {

	public abstract class WhitespaceGlyph : StandartImageGlyph {

		/// <summary>
		/// An alpha of 40 out of 255 keeps the joined background mostly see-through.
		/// </summary>
		private static readonly Color StickedWhitespaceBkColor = Color.FromArgb(40, 255, 255, 255);

		protected WhitespaceGlyph(IconCommand command) : base(command) {
		}

		protected override void DrawBackground(DrawGlyphEventArgs e) {
			base.DrawBackground(e);
		}

		public override Color BackColor {
			get {
				if(IconCommand.LeftJoined || IconCommand.RightJoined) return StickedWhitespaceBkColor;
				return base.BackColor;
			}
			set {
				base.BackColor = value;
			}
		}

	}
}
