namespace MELMEREN.Parser
{
	/// <summary>
	/// The values are fixed codes, so reordering the members would change their meaning.
	/// </summary>
	public enum SymbolType
	{
		NonTerminal	= 0x00,
		Terminal	= 0x01,
		Whitespace	= 0x02,
		End			= 0x03,
		CommentStart= 0x04,
		CommentEnd	= 0x05,
		CommentLine	= 0x06,
		Error		= 0x07
	}
}
