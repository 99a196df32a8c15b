/*
 * Records a text replacement made through a controller: the start and end of the replaced range, a
 * new end position, and the removed text, which must not be null. All values are stored as given,
 * with no check that start precedes end.
 */
using MELMEREN.SourceCode;
using System;

namespace MELMEREN.TextDocument {

	public class DocumentControllerTextReplacement : DocumentControllerTextOperation {
		readonly TextCoordinates start;
		readonly TextCoordinates end;
		readonly TextCoordinates newEnd;
		readonly string          removedText;

		public DocumentControllerTextReplacement(DocumentController controller, IUndoRedoBufferController undoRedoBufferController, TextCoordinates start, TextCoordinates end, TextCoordinates newEnd, string removedText)
		: base(controller, undoRedoBufferController) {
			if (removedText == null) {
				throw new ArgumentNullException("removedText");
			}
			this.start       = start;
			this.end         = end;
			this.newEnd      = newEnd;
			this.removedText = removedText;
		}

		public TextCoordinates Start {
			get {
				return start;
			}
		}

		public TextCoordinates End {
			get {
				return end;
			}
		}

		public TextCoordinates NewEnd {
			get {
				return newEnd;
			}
		}

		public string RemovedText {
			get {
				return removedText;
			}
		}
	}
}
