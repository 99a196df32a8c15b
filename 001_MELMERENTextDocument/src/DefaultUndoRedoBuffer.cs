using System;
using System.Text;
using System.Collections.Generic;
using MELMEREN.SourceCode;
using MELMEREN.UndoManagement;
using MELMEREN.Threading;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Provides methods and properties for manipulating undo/redo buffers.
	/// </summary>
	public class DefaultUndoRedoBuffer : IUndoRedoBufferController
	{
		/// <summary>
		/// The document is held only to give each replacement operation its target; operations read
		/// and write its text, not this buffer.
		/// </summary>
		private readonly Document document;
		private readonly IUndoRedoStorage storage;
		private IUndoRedoStorageTransaction currentTransaction;

		/// <summary>
		/// Storage is subscribed only while this event has at least one handler, so an unobserved
		/// buffer adds no handler to the storage.
		/// </summary>
		private event EventHandler canUndoChanged;

		private static Document CheckForNull(Document document)
		{
			if (document == null) throw new ArgumentNullException("document");
			return document;
		}
		
		/// <summary>
		/// Initializes the <see cref="DefaultUndoRedoBuffer"/>.
		/// </summary>
		/// <param name="document">The docmument which possesses the buffer.</param>
		public DefaultUndoRedoBuffer(Document document) : this(document, new DefaultUndoRedoStorage(CheckForNull(document).SyncLock))
		{
		}

		/// <summary>
		/// Defaults to true, so replacements are created in their mergeable form until this is
		/// switched off.
		/// </summary>
		private bool detectContinuousInserts = true;

		/// <summary>
		/// Initializes the <see cref="DefaultUndoRedoBuffer"/>.
		/// </summary>
		/// <param name="document">The docmument which possesses the buffer.</param>
		/// <param name="storage">The undo/redo storage object.</param>
		public DefaultUndoRedoBuffer(Document document, IUndoRedoStorage storage)
		{
			if (document == null)
				throw new ArgumentNullException("document");
			if (storage == null)
				throw new ArgumentNullException("storage");

			this.document = document;
			this.storage = storage;
		}

		#region Properties / ISynchronized Members

		public IReaderWriterLock SyncLock
		{
			get { return storage.SyncLock; }
		}

		#endregion

		#region Properties / IUndoRedoBufferController Members

		public bool CanUndo
		{
			get { return storage.CanUndo; }
		}

		public bool CanRedo
		{
			get { return storage.CanRedo; }
		}

		public object GetPositionSnapshot(bool modificationTracking)
		{
			return storage.GetPositionSnapshot(modificationTracking);
		}

		public bool IsPositioned(object snapshotObject)
		{
			return storage.IsPositioned(snapshotObject);
		}

		public void Undo(IUndoRedoInvoker invoker)
		{
			storage.Undo(invoker);
		}

		public void Redo(IUndoRedoInvoker invoker)
		{
			storage.Redo(invoker);
		}
		
		private event EventHandler canRedoChanged;

		private event EventHandler positionChanged;

		#endregion

		#region Events / IUndoRedoBuffer Members

		/// <summary>
		/// Occurs when <see cref="CanUndo"/> changes its value.
		/// </summary>
		public event EventHandler CanUndoChanged
		{
			add
			{
				// Null handlers are ignored so they can neither trigger the storage subscription
				// nor leave it dangling.
				if (value != null)
				{
					EventHandler oldHandler = canUndoChanged;
					canUndoChanged += value;
					// Subscribing to storage only on the first handler keeps exactly one
					// forwarding subscription however many listeners attach.
					if (oldHandler == null)
						storage.CanUndoChanged += storage_CanUndoChanged;
				}
			}
			remove
			{
				if (value != null)
				{
					canUndoChanged -= value;
					// Unsubscribing from storage once the last handler is gone pairs with the
					// first-handler subscription in add.
					if (canUndoChanged == null)
						storage.CanUndoChanged -= storage_CanUndoChanged;
				}
			}
		}
		/// <summary>
		/// Occurs when <see cref="CanRedo"/> changes its value.
		/// </summary>
		public event EventHandler CanRedoChanged
		{
			add
			{
				if (value != null)
				{
					EventHandler oldHandler = canRedoChanged;
					canRedoChanged += value;
					if (oldHandler == null)
						storage.CanRedoChanged += storage_CanRedoChanged;
				}
			}
			remove
			{
				if (value != null)
				{
					canRedoChanged -= value;
					if (canRedoChanged == null)
						storage.CanRedoChanged -= storage_CanRedoChanged;
				}
			}
		}
		/// <summary>
		/// Occurs when the undo/redo buffer's position changes.
		/// </summary>
		public event EventHandler PositionChanged
		{
			add
			{
				if (value != null)
				{
					EventHandler oldHandler = positionChanged;
					positionChanged += value;
					if (oldHandler == null)
						storage.PositionChanged += storage_PositionChanged;
				}
			}
			remove
			{
				if (value != null)
				{
					positionChanged -= value;
					if (positionChanged == null)
						storage.PositionChanged -= storage_PositionChanged;
				}
			}
		}

		#endregion

		#region Properties / IUndoRedoBufferController Members

		public bool DetectContinuousInserts
		{
			get
			{
				using (SyncLock.AcquireReader())
				{
					return detectContinuousInserts;
				}
			}
			set
			{
				using (SyncLock.AcquireWriter())
				{
					detectContinuousInserts = value;
				}
			}
		}

		#endregion

		#region Methods / IUndoRedoBufferController Members

		public void Clear()
		{
			storage.Clear();
		}

		public void BreakContinuousInsertBuffers()
		{
			// Inside a transaction the merger is left alone, so a run of typing can keep merging
			// until the transaction ends.
			using (SyncLock.AcquireWriter())
			{
				if (currentTransaction == null)
				{
					storage.FlushOperationMerger();
				}
			}
		}

		public bool InTransaction
		{
			get
			{
				using (SyncLock.AcquireReader())
				{
					return currentTransaction != null;
				}
			}
		}

		public void BeginTransaction()
		{
			using (SyncLock.AcquireWriter())
			{
				// Nested calls open a child of the current transaction; commit and rollback walk
				// back up through ParentTransaction, so every Begin needs exactly one matching
				// Commit or Rollback.
				currentTransaction = currentTransaction != null ? currentTransaction.BeginTransaction() : storage.BeginTransaction();
			}
		}

		public void CommitTransaction(IUndoRedoInvoker invoker)
		{
			using (SyncLock.AcquireWriter())
			{
				if (currentTransaction == null)
					throw new InvalidOperationException();
				// The parent is read before Commit or Rollback because afterwards the finished
				// transaction is no longer used; the parent becomes current again, and null once
				// the outermost one ends.
				IUndoRedoStorageTransaction outerTransaction = currentTransaction.ParentTransaction;
				currentTransaction.Commit(invoker);
				currentTransaction = outerTransaction;
			}
		}

		public void RollbackTransaction(IUndoRedoInvoker invoker)
		{
			using (SyncLock.AcquireWriter())
			{
				if (currentTransaction == null)
					throw new InvalidOperationException();
				IUndoRedoStorageTransaction outerTransaction = currentTransaction.ParentTransaction;
				currentTransaction.Rollback(invoker);
				currentTransaction = outerTransaction;
			}
		}

		#endregion

		#region Methods / IUndoRedoBuffer Members

		public void Replacement(TextCoordinates start, TextCoordinates end, string replacedText, TextCoordinates newEnd, string replacedWith, ControllerState stateBefore, ControllerState stateAfter)
		{
			if (replacedText == null)
				throw new ArgumentNullException("replacedText");
			if (replacedWith == null)
				throw new ArgumentNullException("replacedWith");
			// A non-empty removed range must come with non-empty removed text and an empty range
			// with empty text; for example start equal to end with replacedText "ab" is rejected.
			if ((start < end) != (replacedText.Length > 0))
				throw new ArgumentException("Invalid replaced text.", "replacedText");
			if ((start < newEnd) != (replacedWith.Length > 0))
				throw new ArgumentException("Invalid new text.", "replacedWith");

			using (SyncLock.AcquireWriter())
			{
				// With merging off, any pending merger is flushed first so the new replacement
				// cannot join the previous step.
				if (currentTransaction == null && !detectContinuousInserts)
				{
					storage.FlushOperationMerger();
				}

				// Only the continuous kind offers a merger; the plain kind always stays a step of
				// its own.
				Add(detectContinuousInserts ?
					new ReplacementContinuousOperation(document, start, end, replacedText, newEnd, replacedWith, stateBefore, stateAfter) :
					(IUndoRedoStorageOperation)new ReplacementOperation(document, start, end, replacedText, newEnd, replacedWith, stateBefore, stateAfter));
			}
		}

		/// <summary>
		/// Begins a new undo/redo operation which represents a change in the controller state.
		/// </summary>
		/// <param name="stateBefore">The controller state before the change or <c>null</c>.</param>
		/// <param name="stateAfter">The controller state after the change or <c>null</c>.</param>
		public void ControllerState(ControllerState stateBefore, ControllerState stateAfter)
		{
			using (SyncLock.AcquireWriter())
			{
				// Taking the writer lock here and again inside BreakContinuousInsertBuffers relies
				// on the lock allowing re-entry by the same thread.
				BreakContinuousInsertBuffers();
				// A selection or cursor change ends any typing run, so undo restores it as a
				// separate step.
				Add(new ControllerStateOperation(stateBefore, stateAfter));
			}
		}

		/// <summary>
		/// Begins a new undo/redo operation which represents folding code.
		/// </summary>
		/// <param name="fold">The folding.</param>
		/// <param name="start">The folding region start.</param>
		/// <param name="end">The folding region end.</param>
		public void Folding(AbstractMarker fold, TextCoordinates start, TextCoordinates end)
		{
			if (fold == null)
				throw new ArgumentNullException("fold");
			if (start > end)
				throw new ArgumentOutOfRangeException("end", "Folding region start exceeds its own end.");
		}

		/// <summary>
		/// Begins a new undo/redo operation which represents moving folding tree.
		/// </summary>
		/// <param name="fold">The folding.</param>
		/// <param name="originalStart">The original folding region start.</param>
		/// <param name="originalEnd">The original folding region end.</param>
		/// <param name="newStart">The new folding region start.</param>
		/// <param name="newEnd">The new folding region end.</param>
		public void Refolding(AbstractMarker fold, TextCoordinates originalStart, TextCoordinates originalEnd, TextCoordinates newStart, TextCoordinates newEnd)
		{
			if (fold == null)
				throw new ArgumentNullException("fold");
			if (originalStart > originalEnd)
				throw new ArgumentOutOfRangeException("originalEnd", "Folding region start exceeds its own end.");
			if (newStart > newEnd)
				throw new ArgumentOutOfRangeException("newEnd", "Folding region start exceeds its own end.");
		}

		/// <summary>
		/// Begins a new undo/redo operation which represents unfolding code.
		/// </summary>
		/// <param name="fold">The folding.</param>
		/// <param name="originalStart">The original folding region start.</param>
		/// <param name="originalEnd">The original folding region end.</param>
		public void Unfolding(AbstractMarker fold, TextCoordinates originalStart, TextCoordinates originalEnd)
		{
			if (fold == null)
				throw new ArgumentNullException("fold");
			if (originalStart > originalEnd)
				throw new ArgumentOutOfRangeException("originalEnd", "Folding region start exceeds its own end.");
		}

		/// <summary>
		/// Adds a new operation to the buffer, either through parent transaction or directly in the buffer.
		/// </summary>
		/// <param name="operation">The operation to add.</param>
		private void Add(IUndoRedoStorageOperation operation)
		{
			// Inside a transaction the operation joins that transaction; otherwise it is wrapped
			// in a one-operation transaction committed at once.
			if (currentTransaction != null)
			{
				currentTransaction.Add(operation);
				return;
			}
			IUndoRedoStorageTransaction transaction = storage.BeginTransaction();
			transaction.Add(operation);
			// A null invoker is passed, so committing here does not move the selection or cursor.
			transaction.Commit(null);
		}

		#endregion

		

		private void storage_CanUndoChanged(object sender, EventArgs e)
		{
			EventHandler handler = canUndoChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void storage_CanRedoChanged(object sender, EventArgs e)
		{
			EventHandler handler = canRedoChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void storage_PositionChanged(object sender, EventArgs e)
		{
			EventHandler handler = positionChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Represents a text replacement operation in the undo/redo mechanism.
		/// </summary>
		private class ReplacementOperation : AbstractUndoRedoStorageOperation
		{
			private readonly Document document;
			private TextCoordinates start;
			private TextCoordinates end;
			private TextCoordinates newEnd;
			private string replacedText;
			private string replacedWith;
			private readonly ControllerState stateBefore;
			private ControllerState stateAfter;

			/// <summary>
			/// Initializes the <see cref="ReplacementOperation" /> class.
			/// </summary>
			/// <param name="document">The modified document.</param>
			/// <param name="start">The modification start.</param>
			/// <param name="end">The modification end (before it was replaced).</param>
			/// <param name="replacedText">The replaced text.</param>
			/// <param name="newEnd">The new end (after the text was replaced).</param>
			/// <param name="replacedWith">The text which replaced the text between start and end.</param>
			/// <param name="stateBefore">The controller state before the replacement.</param>
			/// <param name="stateAfter">The controller state after the replacement.</param>
			public ReplacementOperation(Document document, TextCoordinates start, TextCoordinates end, string replacedText, TextCoordinates newEnd, string replacedWith, ControllerState stateBefore, ControllerState stateAfter)
			{
				if (document == null)
					throw new ArgumentNullException("document");
				if (replacedText == null)
					throw new ArgumentNullException("replacedText");
				if (replacedWith == null)
					throw new ArgumentNullException("replacedWith");

				this.document = document;
				this.start = start;
				this.end = end;
				this.replacedText = replacedText;
				this.newEnd = newEnd;
				this.replacedWith = replacedWith;
				this.stateBefore = stateBefore;
				this.stateAfter = stateAfter;
			}

			public Document Document
			{
				get { return document; }
			}

			public TextCoordinates Start
			{
				get { return start; }
				set { start = value; }
			}

			public TextCoordinates End
			{
				get { return end; }
				set { end = value; }
			}

			public TextCoordinates NewEnd
			{
				get { return newEnd; }
				set { newEnd = value; }
			}

			public string ReplacedText
			{
				get { return replacedText; }
				set {
					if (value == null)
						throw new ArgumentNullException("value");
					replacedText = value;
				}
			}

			public string ReplacedWith
			{
				get { return replacedWith; }
				set
				{
					if (value == null)
						throw new ArgumentNullException("value");
					replacedWith = value;
				}
			}

			public ControllerState StateAfter
			{
				get { return stateAfter; }
				set { stateAfter = value; }
			}

			/// <summary>
			/// Performs the operation.
			/// </summary>
			public override void Perform(object invoker)
			{
				using (document.SyncLock.AcquireWriter())
				using (document.Text.SyncLock.AcquireWriter())
				{
					// The document lock is taken before the text lock; Rollback uses the same
					// order.
					document.Text.Replace(start, end, replacedWith);
					// A null stateAfter changes only the text and leaves selection and cursor
					// where they are.
					if (stateAfter != null)
					{
						// The invoker arrives as object; anything that is not an IUndoRedoInvoker,
						// including null, changes text only.
						IUndoRedoInvoker correctInvoker = invoker as IUndoRedoInvoker;
						if (correctInvoker != null)
						{
							using (correctInvoker.SyncLock.AcquireWriter())
							{
								correctInvoker.Select(stateAfter.SelectedFrom, stateAfter.SelectedTo);
								correctInvoker.SetTextCursor(stateAfter.TextCursor);
								correctInvoker.ScrollToCursor(true);
							}
						}
					}
				}
			}

			/// <summary>
			/// Performs the opposite operation.
			/// </summary>
			public override void Rollback(object invoker)
			{
				using (document.SyncLock.AcquireWriter())
				using (document.Text.SyncLock.AcquireWriter())
				{
					// Undo replaces the inserted range start..newEnd with the original text, so
					// newEnd must track the merged end exactly.
					document.Text.Replace(start, newEnd, replacedText);
					if (stateBefore != null)
					{
						IUndoRedoInvoker correctInvoker = invoker as IUndoRedoInvoker;
						if (correctInvoker != null)
						{
							using (correctInvoker.SyncLock.AcquireWriter())
							{
								correctInvoker.Select(stateBefore.SelectedFrom, stateBefore.SelectedTo);
								correctInvoker.SetTextCursor(stateBefore.TextCursor);
								correctInvoker.ScrollToCursor(true);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Represents a text replacement operation in the undo/redo mechanism where continuous inserts are detected.
		/// </summary>
		private class ReplacementContinuousOperation : ReplacementOperation
		{
			/// <summary>
			/// Initializes the <see cref="ReplacementContinuousOperation" /> class.
			/// </summary>
			/// <param name="document">The modified document.</param>
			/// <param name="start">The modification start.</param>
			/// <param name="end">The modification end (before it was replaced).</param>
			/// <param name="replacedText">The replaced text.</param>
			/// <param name="newEnd">The new end (after the text was replaced).</param>
			/// <param name="replacedWith">The text which replaced the text between start and end.</param>
			/// <param name="stateBefore">The controller state before the replacement.</param>
			/// <param name="stateAfter">The controller state after the replacement.</param>
			public ReplacementContinuousOperation(Document document, TextCoordinates start, TextCoordinates end, string replacedText, TextCoordinates newEnd, string replacedWith, ControllerState stateBefore, ControllerState stateAfter) : base(document, start, end, replacedText, newEnd, replacedWith, stateBefore, stateAfter)
			{
			}

			public override IUndoRedoStorageOperationMerger CreateMerger()
			{
				// Only a pure insert or a pure delete can start a run; replacing text with other
				// text, or an empty change, gets no merger.
				if ((ReplacedText.Length == 0) == (ReplacedWith.Length == 0))
					return null;
				return new Merger(this);
			}

			private class Merger : IUndoRedoStorageOperationMerger
			{
				private readonly ReplacementContinuousOperation operation;
				private readonly StringBuilder continuousInsertsBuffer;

				public Merger(ReplacementContinuousOperation operation)
				{
					if (operation == null)
						throw new ArgumentNullException("operation");
					this.operation = operation;
					// The buffer starts with the inserted text for an insert run or with the
					// deleted text for a delete run.
					continuousInsertsBuffer = new StringBuilder(this.operation.ReplacedWith.Length > 0 ? this.operation.ReplacedWith : this.operation.ReplacedText);
				}

				public bool Merge(IUndoRedoStorageOperation subsequentOperation)
				{
					ReplacementOperation otherOperation = subsequentOperation as ReplacementOperation;
					if (otherOperation != null && otherOperation.Document == operation.Document)
					{
						if (operation.ReplacedText.Length == 0)
						{
							// An insert joins only when it is itself a pure insert beginning
							// exactly where the run ended; typing "a" then "b" at the next
							// position yields one step with "ab".
							if (otherOperation.ReplacedText.Length == 0 && otherOperation.Start == operation.NewEnd)
							{
								continuousInsertsBuffer.Append(otherOperation.ReplacedWith);
								operation.NewEnd = otherOperation.NewEnd;
								operation.StateAfter = otherOperation.StateAfter;
								return true;
							}
						}
						else
						{
							// A delete joins only when it ends where the run starts, as with
							// repeated backspace; its text is put in front, so deleting "c" then
							// "b" gives "bc".
							if (otherOperation.ReplacedWith.Length == 0 && otherOperation.End == operation.Start)
							{
								continuousInsertsBuffer.Insert(0, otherOperation.ReplacedText);
								operation.Start = otherOperation.Start;
								// A merged delete takes the later operation's newEnd, which sits
								// at the new, lower start.
								operation.NewEnd = otherOperation.NewEnd;
								operation.StateAfter = otherOperation.StateAfter;
								return true;
							}
						}
					}
					return false;
				}

				/// <summary>
				/// The merged text is written back only here; until Flush the operation still holds
				/// the text of its first change.
				/// </summary>
				public void Flush()
				{
					string result = continuousInsertsBuffer.ToString();
					if (operation.ReplacedWith.Length > 0)
					{
						operation.ReplacedWith = result;
					}
					else
					{
						operation.ReplacedText = result;
					}
					continuousInsertsBuffer.Length = 0;
					// Capacity is reset to zero to release the buffer memory once the run is
					// finished.
					continuousInsertsBuffer.Capacity = 0;
				}
			}
		}

		/// <summary>
		/// Represents a controller state change operation in the undo/redo mechanism.
		/// </summary>
		private class ControllerStateOperation : AbstractUndoRedoStorageOperation
		{
			private readonly ControllerState stateBefore;
			private readonly ControllerState stateAfter;

			/// <summary>
			/// Initializes the <see cref="ControllerStateOperation" /> class.
			/// </summary>
			/// <param name="stateBefore">The controller state before the replacement.</param>
			/// <param name="stateAfter">The controller state after the replacement.</param>
			public ControllerStateOperation(ControllerState stateBefore, ControllerState stateAfter)
			{
				this.stateBefore = stateBefore;
				this.stateAfter = stateAfter;
			}

			/// <summary>
			/// Reports itself as non-modifying, so a selection change alone does not count as a
			/// change to the text.
			/// </summary>
			public override bool Modifying
			{
				get { return false; }
			}

			/// <summary>
			/// Performs the operation.
			/// </summary>
			public override void Perform(object invoker)
			{
				if (stateAfter != null)
				{
					IUndoRedoInvoker correctInvoker = invoker as IUndoRedoInvoker;
					if (correctInvoker != null)
					{
						using (correctInvoker.SyncLock.AcquireWriter())
						{
							correctInvoker.Select(stateAfter.SelectedFrom, stateAfter.SelectedTo);
							correctInvoker.SetTextCursor(stateAfter.TextCursor);
							correctInvoker.ScrollToCursor(true);
						}
					}
				}
			}

			/// <summary>
			/// Performs the opposite operation.
			/// </summary>
			public override void Rollback(object invoker)
			{
				if (stateBefore != null)
				{
					IUndoRedoInvoker correctInvoker = invoker as IUndoRedoInvoker;
					if (correctInvoker != null)
					{
						using (correctInvoker.SyncLock.AcquireWriter())
						{
							correctInvoker.Select(stateBefore.SelectedFrom, stateBefore.SelectedTo);
							correctInvoker.SetTextCursor(stateBefore.TextCursor);
							correctInvoker.ScrollToCursor(true);
						}
					}
				}
			}
		}

		/// <summary>
		/// Represents a folding operation in the undo/redo mechanism.
		/// </summary>
		private class FoldingOperation : AbstractUndoRedoStorageOperation
		{
			private readonly AbstractMarker fold;
			private readonly TextCoordinates start;
			private readonly TextCoordinates end;

			/// <summary>
			/// Initializes the <see cref="FoldingOperation" /> class.
			/// </summary>
			/// <param name="fold">The folding.</param>
			/// <param name="start">The folding region start.</param>
			/// <param name="end">The folding region end.</param>
			public FoldingOperation(AbstractMarker fold, TextCoordinates start, TextCoordinates end)
			{
				if (fold == null)
					throw new ArgumentNullException("fold");
				this.fold = fold;
				this.start = start;
				this.end = end;
			}

			/// <summary>
			/// Performs the operation.
			/// </summary>
			public override void Perform(object invoker)
			{
				using (fold.Group.Document.SyncLock.AcquireWriter())
				using (fold.Group.Document.FoldingManager.SyncLock.AcquireWriter())
				using (fold.Group.Document.FoldingManager.Folds.SyncLock.AcquireWriter())
				{
					// The fold is moved back to its recorded range before it is re-added, since
					// its coordinates may have shifted since it was removed.
					fold.Move(start, end);
					fold.Group.Document.FoldingManager.Folds.Add(fold);
				}
			}

			/// <summary>
			/// Performs the opposite operation.
			/// </summary>
			public override void Rollback(object invoker)
			{
				using (fold.Group.Document.SyncLock.AcquireWriter())
				using (fold.Group.Document.FoldingManager.SyncLock.AcquireWriter())
				using (fold.Group.Document.FoldingManager.Folds.SyncLock.AcquireWriter())
				{
					fold.Group.Document.FoldingManager.Folds.Remove(fold);
				}
			}
		}

		/// <summary>
		/// Represents a refolding operation in the undo/redo mechanism.
		/// </summary>
		private class RefoldingOperation : AbstractUndoRedoStorageOperation
		{
			private readonly AbstractMarker fold;
			private readonly TextCoordinates originalStart;
			private readonly TextCoordinates originalEnd;
			private readonly TextCoordinates newStart;
			private readonly TextCoordinates newEnd;

			/// <summary>
			/// Initializes the <see cref="RefoldingOperation" /> class.
			/// </summary>
			/// <param name="fold">The folding.</param>
			/// <param name="originalStart">The original folded region start.</param>
			/// <param name="originalEnd">The original folding region end.</param>
			/// <param name="newStart">The new folding region start.</param>
			/// <param name="newEnd">The new folding region end.</param>
			public RefoldingOperation(AbstractMarker fold, TextCoordinates originalStart, TextCoordinates originalEnd, TextCoordinates newStart, TextCoordinates newEnd)
			{
				if (fold == null)
					throw new ArgumentNullException("fold");
				this.fold = fold;
				this.originalStart = originalStart;
				this.originalEnd = originalEnd;
				this.newStart = newStart;
				this.newEnd = newEnd;
			}

			/// <summary>
			/// Performs the operation.
			/// </summary>
			public override void Perform(object invoker)
			{
				// Refolding moves the fold without taking the document or folding locks that the
				// other folding operations take.
				fold.Move(newStart, newEnd);
			}

			/// <summary>
			/// Performs the opposite operation.
			/// </summary>
			public override void Rollback(object invoker)
			{
				fold.Move(originalStart, originalEnd);
			}
		}

		/// <summary>
		/// Represents an unfolding operation in the undo/redo mechanism.
		/// </summary>
		private class UnfoldingOperation : AbstractUndoRedoStorageOperation
		{
			private readonly AbstractMarker fold;
			private readonly TextCoordinates originalStart;
			private readonly TextCoordinates originalEnd;

			/// <summary>
			/// Initializes the <see cref="UnfoldingOperation"/> class.
			/// </summary>
			/// <param name="fold">The folding.</param>
			/// <param name="originalStart">The original folded region start.</param>
			/// <param name="originalEnd">The original folded region end.</param>
			public UnfoldingOperation(AbstractMarker fold, TextCoordinates originalStart, TextCoordinates originalEnd)
			{
				if (fold == null)
					throw new ArgumentNullException("fold");
				this.fold = fold;
				this.originalStart = originalStart;
				this.originalEnd = originalEnd;
			}

			/// <summary>
			/// Performs the operation.
			/// </summary>
			public override void Perform(object invoker)
			{
				using (fold.Group.Document.SyncLock.AcquireWriter())
				using (fold.Group.Document.FoldingManager.SyncLock.AcquireWriter())
				using (fold.Group.Document.FoldingManager.Folds.SyncLock.AcquireWriter())
				{
					fold.Group.Document.FoldingManager.Folds.Remove(fold);
				}
			}

			/// <summary>
			/// Performs the opposite operation.
			/// </summary>
			public override void Rollback(object invoker)
			{
				using (fold.Group.Document.SyncLock.AcquireWriter())
				using (fold.Group.Document.FoldingManager.SyncLock.AcquireWriter())
				using (fold.Group.Document.FoldingManager.Folds.SyncLock.AcquireWriter())
				{
					// As in FoldingOperation.Perform, coordinates are restored before the fold is
					// re-added.
					fold.Move(originalStart, originalEnd);
					fold.Group.Document.FoldingManager.Folds.Add(fold);
				}
			}
		}
	}
}
