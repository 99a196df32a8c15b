/*
 * Declares an undo/redo history that exposes a reader-writer lock, undo and redo with availability
 * flags and change events, position snapshots, and transactions.
 */
using MELMEREN.Threading;
using System;

namespace MELMEREN.UndoManagement
{
    public interface IUndoRedoStorage
    {
        IReaderWriterLock SyncLock { get; }
        void Undo(object invoker);
        void Redo(object invoker);
        bool CanUndo { get; }
        bool CanRedo { get; }
        object GetPositionSnapshot(bool modificationTracking);
        bool IsPositioned(object snapshotObject);
        event EventHandler CanUndoChanged;
        event EventHandler CanRedoChanged;
        event EventHandler PositionChanged;
        void Clear();
        void FlushOperationMerger();
        /// <summary>
        /// The returned transaction can itself begin further transactions, each exposing a
        /// ParentTransaction.
        /// </summary>
        IUndoRedoStorageTransaction BeginTransaction();
        bool InTransaction { get; }
    }
}
