using MELMEREN.IDE;

namespace MELMEREN.Baltie4.Editor
{
	/// <summary>
	/// Undo support of a <see cref="BaltieEditorControl"/>: commands recorded between Begin and End
	/// make one undo step; calls nest.
	/// </summary>
	public interface IUndoRedoEngine
	{
		/// <summary>
		/// Gets or sets the IDE's undo manager the steps go to.
		/// </summary>
		CommandManager CommandManager { get; set; }

		void BeginUndoRedoOperation();

		/// <summary>
		/// Starts a step with the name shown in the undo list.
		/// </summary>
		void BeginUndoRedoOperation(string name);

		void EndUndoRedoOperation();

		/// <summary>
		/// Records a command (already performed) into the current step.
		/// </summary>
		void AddCommand(CommandManager.Command command);
	}
}
