namespace MELMEREN.UndoManagement
{
    /// <summary>
    /// Base of the operations kept in an <see cref="IUndoRedoStorage"/>. An operation is added after
    /// its change was made; the storage calls Rollback to undo it and Perform to redo it.
    /// </summary>
    public abstract class AbstractUndoRedoStorageOperation : IUndoRedoStorageOperation
    {
        /// <summary>
        /// True unless the operation leaves the edited data as it was (a selection change, for
        /// example); only modifying operations move a modification-tracking position snapshot.
        /// </summary>
        public virtual bool Modifying
        {
            get { return true; }
        }

        /// <summary>
        /// Makes the change again (redo).
        /// </summary>
        /// <param name="invoker">The object handed to Undo or Redo, or null.</param>
        public abstract void Perform(object invoker);

        /// <summary>
        /// Reverses the change (undo).
        /// </summary>
        /// <param name="invoker">The object handed to Undo or Redo, or null.</param>
        public abstract void Rollback(object invoker);

        /// <summary>
        /// Returns a merger that can absorb the operations following this one into it, or null when
        /// this operation always stays a step of its own.
        /// </summary>
        public virtual IUndoRedoStorageOperationMerger CreateMerger()
        {
            return null;
        }
    }
}
