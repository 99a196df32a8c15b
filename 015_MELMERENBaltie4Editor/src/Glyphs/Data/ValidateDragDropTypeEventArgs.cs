#region using

using System;
using System.Windows.Forms;

#endregion

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// Summary description for ValidateDragDropTypeEventArgs.
	/// </summary>
	public class ValidateDragDropTypeEventArgs : EventArgs
	{
		public readonly BaltieEditorControl BaltieEditorControl;
		public readonly DragEventArgs DragEventArgs;
		public Glyph OutputGlyph;

		/// <summary>
		/// OutputGlyph starts null; a handler sets it to the glyph the drop should produce.
		/// </summary>
		public ValidateDragDropTypeEventArgs(BaltieEditorControl baltieEditorControl, DragEventArgs dragEventArgs)
		{
			this.BaltieEditorControl = baltieEditorControl;
			this.DragEventArgs = dragEventArgs;
		}
	}
}
