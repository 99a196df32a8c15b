using System;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms.Editor {
	/// <summary>
	/// Provides data for <see cref="GutterBar.ProcessSetCursor"/>: where the mouse is, and the cursor
	/// the gutter bar wants shown there.
	/// </summary>
	public class GutterBarSetCursorEventArgs : EventArgs {
		private readonly int x;
		private readonly int y;
		private readonly int lineIndex;
		private Cursor cursor;

		/// <summary>
		/// Creates the event data with the cursor the editor would show.
		/// </summary>
		public GutterBarSetCursorEventArgs(int x, int y, int lineIndex, Cursor cursor) {
			this.x = x;
			this.y = y;
			this.lineIndex = lineIndex;
			this.cursor = cursor;
		}

		/// <summary>
		/// Gets the x-coordinate of the mouse in the editor.
		/// </summary>
		public int X {
			get { return x; }
		}

		/// <summary>
		/// Gets the y-coordinate of the mouse in the editor.
		/// </summary>
		public int Y {
			get { return y; }
		}

		/// <summary>
		/// Gets the index of the text line beside the mouse, -1 below the last line.
		/// </summary>
		public int LineIndex {
			get { return lineIndex; }
		}

		/// <summary>
		/// Gets or sets the cursor the editor shows over the gutter bar.
		/// </summary>
		public Cursor Cursor {
			get { return cursor; }
			set { cursor = value; }
		}
	}
}
