/*
 * Event data carrying the undo/redo buffer before and after a change; neither value is checked, so
 * either may be null.
 */
using System;

namespace MELMEREN.TextDocument {

	public class UndoRedoBufferChangeArgs : EventArgs {
		readonly IUndoRedoBuffer oldBuffer;
		readonly IUndoRedoBuffer newBuffer;

		public UndoRedoBufferChangeArgs(IUndoRedoBuffer oldBuffer, IUndoRedoBuffer newBuffer) {
			this.oldBuffer = oldBuffer;
			this.newBuffer = newBuffer;
		}

		public IUndoRedoBuffer OldBuffer {
			get {
				return oldBuffer;
			}
		}

		public IUndoRedoBuffer NewBuffer {
			get {
				return newBuffer;
			}
		}
	}
}
