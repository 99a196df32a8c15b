/*
 * Bit flags; Default equals SkipBlankLines alone and leaves PreferFirstColumn off.
 */
namespace MELMEREN.TextDocument {
	using System;

	[Flags]
	public enum ProcessTextPrefixOptions
	{
		None = 0x00,
		
		PreferFirstColumn = 0x01,
		
		SkipBlankLines = 0x02,
		
		Default = SkipBlankLines
	}
}
