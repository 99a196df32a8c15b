using MELMEREN.Threading;
using System;
using System.Collections.Generic;

namespace MELMEREN.UndoManagement
{
    /// <summary>
    /// The undo/redo history: a stack of steps to undo and a stack of steps to redo. A step is what
    /// one outermost transaction committed. Operations are added after their change was made, so
    /// committing only records them; Undo rolls the top step back and Redo performs it again.
    /// </summary>
    /// <remarks>
    /// A committed transaction of a single operation is merged into the last operation of the top
    /// step when that operation's merger accepts it (continuous typing, for example). The merger is
    /// flushed by <see cref="FlushOperationMerger"/>, by Undo and Clear, and when a step that does
    /// not merge is committed.
    /// </remarks>
    public class DefaultUndoRedoStorage : IUndoRedoStorage
    {
        private readonly IReaderWriterLock syncLock;
        private readonly Stack<Step> undoSteps = new Stack<Step>();
        private readonly Stack<Step> redoSteps = new Stack<Step>();

        /// <summary>
        /// The merger of the last operation of the top undo step, or null.
        /// </summary>
        private IUndoRedoStorageOperationMerger operationMerger;

        /// <summary>
        /// The open transaction that has no parent, or null.
        /// </summary>
        private Transaction outermostTransaction;

        /// <summary>
        /// Counts the calls of Clear, so no snapshot taken before one matches a position after it.
        /// </summary>
        private int generation;

        /// <summary>
        /// Initializes the <see cref="DefaultUndoRedoStorage"/>.
        /// </summary>
        /// <param name="syncLock">The lock that guards the history (usually the edited document's).</param>
        public DefaultUndoRedoStorage(IReaderWriterLock syncLock)
        {
            if (syncLock == null)
                throw new ArgumentNullException("syncLock");
            this.syncLock = syncLock;
        }

        #region Properties

        public IReaderWriterLock SyncLock
        {
            get { return syncLock; }
        }

        public bool CanUndo
        {
            get
            {
                using (syncLock.AcquireReader())
                {
                    return undoSteps.Count > 0;
                }
            }
        }

        public bool CanRedo
        {
            get
            {
                using (syncLock.AcquireReader())
                {
                    return redoSteps.Count > 0;
                }
            }
        }

        public bool InTransaction
        {
            get
            {
                using (syncLock.AcquireReader())
                {
                    return outermostTransaction != null;
                }
            }
        }

        #endregion

        #region Events

        public event EventHandler CanUndoChanged;

        public event EventHandler CanRedoChanged;

        public event EventHandler PositionChanged;

        #endregion

        #region Methods

        /// <summary>
        /// Rolls back the top step and moves it to the redo stack.
        /// </summary>
        public void Undo(object invoker)
        {
            bool couldUndo, couldRedo;
            using (syncLock.AcquireWriter())
            {
                if (outermostTransaction != null)
                    throw new InvalidOperationException("Undo is not possible while a transaction is open.");
                if (undoSteps.Count == 0)
                    throw new InvalidOperationException("There is nothing to undo.");
                couldUndo = true;
                couldRedo = redoSteps.Count > 0;
                // A merged operation gets its final content before it is rolled back.
                FlushOperationMerger();
                Step step = undoSteps.Peek();
                step.Rollback(invoker);
                redoSteps.Push(undoSteps.Pop());
            }
            OnChanged(couldUndo, couldRedo, true);
        }

        /// <summary>
        /// Performs the step undone last again and moves it back to the undo stack.
        /// </summary>
        public void Redo(object invoker)
        {
            bool couldUndo, couldRedo;
            using (syncLock.AcquireWriter())
            {
                if (outermostTransaction != null)
                    throw new InvalidOperationException("Redo is not possible while a transaction is open.");
                if (redoSteps.Count == 0)
                    throw new InvalidOperationException("There is nothing to redo.");
                couldUndo = undoSteps.Count > 0;
                couldRedo = true;
                Step step = redoSteps.Peek();
                step.Perform(invoker);
                undoSteps.Push(redoSteps.Pop());
            }
            OnChanged(couldUndo, couldRedo, true);
        }

        /// <summary>
        /// Returns a token of the current position. With <paramref name="modificationTracking"/>
        /// only steps holding a modifying operation count, so a later step that changes only the
        /// selection leaves the token positioned.
        /// </summary>
        public object GetPositionSnapshot(bool modificationTracking)
        {
            using (syncLock.AcquireReader())
            {
                Step step = TopStep(modificationTracking);
                return new PositionSnapshot(this, modificationTracking, generation, step, step != null ? step.Revision : 0);
            }
        }

