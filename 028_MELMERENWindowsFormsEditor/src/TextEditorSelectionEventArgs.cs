using System;
using MELMEREN.SourceCode;

namespace MELMEREN.Windows.Forms.Editor {
	/// <summary>
	/// Provides data for a change of the selection of a <see cref="TextEditor"/>.
	/// </summary>
	public class TextEditorSelectionEventArgs : EventArgs {
		private readonly TextCoordinates start;
		private readonly TextCoordinates end;

		/// <summary>
		/// Creates the event data for the selection from <paramref name="start"/> to <paramref name="end"/>.
		/// </summary>
		public TextEditorSelectionEventArgs(TextCoordinates start, TextCoordinates end) {
			this.start = start;
			this.end = end;
		}

		/// <summary>
		/// Gets the start of the selection.
		/// </summary>
		public TextCoordinates Start {
			get { return start; }
		}

		/// <summary>
		/// Gets the end of the selection; equal to <see cref="Start"/> when nothing is selected.
		/// </summary>
		public TextCoordinates End {
			get { return end; }
		}
	}
}
