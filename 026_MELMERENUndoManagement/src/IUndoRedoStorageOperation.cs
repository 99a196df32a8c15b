/*
 * A recorded step that can be performed, rolled back and merged with later steps.
 */
namespace MELMEREN.UndoManagement
{
    public interface IUndoRedoStorageOperation
    {
        bool Modifying { get; }
        void Perform(object invoker);
        void Rollback(object invoker);
        IUndoRedoStorageOperationMerger CreateMerger();
    }
}
