/*
 * Flags where Whenever (3) is WhenUndo|WhenRedo and PushAway (48) is PushAwayLeft|PushAwayRight.
 */
using System;

namespace MELMEREN.Windows.Forms
{
	[Flags]
	public enum StructureUndoRedoOverlapCheckOptions
	{
		WhenUndo = 1,
		WhenRedo = 2,
		Whenever = 3,
		PushAwayLeft  = 16,
		PushAwayRight = 32,
		PushAway      = 48
	}
}
