using MELMEREN.XUtility;

namespace MELMEREN.IDE.Services
{
	#region IUndoRedoService interface:
	/// <summary>Implements the functionality to store the undo/redo commands.</summary>
	public interface IUndoRedoService : IXService
	{
		/// <summary>This function returns the command manager.</summary>
		CommandManager CommandManager { get; }
	}
	#endregion
}
