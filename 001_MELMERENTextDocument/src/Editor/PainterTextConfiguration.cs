/*
 * Immutable pair of text and background colors, with fully transparent and black-on-white presets;
 * the default struct value holds Color.Empty for both.
 */
using System.Drawing;

namespace MELMEREN.TextDocument.Editor {

	public struct PainterTextConfiguration {
		public static readonly PainterTextConfiguration Transparent   = new PainterTextConfiguration(Color.Transparent, Color.Transparent);
		public static readonly PainterTextConfiguration BlackOnWhite  = new PainterTextConfiguration(Color.Black, Color.White);
		public readonly        Color TextColor;
		public readonly        Color BackgroundColor;

		public PainterTextConfiguration(Color textColor, Color backgroundColor) {
			this.TextColor = textColor;
			this.BackgroundColor = backgroundColor;
		}
	}
}
