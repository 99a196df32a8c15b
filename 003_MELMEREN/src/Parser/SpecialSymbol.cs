namespace MELMEREN.Parser 
{
	/// <summary>
	/// Represents an enumeration of special token values.
	/// </summary>
	public enum SpecialSymbol
	{
		/// <summary>
		/// Represents the unique end-of-file token marker.
		/// </summary>
		EOF = 0,

		/// <summary>
		/// Represents a parse error.
		/// </summary>
		Error = 1,

		/// <summary>
		/// The end-of-file marker under the name the icon code tokenizer uses.
		/// </summary>
		EndOfText = EOF
	}
}
