using System;

namespace MELMEREN.Parser
{
	/// <summary>
	///  Base class for a parser run that automatically stops at a particular
	///  stop point.
	/// </summary>
	public abstract class StopPointFinder
	{
		private readonly StopPoint stopPoint;

		/// <summary>
		///  Initializes a new instance of StopPointFinder with the specified
		///  stop point (which ultimately determines the stop condition).
		///  The parser instance required for parsing will be allocated with
		///  a call to the overrideable <code>CreateParserInstance</code> method.
		/// </summary>
		/// <param name="stopPoint">
		///  The stop point, ultimately determining the stop condition.
		/// </param>
		public StopPointFinder(StopPoint stopPoint)
		{
			if (stopPoint == null)
				throw new ArgumentNullException("stopPoint");
			this.stopPoint = stopPoint;
		}

		public StopPoint StopPoint
		{
			get
			{
				return stopPoint;
			}
		}

		protected virtual Parser PrepareParser()
		{
			Parser result = CreateParserInstance();
			// The handler runs for each raw input symbol before the parser processes it, so the
			// stop check sees every symbol.
			result.PreprocessRawInputSymbol += new PreprocessInputSymbolDelegate(parser_PreprocessRawInputSymbol);
			return result;
		}

		protected virtual void OnStopPointReached(Parser.ParseRun run, ref ParseSymbol symbol)
		{
		}

		private void parser_PreprocessRawInputSymbol(Parser.ParseRun run, ref ParseSymbol symbol)
		{
			// No stop check is made while the parser is recovering from an error.
			if (run.ErrorRecovering)
				return;

			// Symbols whose end lies before the stop point are skipped. End is the exception and
			// always reaches the stop point, so a run cannot finish without it.
			if (stopPoint.CompareTo(symbol.Region.End, symbol.RegionEnd) > 0 && symbol.Symbol.Type != SymbolType.End)
				return;
			switch (symbol.Symbol.Type)
			{
				case SymbolType.Terminal:
				case SymbolType.Whitespace:
				case SymbolType.End:
					break;
				case SymbolType.CommentStart:
				case SymbolType.CommentEnd:
				case SymbolType.CommentLine:
					// Comment symbols trigger only if they also start at or past the stop point;
					// reaching it with their end is not enough.
					if (stopPoint.CompareTo(symbol.Region.Start, symbol.RegionStart) > 0)
						return;
					break;
				case SymbolType.Error:
					// Error symbols never trigger the stop point.
					return;
				default:
					break;
			}
			OnStopPointReached(run, ref symbol);
		}

		protected abstract Parser CreateParserInstance();
	}
}
