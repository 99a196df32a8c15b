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
		
		Default = MoveCursor | Deselect | RecordControllerState
	}
}
