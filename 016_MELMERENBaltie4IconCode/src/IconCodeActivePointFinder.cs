/*
 * Locates the grammar symbol that covers a stop position in icon statements, and records where it
 * starts and what kind of active point it marks. The constructor fixes the stop point, either as
 * an offset or as a line and character. FindInStatements then parses the tokenizer's output with
 * whitespace and comments filtered out, starting from the grammar's initial LR state. HandleState,
 * overriding the base finder, decides for each symbol whether the parse goes on or stops.
 * ActivePoint is meant to be read after FindInStatements returns.
 */
using MELMEREN.CSharpParser;
using MELMEREN.Parser;
using MELMEREN.SourceCode;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Finds the active point at a given stop position in IconCode statements.
	/// </summary>
	public class IconCodeActivePointFinder : StateFinder
	{
		readonly private BaltieTokenizer tokenizer;
		/// <summary>
		/// Stays at its default unless HandleState stops with a state mark of 0, 1 or 2.
		/// </summary>
		private ActivePoint activePoint;

		public IconCodeActivePointFinder(int stopPosition, BaltieTokenizer tokenizer)
			: base(new StopPoint(stopPosition))
		{
			if (tokenizer == null)
			{
				throw new System.ArgumentNullException("tokenizer");
			}

			this.tokenizer = tokenizer;
		}


		public IconCodeActivePointFinder(TextCoordinates stopCoords, BaltieTokenizer tokenizer)
			: base(new StopPoint(new ParseLocation(stopCoords.Line, stopCoords.Character)))
		{
			if (tokenizer == null)
			{
				throw new System.ArgumentNullException("tokenizer");
			}

			this.tokenizer = tokenizer;
		}


		#region Public properties

		public ActivePoint ActivePoint
		{
			get { return activePoint; }
		}

		#endregion


		public void FindInStatements()
		{
			IconCodeParserBase activePointParser =
				(IconCodeParserBase)base.PrepareParser();

			Parser.Parser.ParseRun run =
				new Parser.Parser.ParseRun(
					activePointParser,
					new GenericWhitespaceFilterTokenizer(
						new GenericCommentFilterTokenizer(
							this.tokenizer)),
					false,
					activePointParser.Grammar.InitLRState,
					null);

			run.Start();
		}


		protected override Parser.Parser CreateParserInstance()
		{
			return new IconCodeParserBase();
		}


		protected override HandleStateAction HandleState(Parser.Parser.ParseRun run, ParseSymbol symbol, 
			bool stateMarkAssigned, int stateMark)
		{

			bool enableOneAndTwo = symbol.Symbol.Equals(
				IconCodeParserBase.GetSymbol(SymbolConstants.INLINESTATEMENTS));
			
			bool enableThree = symbol.Symbol.Equals(
				IconCodeParserBase.GetSymbol(SymbolConstants.INLINESINGLESTATEMENT));

			bool enableFour = symbol.Symbol.Equals(
				IconCodeParserBase.GetSymbol(SymbolConstants.INLINEEXPRESSION));

			// Only stop symbols and the inline statements, single statement and expression symbols
			// end the run; every other symbol lets parsing continue.
			if (!(IsStopSymbol(symbol) || enableOneAndTwo || enableThree || enableFour))
			{
				return HandleStateAction.Continue;
			}


			SetResult(symbol.Region.Start);

			SetResult(symbol.RegionStart);

			if (stateMarkAssigned)
			{
				// The mark picks how many top entries of the run give the preceding text: 3 for
				// mark 1, 2 for marks 0 and 2. All three set a Member point, and any other mark
				// leaves activePoint as it was.
				switch (stateMark)
				{
					case 0:
						SetPrecedingTextFromTop(run, 2);
						activePoint = ActivePoint.Member;
						break;

					case 1:
						SetPrecedingTextFromTop(run, 3);
						activePoint = ActivePoint.Member;
						break;

					case 2:
						SetPrecedingTextFromTop(run, 2);
						activePoint = ActivePoint.Member;
						break;
				}
			}

			return HandleStateAction.Stop;
		}
	}
}
