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
		Error		= 0x07,

		// The names the language tokenizers and parsers of 016 and 019 use for the same codes.
		// Keywords and identifiers are terminals; callers that need an identifier compare the
		// symbol itself as well.
		Nonterminal	= NonTerminal,
		Term		= Terminal,
		Identifier	= Terminal,
		WhiteSpace	= Whitespace,
		EOF			= End,
		LineComment	= CommentLine,

		/// <summary>
		/// A code no grammar table of this version gives a symbol; the icon code parser still
		/// has a case for it when it gathers the data of discarded symbols.
		/// </summary>
		Nonterminal2 = 0x08
	}
}
