namespace MELMEREN.TextDocument {
	using System;

	/// <summary>
	/// Combinable flags. None (0) requests no special handling.
	/// </summary>
	[Flags]
	public enum WordBoundaryOptions
	{
		None = 0x00,
		
		ExcludeRelCoords = 0x01,
		
		LineFall = 0x02,
		
		IgnoreWhitespaceBefore = 0x04,
		
		IgnoreWhitespaceAfter = 0x08
	}
}
