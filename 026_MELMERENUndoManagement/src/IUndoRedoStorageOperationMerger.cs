/*
 * Obtained from IUndoRedoStorageOperation.CreateMerger, it is offered subsequent operations
 * through Merge, which answers with a bool.
 */
namespace MELMEREN.UndoManagement
{
    public interface IUndoRedoStorageOperationMerger
    {
        bool Merge(IUndoRedoStorageOperation subsequentOperation);
        void Flush();
    }
}