        /// <summary>
        /// Tells whether the history is back at the position <paramref name="snapshotObject"/> was
        /// taken at: the same step is on top and nothing was merged into it since.
        /// </summary>
        public bool IsPositioned(object snapshotObject)
        {
            PositionSnapshot snapshot = snapshotObject as PositionSnapshot;
            if (snapshot == null || snapshot.Storage != this)
                return false;
            using (syncLock.AcquireReader())
            {
                Step step = TopStep(snapshot.ModificationTracking);
                return snapshot.Generation == generation && snapshot.Step == step && (step == null || snapshot.Revision == step.Revision);
            }
        }

        /// <summary>
        /// Forgets every step.
        /// </summary>
        public void Clear()
        {
            bool couldUndo, couldRedo;
            using (syncLock.AcquireWriter())
            {
                FlushOperationMerger();
                couldUndo = undoSteps.Count > 0;
                couldRedo = redoSteps.Count > 0;
                undoSteps.Clear();
                redoSteps.Clear();
                generation++;
            }
            OnChanged(couldUndo, couldRedo, couldUndo || couldRedo);
        }

        /// <summary>
        /// Ends the merging into the last operation: its merger writes the merged result into it, and
        /// the next operation becomes a step of its own.
        /// </summary>
        public void FlushOperationMerger()
        {
            using (syncLock.AcquireWriter())
            {
                if (operationMerger != null)
                {
                    IUndoRedoStorageOperationMerger merger = operationMerger;
                    operationMerger = null;
                    merger.Flush();
                }
            }
        }

        /// <summary>
        /// Opens a transaction. While one is open, the new transaction is nested in the innermost
        /// open one.
        /// </summary>
        public IUndoRedoStorageTransaction BeginTransaction()
        {
            using (syncLock.AcquireWriter())
            {
                if (outermostTransaction != null)
                    return outermostTransaction.Innermost.BeginTransaction();
                outermostTransaction = new Transaction(this, null);
                return outermostTransaction;
            }
        }

        /// <summary>
        /// Records what an outermost transaction committed: merged into the last operation, or as a
        /// new step that drops the steps to redo.
        /// </summary>
        private void CommitOutermost(List<IUndoRedoStorageOperation> operations, IUndoRedoStorageOperationMerger lastOperationMerger)
        {
            bool couldUndo, couldRedo;
            using (syncLock.AcquireWriter())
            {
                outermostTransaction = null;
                if (operations.Count == 0)
                    return;
                couldUndo = undoSteps.Count > 0;
                couldRedo = redoSteps.Count > 0;
                if (operations.Count == 1 && operationMerger != null && operationMerger.Merge(operations[0]))
                {
                    // The operation now lives in the top step's last operation: the step changed.
                    undoSteps.Peek().Revision++;
                }
                else
                {
                    FlushOperationMerger();
                    undoSteps.Push(new Step(operations));
                    redoSteps.Clear();
                    operationMerger = lastOperationMerger;
                }
            }
            OnChanged(couldUndo, couldRedo, true);
        }

        private void EndOutermost()
        {
            using (syncLock.AcquireWriter())
            {
                outermostTransaction = null;
            }
        }

        /// <summary>
        /// The top step of the undo stack; with <paramref name="modifyingOnly"/> the topmost one
        /// that holds a modifying operation. Null at the bottom.
        /// </summary>
        private Step TopStep(bool modifyingOnly)
        {
            // A stack enumerates from its top.
            foreach (Step step in undoSteps)
            {
                if (!modifyingOnly || step.Modifying)
                    return step;
            }
            return null;
        }

