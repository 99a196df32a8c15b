/*
 * Undo/redo history replayed through an IUndoRedoInvoker, with availability flags and change
 * events. A position snapshot taken now can later be passed to IsPositioned to test whether the
 * buffer is back at that point.
 */
namespace MELMEREN.TextDocument {
	using System;
	
	public interface IUndoRedoBuffer : ISynchronized
	{
		void Undo(IUndoRedoInvoker invoker);
		
		void Redo(IUndoRedoInvoker invoker);
		
		bool CanUndo {
			get;
		}
		
		bool CanRedo {
			get;
		}
		
		object GetPositionSnapshot(bool modificationTracking);
		
		bool IsPositioned(object snapshotObject);

		event EventHandler CanUndoChanged;
		
		event EventHandler CanRedoChanged;
		
		event EventHandler PositionChanged;
	}
}
