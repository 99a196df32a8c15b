using System;

namespace MELMEREN.Windows.Forms.Editor {
	/// <summary>
	/// Provides data for the change of <see cref="GutterBar.TextEditor"/>, when a gutter bar is
	/// inserted into an editor or removed from one.
	/// </summary>
	public class GutterBarTextEditorChangeEventArgs : EventArgs {
		private readonly GutterBar gutterBar;
		private readonly TextEditor oldTextEditor;
		private readonly TextEditor newTextEditor;

		/// <summary>
		/// Creates the event data.
		/// </summary>
		/// <param name="gutterBar">The gutter bar whose editor changes.</param>
		/// <param name="oldTextEditor">The editor before the change, null if there was none.</param>
		/// <param name="newTextEditor">The editor after the change, null if there is none.</param>
		public GutterBarTextEditorChangeEventArgs(GutterBar gutterBar, TextEditor oldTextEditor, TextEditor newTextEditor) {
			if (gutterBar == null) throw new ArgumentNullException("gutterBar");
			this.gutterBar = gutterBar;
			this.oldTextEditor = oldTextEditor;
			this.newTextEditor = newTextEditor;
		}

		/// <summary>
		/// Gets the gutter bar whose editor changes.
		/// </summary>
		public GutterBar GutterBar {
			get { return gutterBar; }
		}

		/// <summary>
		/// Gets the editor before the change, null if there was none.
		/// </summary>
		public TextEditor OldTextEditor {
			get { return oldTextEditor; }
		}

		/// <summary>
		/// Gets the editor after the change, null if there is none.
		/// </summary>
		public TextEditor NewTextEditor {
			get { return newTextEditor; }
		}
	}
}