        /// <summary>
        /// Raises the events whose values changed; called outside this storage's own lock scope.
        /// </summary>
        private void OnChanged(bool couldUndo, bool couldRedo, bool positionChanged)
        {
            bool canUndo, canRedo;
            using (syncLock.AcquireReader())
            {
                canUndo = undoSteps.Count > 0;
                canRedo = redoSteps.Count > 0;
            }
            EventHandler handler;
            if (canUndo != couldUndo && (handler = CanUndoChanged) != null)
                handler(this, EventArgs.Empty);
            if (canRedo != couldRedo && (handler = CanRedoChanged) != null)
                handler(this, EventArgs.Empty);
            if (positionChanged && (handler = PositionChanged) != null)
                handler(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// One entry of the history: the operations one outermost transaction committed.
        /// </summary>
        private sealed class Step
        {
            private readonly IUndoRedoStorageOperation[] operations;

            /// <summary>
            /// Raised each time an operation is merged into the step.
            /// </summary>
            public int Revision;

            public Step(List<IUndoRedoStorageOperation> operations)
            {
                this.operations = operations.ToArray();
            }

            public bool Modifying
            {
                get
                {
                    foreach (IUndoRedoStorageOperation operation in operations)
                    {
                        if (operation.Modifying)
                            return true;
                    }
                    return false;
                }
            }

            /// <summary>
            /// Performs the operations in the order they were made.
            /// </summary>
            public void Perform(object invoker)
            {
                for (int i = 0; i < operations.Length; i++)
                    operations[i].Perform(invoker);
            }

            /// <summary>
            /// Rolls the operations back, the last one first.
            /// </summary>
            public void Rollback(object invoker)
            {
                for (int i = operations.Length - 1; i >= 0; i--)
                    operations[i].Rollback(invoker);
            }
        }

        /// <summary>
        /// The token of <see cref="GetPositionSnapshot"/>.
        /// </summary>
        private sealed class PositionSnapshot
        {
            public readonly DefaultUndoRedoStorage Storage;
            public readonly bool ModificationTracking;
            public readonly int Generation;
            public readonly Step Step;
            public readonly int Revision;

            public PositionSnapshot(DefaultUndoRedoStorage storage, bool modificationTracking, int generation, Step step, int revision)
            {
                Storage = storage;
                ModificationTracking = modificationTracking;
                Generation = generation;
                Step = step;
                Revision = revision;
            }
        }

        /// <summary>
        /// An open transaction. Its operations go to the parent transaction on Commit (or become a
        /// step of the storage when it has no parent); Rollback reverses them and drops them.
        /// </summary>
        private sealed class Transaction : IUndoRedoStorageTransaction
        {
            private readonly DefaultUndoRedoStorage storage;
            private readonly Transaction parent;
            private readonly List<IUndoRedoStorageOperation> operations = new List<IUndoRedoStorageOperation>();

            /// <summary>
            /// The merger of the last operation in <see cref="operations"/>, or null.
            /// </summary>
            private IUndoRedoStorageOperationMerger merger;
            private Transaction nested;
            private bool ended;

            public Transaction(DefaultUndoRedoStorage storage, Transaction parent)
            {
                this.storage = storage;
                this.parent = parent;
            }

            public IUndoRedoStorage Storage
            {
                get { return storage; }
            }

            public IUndoRedoStorageTransaction ParentTransaction
            {
                get { return parent; }
            }

            /// <summary>
            /// True while a transaction nested in this one is open.
            /// </summary>
            public bool InTransaction
            {
                get
                {
                    using (storage.syncLock.AcquireReader())
                    {
                        return nested != null;
                    }
                }
            }

            public Transaction Innermost
            {
                get { return nested != null ? nested.Innermost : this; }
            }

            /// <summary>
            /// Adds an operation whose change was made; the merger of the previous operation may
            /// absorb it.
            /// </summary>
            public void Add(IUndoRedoStorageOperation operation)
            {
                if (operation == null)
                    throw new ArgumentNullException("operation");
                using (storage.syncLock.AcquireWriter())
                {
                    CheckOpen();
                    Append(new List<IUndoRedoStorageOperation>(new IUndoRedoStorageOperation[] { operation }), null, true);
                }
            }

            public IUndoRedoStorageTransaction BeginTransaction()
            {
                using (storage.syncLock.AcquireWriter())
                {
                    CheckOpen();
                    nested = new Transaction(storage, this);
                    return nested;
                }
            }

            /// <summary>
            /// Hands the operations to the parent transaction, or to the storage as one step. The
            /// changes were made already, so nothing is performed and the invoker is not needed.
            /// </summary>
            public void Commit(object invoker)
            {
                using (storage.syncLock.AcquireWriter())
                {
                    CheckOpen();
                    ended = true;
                    if (parent != null)
                    {
                        parent.nested = null;
                        parent.Append(operations, merger, false);
                    }
                    else
                    {
                        storage.CommitOutermost(operations, merger);
                    }
                }
            }

            /// <summary>
            /// Reverses the operations added so far, the last one first, and drops them.
            /// </summary>
            public void Rollback(object invoker)
            {
                using (storage.syncLock.AcquireWriter())
                {
                    CheckOpen();
                    ended = true;
                    if (merger != null)
                    {
                        merger.Flush();
                        merger = null;
                    }
                    for (int i = operations.Count - 1; i >= 0; i--)
                        operations[i].Rollback(invoker);
                    operations.Clear();
                    if (parent != null)
                        parent.nested = null;
                    else
                        storage.EndOutermost();
                }
            }

            /// <summary>
            /// Appends a run of operations: a single operation that the merger of the last
            /// operation accepts is absorbed, else that merger is flushed and the run is appended
            /// with <paramref name="runMerger"/> (or, when <paramref name="createMerger"/>, the
            /// merger of the run's last operation) as the new one.
            /// </summary>
            private void Append(List<IUndoRedoStorageOperation> run, IUndoRedoStorageOperationMerger runMerger, bool createMerger)
            {
                if (run.Count == 0)
                    return;
                if (run.Count == 1 && merger != null && merger.Merge(run[0]))
                    return;
                if (merger != null)
                    merger.Flush();
                operations.AddRange(run);
                merger = createMerger ? run[run.Count - 1].CreateMerger() : runMerger;
            }

            private void CheckOpen()
            {
                if (ended)
                    throw new InvalidOperationException("The transaction has ended.");
                if (nested != null)
                    throw new InvalidOperationException("A nested transaction is still open.");
            }
        }
    }
}
