using System;

namespace MELMEREN.Parser
{
	/// <summary>
	///  Represents a tokenizer that replaces the grammar symbol of the first
	///  <c>End</c> symbol delivered by the source tokenizer with the presignaled symbol.
	/// </summary>
	public class EOFPresignalTokenizer : Tokenizer
	{
		/// <summary>
		///  The simulated proceeding tokenizer.
		/// </summary>
		private readonly Tokenizer sourceTokenizer;
		/// <summary>
		///  The symbol to be substituted for the first <code>End</code> symbol.
		/// </summary>
		private Symbol presignalSymbol;
		
		/// <summary>
		///  Initializes a new instance of EOFPresignalTokenizer, initializing it with the
		///  specified tokenizer and presignal symbol.
		/// </summary>
		/// <param name="sourceTokenizer">
		///  The base tokenizer.
		/// </param>
		/// <param name="presignalSymbol">
		///  The symbol that will be substituted for the first <c>End</c> symbol.
		/// </param>
		public EOFPresignalTokenizer(Tokenizer sourceTokenizer, Symbol presignalSymbol)
		{
			if (sourceTokenizer == null)
				throw new ArgumentNullException("sourceTokenizer");
			if (presignalSymbol == null)
				throw new ArgumentNullException("presignalSymbol");
			this.sourceTokenizer = sourceTokenizer;
			this.presignalSymbol = presignalSymbol;
		}

		public override ParseLocation CurrentLocation
		{
			get
			{
				// Location and position come straight from the source, so the substitution does
				// not shift them.
				return sourceTokenizer.CurrentLocation;
			}
		}

		public override int CurrentPosition
		{
			get
			{
				return sourceTokenizer.CurrentPosition;
			}
		}

		public override ParseSymbol Get()
		{
			ParseSymbol symbol = sourceTokenizer.Get();
			// Only the first End is replaced. Clearing presignalSymbol lets every later End pass
			// through unchanged. The replacement is assigned on the symbol object the source
			// returned.
			if (symbol.Symbol.Type == SymbolType.End && presignalSymbol != null)
			{
				symbol.Symbol = presignalSymbol;
				presignalSymbol = null;
			}
			return symbol;
		}
	}
}
