/*
 * Base for records of text operations on a document controller. The controller must not be null;
 * the undo controller is stored unchecked and may be null.
 */
using System;

namespace MELMEREN.TextDocument {

	public class DocumentControllerTextOperation {
		readonly DocumentController      controller;
		readonly IUndoRedoBufferController undoRedoBufferController;

		public DocumentControllerTextOperation(DocumentController controller, IUndoRedoBufferController undoRedoBufferController) {
			if (controller == null) {
				throw new ArgumentNullException("controller");
			}
			this.controller = controller;
			this.undoRedoBufferController = undoRedoBufferController;
		}

		public DocumentController Controller {
			get {
				return controller;
			}
		}

		public IUndoRedoBufferController UndoRedoBufferController {
			get {
				return undoRedoBufferController;
			}
		}
	}
}
