namespace MELMEREN.Parser
{
    /// <summary>
    /// Represents a rectangular region inside a text file.
    /// </summary>
    public struct ParseRegion
    {
        /// <summary>
        /// Represents the origin of the rectangular space of a text file.
        /// </summary>
        public static readonly ParseRegion Zero = new ParseRegion(ParseLocation.Zero);

        /// <summary>
        /// Creates an empty region at one point; Contains is false for every location because the
        /// end is exclusive.
        /// </summary>
        public ParseRegion(ParseLocation pos) : this(pos, pos)
        {}
        public ParseRegion(ParseLocation start, ParseLocation end)
        {
            Start = start;
            End = end;
        }

        public bool Contains(ParseLocation loc)
        {
            // Half-open: Start is inside, End is not.
            return loc >= Start && loc < End;
        }

        /// <summary>
        /// The location of the start of the region, inclusive.
        /// </summary>
        public ParseLocation Start;
        /// <summary>
        /// The location of the end of the region, exclusive.
        /// </summary>
        public ParseLocation End;
    }
}
