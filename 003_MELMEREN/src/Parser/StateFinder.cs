using System;

namespace MELMEREN.Parser
{
    /// <summary>
    ///  Base class for a parse run that tries to find a particular state in the parse stack.
    /// </summary>
    public abstract class StateFinder : StopPointFinder
    {
        /// <summary>
        ///  Represents the action to take after handling a one symbol, returned
        ///  by <code>HandleState</code>.
        /// </summary>
        public enum HandleStateAction
        {
            /// <summary>
            ///  Continue parsing.
            /// </summary>
            Continue,
            /// <summary>
            ///  Stop parsing.
            /// </summary>
            Terminate,
            /// <summary>
            ///  Stop parsing at the symbol on top (the name the call finder uses).
            /// </summary>
            EndOnTop = Terminate,
            /// <summary>
            ///  Stop parsing (the name the finders of the language parsers use).
            /// </summary>
            Stop = Terminate,
            /// <summary>
            ///  Skip the symbol and go on parsing (the name the finders of the language parsers use).
            /// </summary>
            Backtract = Continue,
        }

        /// <summary>
        ///  Specifies which members of the implicit result were assigned.
        /// </summary>
        [Flags]
        private enum ResultValueAssigned
        {
            /// <summary>
            ///	 None.
            /// </summary>
            None = 0,
            /// <summary>
            ///  Location member.
            /// </summary>
            Location = 0x01,
            /// <summary>
            ///  Position member.
            /// </summary>
            Position = 0x02,
        }

        /// <summary>
        ///  Describes which values are assigned to the implicit result,
        ///  thus valid.
        /// </summary>
        private ResultValueAssigned resultValueAssigned;
        /// <summary>
        ///  Initialized to the stop point's <code>Location</code> member.
        /// </summary>
        /// <seealso cref="StopPoint.Location"/>
        private ParseLocation resultLocation;
        /// <summary>
        ///  Initialized to the stop point's <code>Position</code> member.
        /// </summary>
        /// <seealso cref="StopPoint.Position"/>
        private int resultPosition;
        /// <summary>
        ///  The region of the preceding text.
        /// </summary>
        private ParseRegion precedingTextRegion;
        private int precedingTextStart;
        private int precedingTextEnd;
        /// <summary>
        /// This stays true until a preceding text is set.
        /// </summary>
        private bool isPrecedingTextFirstNonwhite = true;



        /// <summary>
        ///  Initializes a new instance of StateFinder with the specified
        ///  stop point (which ultimately determines the stop condition), and with
        ///  the parser instance required for parser will be allocated with
        ///  a call to the overrideable <code>CreateParserInstance</code> method.
        /// </summary>
        /// <param name="stopPoint">
        ///  The stop point, ultimately determining the stop condition.
        /// </param>
        public StateFinder(StopPoint stopPoint) : base(stopPoint)
        {
            // The result is preset from the stop point, so the matching result property is
            // readable even if a subclass never calls SetResult. Only the member of the stop
            // point's type is assigned.
            switch (stopPoint.Type)
            {
                case StopPointType.Location:
                    SetResult(stopPoint.Location);
                    break;
                case StopPointType.Position:
                    SetResult(stopPoint.Position);
                    break;
                default:
                    throw new InvalidOperationException();
            }
        }

        public ParseLocation ResultLocation
        {
            get
            {
                // A result member that was never assigned throws instead of returning a default
                // value.
                if ((resultValueAssigned & ResultValueAssigned.Location) == 0)
                    throw new InvalidOperationException();
                return resultLocation;
            }
        }

        public int ResultPosition
        {
            get
            {
                if ((resultValueAssigned & ResultValueAssigned.Position) == 0)
                    throw new InvalidOperationException();
                return resultPosition;
            }
        }

        public ParseRegion PrecedingTextRegion
        {
            get
            {
                return precedingTextRegion;
            }
        }

        public int PrecedingTextStart
        {
            get
            {
                return precedingTextStart;
            }
        }

        public int PrecedingTextEnd
        {
            get
            {
                return precedingTextEnd;
            }
        }

        public bool IsPrecedingTextFirstNonwhite
        {
            get
            {
                return isPrecedingTextFirstNonwhite;
            }
        }

        protected void SetPrecedingTextFromTop(Parser.ParseRun run, int stackFromTopIndex)
        {
            if (run == null)
                throw new ArgumentNullException("run");
            // Index 1 from the top is the top entry: with 5 stack entries it maps to bottom index
            // 4.
            SetPrecedingTextFromBottom(run, run.Stack.Count - stackFromTopIndex);
        }

