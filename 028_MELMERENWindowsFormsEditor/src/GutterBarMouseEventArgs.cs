using System;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms.Editor {
	/// <summary>
	/// Provides data for the mouse events of a <see cref="GutterBar"/>: the mouse data in the
	/// coordinates of the editor and the text line beside the mouse.
	/// </summary>
	public class GutterBarMouseEventArgs : MouseEventArgs {
		private readonly int lineIndex;

		/// <summary>
		/// Creates the event data.
		/// </summary>
		/// <param name="lineIndex">Index of the text line beside the mouse, -1 below the last line.</param>
		public GutterBarMouseEventArgs(MouseButtons button, int clicks, int x, int y, int delta, int lineIndex)
			: base(button, clicks, x, y, delta) {
			this.lineIndex = lineIndex;
		}

		/// <summary>
		/// Gets the index of the text line beside the mouse, -1 below the last line.
		/// </summary>
		public int LineIndex {
			get { return lineIndex; }
		}
	}
}
