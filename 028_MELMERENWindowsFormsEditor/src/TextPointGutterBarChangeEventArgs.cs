using System;
using MELMEREN.TextDocument;

namespace MELMEREN.Windows.Forms.Editor {
	/// <summary>
	/// Provides data for the events of a <see cref="TextPointGutterBar"/> raised when a text point is
	/// added to it or removed from it.
	/// </summary>
	public class TextPointGutterBarChangeEventArgs : EventArgs {
		private readonly ITextPoint textPoint;

		/// <summary>
		/// Creates the event data.
		/// </summary>
		public TextPointGutterBarChangeEventArgs(ITextPoint textPoint) {
			if (textPoint == null) throw new ArgumentNullException("textPoint");
			this.textPoint = textPoint;
		}

		/// <summary>
		/// Gets the text point added or removed.
		/// </summary>
		public ITextPoint TextPoint {
			get { return textPoint; }
		}
	}
}
