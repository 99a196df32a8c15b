/*
 * Holds a token or reduced nonterminal as the parser handles it: the grammar symbol, its source
 * region with start and end offsets, attached data, the comment chain set by the comment filter,
 * and the LR state recorded for it. ParseStack calls OnPushed and OnPopped as it pushes and pops,
 * so derived classes can react.
 */
using System;
using System.Diagnostics;

namespace MELMEREN.Parser
{
    /// <summary>
    /// Represents a symbol instance that was read from the input or produced by a reduction.
    /// </summary>
    [DebuggerStepThrough]
    public class ParseSymbol
    {
        /// <summary>
        /// An empty array of <see cref="ParseSymbol"/> instances.
        /// </summary>
        public static readonly ParseSymbol[] EmptyArray = new ParseSymbol[0];

        /// <summary>
        /// This bit set backs Keyword and Empty; Empty is fixed at construction, while Keyword can
        /// be switched later.
        /// </summary>
        [Flags]
        private enum InternalFlags
        {
            Keyword = 1,
            Empty = 2,
        }

        private Symbol symbol;
        private ParseRegion region;
        private int regionStart;
        private int regionEnd;
        private InternalFlags flags;
        private LRState state;
        private object data;
        /// <summary>
        /// Internal so the comment filter tokenizer can attach its pending comment chain after
        /// construction.
        /// </summary>
        internal ParseComment comment;

        public ParseSymbol(Symbol symbol, ParseRegion region, int regionStart, int regionEnd) :
            this(symbol, region, regionStart, regionEnd, null, false) {}
        public ParseSymbol(Symbol symbol, ParseRegion region, int regionStart, int regionEnd, ParseComment comment) :
            this(symbol, region, regionStart, regionEnd, comment, false) {}
        public ParseSymbol(Symbol symbol, ParseRegion region, int regionStart, int regionEnd, ParseComment comment, bool empty)
        {
            if (symbol == null) throw new ArgumentNullException("symbol");

            this.symbol = symbol;
            this.region = region;
            this.regionStart = regionStart;
            this.regionEnd = regionEnd;
            this.comment = comment;
            flags = empty ? InternalFlags.Empty : 0;
        }

        /// <summary>
        /// Gets or sets whether this symbol is a keyword.
        /// </summary>
        public bool Keyword
        {
            get { return (flags & InternalFlags.Keyword) != 0; }
            set { flags = value ? flags | InternalFlags.Keyword : flags & ~InternalFlags.Keyword; }
        }

        /// <summary>
        /// Gets whether this symbol is empty.
        /// </summary>
        public bool Empty
        {
            get { return (flags & InternalFlags.Empty) != 0; }
        }

        /// <summary>
        /// Settable so a wrapper such as EndOfInputTokenizer can swap in another symbol on an
        /// existing token.
        /// </summary>
        public Symbol Symbol
        {
            get { return symbol; }
            set { symbol = value; }
        }

        public object Data
        {
            get { return data; }
            set { data = value; }
        }

        public ParseRegion Region
        {
            // ParseRegion is a struct, so callers get a copy; changing it does not move this
            // symbol, which is what SetRegionEnd is for.
            get { return region; }
        }

        public int RegionStart
        {
            get { return regionStart; }
        }

        public int RegionEnd
        {
            get { return regionEnd; }
        }

        public ParseComment Comment
        {
            get { return comment; }
        }

        public LRState State
        {
            get { return state; }
        }

        protected internal virtual void OnPushed(Parser.ParseRun run)
        {}

        protected internal virtual void OnPopped(Parser.ParseRun run)
        {}

        internal void SetState(LRState state)
        {
            this.state = state;
        }

        /// <summary>
        /// Moves only the region end and its end offset; the start stays as constructed.
        /// </summary>
        internal void SetRegionEnd(ParseLocation end, int regionEnd)
        {
            region.End = end;
            this.regionEnd = regionEnd;
        }
    }
}
