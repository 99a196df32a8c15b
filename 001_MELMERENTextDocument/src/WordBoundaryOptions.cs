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
		
		IgnoreWhitespaceAfter = 0x08,
		
		/// <summary>
		/// Searching right from a position, the whole word at or after the position is taken in.
		/// </summary>
		IncludeAll = ExcludeRelCoords | IgnoreWhitespaceBefore,
		
		/// <summary>
		/// Searching left from the end of a word, the boundary at the position itself is skipped, so
		/// the start of the word is returned.
		/// </summary>
		IncludeStart = ExcludeRelCoords,

		// Names other versions of the code use: the position itself counts and whitespace ends
		// the word (no flag), or the whole word at or after the position is taken in.
		RelativeToTextCoords = None,
		StopAtWhitespace = None,
		IncludeIdentifiers = IncludeAll
	}
}