        protected void SetPrecedingTextFromBottom(Parser.ParseRun run, int stackFromBottomIndex)
        {
            if (run == null)
                throw new ArgumentNullException("run");
            // Out-of-range indices are ignored and leave the previous preceding text in place. The
            // flag is set only for the bottom stack entry.
            if (0 <= stackFromBottomIndex && stackFromBottomIndex < run.Stack.Count)
                SetPrecedingText(run.Stack[stackFromBottomIndex], stackFromBottomIndex == 0);
        }

        protected void SetPrecedingText(ParseSymbol symbol, bool isPrecedingTextFirstNonwhite)
        {
            if (symbol == null)
                throw new ArgumentNullException("symbol");
            SetPrecedingText(symbol.Region, symbol.RegionStart, symbol.RegionEnd, isPrecedingTextFirstNonwhite);
        }

        protected void SetPrecedingText(ParseRegion region, int regionStart, int regionEnd, bool isPrecedingTextFirstNonwhite)
        {
            precedingTextRegion = region;
            precedingTextStart = regionStart;
            precedingTextEnd = regionEnd;
            this.isPrecedingTextFirstNonwhite = isPrecedingTextFirstNonwhite;
        }

        protected void SetResult(ParseLocation loc)
        {
            resultLocation = loc;
            resultValueAssigned |= ResultValueAssigned.Location;
        }

        protected void SetResult(int pos)
        {
            resultPosition = pos;
            resultValueAssigned |= ResultValueAssigned.Position;
        }

        protected override void OnStopPointReached(Parser.ParseRun run, ref ParseSymbol symbol)
        {
            int stateMark;
            // stateMark is meaningful only when the grammar reports a mark for the current LR
            // state.
            bool stateMarkAssigned = run.Parser.Grammar.GetLRStateMark(run.CurrentState, out stateMark);

            HandleStateAction action = this.HandleState(run, symbol, stateMarkAssigned, stateMark);
            switch (action)
            {
                case HandleStateAction.Terminate:
                    // To stop, the current symbol is made to look like End so the parser finishes
                    // on it, and the parser's Terminate flag is set. A symbol that is already End
                    // is left as it is.
                    if (symbol.Symbol.Type != SymbolType.End)
                        symbol.Symbol = new TypeOverridingSymbol(symbol.Symbol, SymbolType.End);
                    run.Parser.Terminate = true;
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        ///  Tests if the specified symbol is a stop symbol, that is, if it has reached
        ///  or passed the stop symbol.
        /// </summary>
        /// <param name="symbol">
        ///  The stop symbol.
        /// </param>
        /// <returns>
        ///  <code>true</code>, if <code>symbol</code> is a stop symbol, otherwise
        ///  <code>false</code> is returned.
        /// </returns>
        protected virtual bool IsStopSymbol(ParseSymbol symbol)
        {
            // The comparison here is strict: a symbol ending exactly at the stop point is not a
            // stop symbol. The finder's own check triggers at that point.
            return (this.StopPoint.CompareTo(symbol.Region.End, symbol.RegionEnd) < 0
                   || symbol.Symbol.Type == SymbolType.End);
        }

        /// <summary>
        ///  Handles the state.
        /// </summary>
        /// <param name="run">
        ///  The parse run coroutine.
        /// </param>
        /// <param name="symbol">
        ///  The uncommitted input symbol.
        /// </param>
        /// <param name="stateMarkAssigned">
        ///  Indicates if a state mark is assigned for the current state by
        ///  the parser's grammar.
        /// </param>
        /// <param name="stateMark">
        ///  The value of the assigned state mark (only valid if <code>stateMarkAssigned</code> is
        ///  <code>true</code>).
        /// </param>
        /// <returns>
        ///  Returns HandleStateAction.Continue to go on parsing, otherwise HandleStateAction.Terminate.
        /// </returns>
        /// <remarks>
        ///  This method is invoked the moment the parser encounters a stop point.
        /// </remarks>
        protected virtual HandleStateAction HandleState(Parser.ParseRun run, ParseSymbol symbol, bool stateMarkAssigned, int stateMark)
        {
            // By default the run stops at the first stop point reached. Overrides return Continue
            // to keep parsing.
            return HandleStateAction.Terminate;
        }
    }
}
