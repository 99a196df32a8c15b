/*
 * Factory that creates an undo/redo buffer controller for a given Document.
 */
namespace MELMEREN.TextDocument {
	public interface IUndoRedoBufferCreator
	{
		IUndoRedoBufferController CreateController(Document document);
	}
}
