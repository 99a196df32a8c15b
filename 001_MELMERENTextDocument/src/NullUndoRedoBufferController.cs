using System;
using MELMEREN.Threading;
using MELMEREN.SourceCode;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Represents an undo/redo buffer controller that actually does not do anything.
	/// </summary>
	public sealed class NullUndoRedoBufferController : IUndoRedoBufferController
	{
		/// <summary>
		/// The single instance of the undo/redo buffer controller that refuses all changes and always returns false.
		/// </summary>
		public static readonly NullUndoRedoBufferController Instance = new NullUndoRedoBufferController();

		/// <summary>
		/// Private so that Instance stays the only object of this type.
		/// </summary>
		private NullUndoRedoBufferController()
		{
		}

		#region Properties / ISynchronized Members

		public IReaderWriterLock SyncLock
		{
			// A lock with no effect, since this class keeps no state to protect.
			get { return ReaderWriterLock.NullLock; }
		}

		#endregion

		#region Methods / IUndoRedoBufferController Members

		public void Undo(IUndoRedoInvoker invoker) {}

		public void Redo(IUndoRedoInvoker invoker) {}

		public bool CanUndo
		{
			get { return false; }
		}

		public bool CanRedo
		{
			get { return false; }
		}

		public object GetPositionSnapshot(bool modificationTracking)
		{
			// A null snapshot stands for the only position there is.
			return null;
		}

		public bool IsPositioned(object snapshotObject)
		{
			// True only for the null snapshot from GetPositionSnapshot; any other snapshot reports
			// as not positioned.
			return snapshotObject == null;
		}

		#endregion
		#region Events / IUndoRedoBufferController Members

		/// <summary>
		/// Occurs when <see cref="CanUndo" /> changes its value.
		/// </summary>
		public event EventHandler CanUndoChanged
		{
			// Handlers are discarded because CanUndo and CanRedo never change.
			add { }
			remove { }
		}

		/// <summary>
		/// Occurs when <see cref="CanRedo" /> changes its value.
		/// </summary>
		public event EventHandler CanRedoChanged
		{
			add { }
			remove { }
		}

		public event EventHandler PositionChanged
		{
			add { }
			remove { }
		}

		#endregion

		#region Properties / IUndoRedoBufferController Members

		public bool DetectContinuousInserts
		{
			get { return false; }
			// Writes are ignored; reading always gives false.
			set {}
		}

		#endregion

		#region Methods / IUndoRedoBufferController Members

		public void Clear() {}

		public void BreakContinuousInsertBuffers() {}

		public bool InTransaction
		{
			get { return false; }
		}

		public void BeginTransaction() {}

		/// <summary>
		/// No transaction is tracked, so commit and rollback never throw here even without a
		/// matching BeginTransaction.
		/// </summary>
		public void CommitTransaction(IUndoRedoInvoker invoker) {}

		public void RollbackTransaction(IUndoRedoInvoker invoker) {}

		/// <summary>
		/// Gets a boolean value indicating whether the transaction is empty.
		/// </summary>
		public bool IsTransactionEmpty
		{
			get { return true; }
		}

		#endregion

		#region Methods / IUndoRedoBuffer Members

		public void Replacement(TextCoordinates start, TextCoordinates end, string replacedText, TextCoordinates newEnd, string replacedWith, ControllerState stateBefore, ControllerState stateAfter) {}

		/// <summary>
		/// Begins a new undo/redo operation which represents a change in the controller state.
		/// </summary>
		/// <param name="stateBefore">The controller state before the change or <c>null</c>.</param>
		/// <param name="stateAfter">he controller state after the change or <c>null</c>.</param>
		public void ControllerState(ControllerState stateBefore, ControllerState stateAfter) {}

		/// <summary>
		/// Begins a new undo/redo operation which represents folding code.
		/// </summary>
		/// <param name="fold">The folding.</param>
		/// <param name="start">The folding region start.</param>
		/// <param name="end">The folding region end.</param>
		public void Folding(AbstractMarker fold, TextCoordinates start, TextCoordinates end) {}

		/// <summary>
		/// Begins a new undo/redo operation which represents moving folding tree.
		/// </summary>
		/// <param name="fold">The folding.</param>
		/// <param name="originalStart">The original folding region start.</param>
		/// <param name="originalEnd">The original folding region end.</param>
		/// <param name="newStart">The new folding region start.</param>
		/// <param name="newEnd">The new folding region end.</param>
		public void Refolding(AbstractMarker fold, TextCoordinates originalStart, TextCoordinates originalEnd, TextCoordinates newStart, TextCoordinates newEnd) {}

		/// <summary>
		/// Begins a new undo/redo operation which represents unfolding code.
		/// </summary>
		/// <param name="fold">The folding.</param>
		/// <param name="originalStart">The original folding region start.</param>
		/// <param name="originalEnd">The original folding region end.</param>
		public void Unfolding(AbstractMarker fold, TextCoordinates originalStart, TextCoordinates originalEnd) {}

		#endregion
	}
}
