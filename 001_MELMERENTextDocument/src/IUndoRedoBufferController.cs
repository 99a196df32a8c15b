/*
 * Recording side of the history. Callers log replacements with the controller state before and
 * after, state-only changes, and fold, refold and unfold operations with their ranges.
 * BeginTransaction opens a group that is then committed or rolled back through an invoker, and
 * InTransaction reports whether a group is open. DetectContinuousInserts switches
 * continuous-insert handling, which BreakContinuousInsertBuffers interrupts.
 */
namespace MELMEREN.TextDocument {
	using MELMEREN.SourceCode;
	
	public interface IUndoRedoBufferController : IUndoRedoBuffer, ISynchronized
	{
		bool DetectContinuousInserts {
			get;
			set;
		}

		void Clear();
		
		void BreakContinuousInsertBuffers();

		bool InTransaction {
			get;
		}
		
		void BeginTransaction();
		
		void CommitTransaction(IUndoRedoInvoker invoker);
		
		void RollbackTransaction(IUndoRedoInvoker invoker);
		
		void Replacement(TextCoordinates start, TextCoordinates end, string replacedText, TextCoordinates newEnd, string replacedWith, ControllerState stateBefore, ControllerState stateAfter);

		void ControllerState(ControllerState stateBefore, ControllerState stateAfter);
		
		void Folding(AbstractMarker fold, TextCoordinates start, TextCoordinates end);
		
		void Refolding(AbstractMarker fold, TextCoordinates originalStart, TextCoordinates originalEnd, TextCoordinates newStart, TextCoordinates newEnd);
		
		void Unfolding(AbstractMarker fold, TextCoordinates originalStart, TextCoordinates originalEnd);
	}
}
