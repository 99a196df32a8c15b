namespace MELMEREN.Parser
{
    /// <summary>
    /// Represents a parse comment.
    /// </summary>
    public class ParseComment
    {
        /// <summary>
        /// Gets the character data of this comment, without comment start or end markers.
        /// </summary>
        /// <value>The text of this comment.</value>
        public readonly string Text;
        /// <summary>
        /// Gets the area of this comment without comment start or end markers.
        /// </summary>
        /// <value>The area of the comment text.</value>
        public readonly ParseRegion TextRegion;
        /// <summary>
        /// Gets the position in the source file of the beginning of the comment text.
        /// </summary>
        /// <value>The start position.</value>
        public readonly int TextRegionStart;
        /// <summary>
        /// Gets the position in the source file of the end of the comment text.
        /// </summary>
        /// <value>The end position.</value>
        public readonly int TextRegionEnd;
        /// <summary>
        /// Gets the type of the comment.
        /// </summary>
        /// <value>The type of this comment.</value>
        public readonly ParseCommentType Type;

        /// <summary>
        /// Gets the area of this comment with comment start or end markers.
        /// </summary>
        /// <value>The area of the comment.</value>
        public readonly ParseRegion Region;
        /// <summary>
        /// Gets the position in the source file of the beginning of the comment including comment start.
        /// </summary>
        /// <value>The start position.</value>
        public readonly int RegionStart;
        /// <summary>
        /// Gets the position in the source file of the end of the comment including comment end.
        /// </summary>
        /// <value>The end position.</value>
        public readonly int RegionEnd;

        /// <summary>
        /// Gets the parent comment.
        /// </summary>
        /// <value>The parent comment.</value>
        /// <remarks><c>null</c> if this comment doesn't have a parent comment.</remarks>
        public readonly ParseComment ParentComment;

		/// <summary>
		/// Creates and initializes a new <see cref="ParseComment"/> instance.
		/// </summary>
		public ParseComment(
            string text,
            ParseRegion textRegion,
            int textRegionStart,
            int textRegionEnd,
            ParseCommentType type,
            ParseRegion region,
            int regionStart,
            int regionEnd,
            ParseComment parentComment)
        {
            // Text is the comment without markers; the region fields include them.
            Text = text;
            TextRegion = textRegion;
            TextRegionStart = textRegionStart;
            TextRegionEnd = textRegionEnd;
            Type = type;
            Region = region;
            RegionStart = regionStart;
            RegionEnd = regionEnd;

            // Links the previously collected comment, so one token can carry a chain of comments.
            ParentComment = parentComment;
        }

		/// <summary>
		/// Creates and initializes a new <see cref="ParseComment"/> instance.
		/// </summary>
		/// <remarks>
		/// This ctor assumes no parent comment, that is,
		/// <see cref="ParseComment.ParentComment">ParentComment</see> is assigned
		/// <c>null</c>.
		/// </remarks>
		public ParseComment(
            string text,
            ParseRegion textRegion,
            int textRegionStart,
            int textRegionEnd,
            ParseCommentType type,
            ParseRegion region,
            int regionStart,
            int regionEnd) :
            this(text, textRegion, textRegionStart, textRegionEnd, type, region, regionStart, regionEnd, null) {}
    }
}
