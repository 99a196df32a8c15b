/*
 * Operations are added one by one, then committed or rolled back with an invoker, as in the
 * storage's Undo and Redo.
 */
namespace MELMEREN.UndoManagement
{
    public interface IUndoRedoStorageTransaction
    {
        IUndoRedoStorage Storage { get; }
        IUndoRedoStorageTransaction ParentTransaction { get; }
        void Add(IUndoRedoStorageOperation operation);
        void Commit(object invoker);
        void Rollback(object invoker);
        /// <summary>
        /// Nests a transaction whose ParentTransaction refers back to this one.
        /// </summary>
        IUndoRedoStorageTransaction BeginTransaction();
        bool InTransaction { get; }
    }
}
