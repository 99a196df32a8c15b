/*
 * Two exclusive, non-flag choices: WhenUndo is 0 and WhenRedo is 1.
 */
namespace MELMEREN.Windows.Forms
{
	public enum StructureUndoRedoControlStateOptions
	{
		WhenUndo,
		WhenRedo
	}
}
