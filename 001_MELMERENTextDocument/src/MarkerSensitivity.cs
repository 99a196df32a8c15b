/*
 * Bit flags for a marker's start and end; Both combines them as 3.
 */
namespace MELMEREN.TextDocument {
	using System;

	[Flags]
	public enum MarkerSensitivity
	{
		None = 0x00,
		
		Start = 0x01,
		
		End = 0x02,
		
		Both = Start | End
	}
}
