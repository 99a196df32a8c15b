/*
 * Handler type for undo/redo buffer changes, which receive UndoRedoBufferChangeArgs.
 */
namespace MELMEREN.TextDocument {
	public delegate void UndoRedoBufferChangeHandler(object sender, UndoRedoBufferChangeArgs e);
}
