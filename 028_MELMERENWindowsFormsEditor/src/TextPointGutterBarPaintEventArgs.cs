using System;
using System.Drawing;
using MELMEREN.TextDocument;

namespace MELMEREN.Windows.Forms.Editor {
	/// <summary>
	/// Provides data for <see cref="TextPointGutterBar.Paint"/>: one text point of the bar to be
	/// drawn into the bounds of its line.
	/// </summary>
	public class TextPointGutterBarPaintEventArgs : EventArgs {
		private readonly Graphics graphics;
		private readonly Rectangle bounds;
		private readonly ITextPoint textPoint;

		/// <summary>
		/// Creates the event data.
		/// </summary>
		public TextPointGutterBarPaintEventArgs(Graphics graphics, Rectangle bounds, ITextPoint textPoint) {
			if (graphics == null) throw new ArgumentNullException("graphics");
			if (textPoint == null) throw new ArgumentNullException("textPoint");
			this.graphics = graphics;
			this.bounds = bounds;
			this.textPoint = textPoint;
		}

		/// <summary>
		/// Gets the surface to draw on.
		/// </summary>
		public Graphics Graphics {
			get { return graphics; }
		}

		/// <summary>
		/// Gets the area of the gutter bar beside the line of the text point.
		/// </summary>
		public Rectangle Bounds {
			get { return bounds; }
		}

		/// <summary>
		/// Gets the text point to draw.
		/// </summary>
		public ITextPoint TextPoint {
			get { return textPoint; }
		}
	}
}
