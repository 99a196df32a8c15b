namespace MELMEREN.TextDocument {
	using System;

	/// <summary>
	/// Combinable flags. Default is 0x07 and leaves out NoSelectionChanges and Select.
	/// </summary>
	[Flags]
	public enum ProcessTextOptions
	{
		None = 0x00,
		
		MoveCursor = 0x01,
		
		Deselect = 0x02,
		
		RecordControllerState = 0x04,
		
		NoSelectionChanges = 0x08,
		
		Select = 0x10,
		
		Default = MoveCursor | Deselect | RecordControllerState,
		
		/// <summary>
		/// Older name of <see cref="MoveCursor"/>.
		/// </summary>
		Cursor = MoveCursor,
		
		/// <summary>
		/// Older name of <see cref="MoveCursor"/>.
		/// </summary>
		MoveTextCursor = MoveCursor,
		
		/// <summary>
		/// Older name of <see cref="MoveCursor"/>: the caret follows the text as it is processed.
		/// </summary>
		Incremental = MoveCursor,
		
		/// <summary>
		/// Older name of <see cref="RecordControllerState"/>.
		/// </summary>
		Undoable = RecordControllerState,
		
		/// <summary>
		/// Older name of <see cref="Select"/>.
		/// </summary>
		Selection = Select
	}
}
