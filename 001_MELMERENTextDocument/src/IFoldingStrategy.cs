/*
 * Pluggable folding behaviour called with a DocumentController. It reports which motion (fold,
 * unfold or none) applies at a point, and the range that motion covers. It folds or unfolds either
 * at a point or across the document in a FoldingMode, and each call is given an undo/redo buffer.
 * It is notified of text changes and controller operations, keeps outline listeners for each
 * Document, and decides how folds are carried through clipboard copy and paste.
 */
namespace MELMEREN.TextDocument {
	using System;
	using MELMEREN.SourceCode;

	public interface IFoldingStrategy : ISynchronized
	{
		bool FoldingSelectionAllowed {
			get;
		}
		
		FoldingMotionResult GetFoldingMotion(DocumentController controller, TextCoordinates atTextCoords, out TextCoordinates motionStart, out TextCoordinates motionEnd);
		
		bool Fold(DocumentController controller, IUndoRedoBufferController undoRedoBuffer, TextCoordinates atTextCoords, FoldingMode mode);
		
		bool Fold(DocumentController controller, IUndoRedoBufferController undoRedoBuffer, FoldingMode mode);
		
		bool Unfold(DocumentController controller, IUndoRedoBufferController undoRedoBuffer, TextCoordinates atTextCoords, FoldingMode mode);
		
		bool Unfold(DocumentController controller, IUndoRedoBufferController undoRedoBuffer, FoldingMode mode);
		
		void TextChangeNotification(DocumentController controller, TextCoordinates start, TextCoordinates end, TextCoordinates newEnd);
		
		void HandleDocumentControllerOperation(DocumentControllerTextOperation operation);
		
		void AddOutlinerListener(Document document, FoldingOutlineEventHandler listener);
		
		void RemoveOutlinerListener(Document document, FoldingOutlineEventHandler listener);
		
		bool ClipboardCopyFold(Document document, TextCoordinates copyStart, TextCoordinates copyEnd, FoldMarker fold);
		
		FoldMarker ClipboardPasteFold(Document document, TextCoordinates pasteStart, Type foldType, TextCoordinates foldStart, TextCoordinates foldEnd);
	}
}
