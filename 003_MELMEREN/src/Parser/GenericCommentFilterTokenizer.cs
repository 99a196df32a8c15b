/*
 * Removes comment tokens from a wrapped token stream and, when catchComments is set, turns them
 * into ParseComment objects attached to the next significant token. Get pulls tokens until one is
 * outside any comment. Block comments run from CommentStart to CommentEnd, and line comments run
 * to the first whitespace token in which the newline finder reports a newline. Captured comments
 * are chained through recentComment, each new one taking the previous as its parent, so several
 * comments before one token form a list with the newest first.
 */
using System;
using System.Text;

namespace MELMEREN.Parser
{
    public class GenericCommentFilterTokenizer : Tokenizer
    {
        private readonly Tokenizer sourceTokenizer;
        private readonly INewLineCharacterFinder newLineCharacterFinder;
        private readonly bool catchComments;
        /// <summary>
        /// Pending comment chain, kept across Get calls; it stays null when catchComments is false.
        /// </summary>
        private ParseComment recentComment;

        public GenericCommentFilterTokenizer(Tokenizer sourceTokenizer) :
            this(sourceTokenizer, DefaultNewLineCharacterFinder.Instance, false) {}
        public GenericCommentFilterTokenizer(Tokenizer sourceTokenizer, bool catchComments) :
            this(sourceTokenizer, DefaultNewLineCharacterFinder.Instance, catchComments) {}
        public GenericCommentFilterTokenizer(
            Tokenizer sourceTokenizer,
            INewLineCharacterFinder newLineCharacterFinder) :
            this(sourceTokenizer, newLineCharacterFinder, false) {}
        public GenericCommentFilterTokenizer(
            Tokenizer sourceTokenizer,
            INewLineCharacterFinder newLineCharacterFinder,
            bool catchComments)
        {
            if (sourceTokenizer == null) throw new ArgumentNullException("sourceTokenizer");
            if (newLineCharacterFinder == null) throw new ArgumentNullException("newLineCharacterFinder");

            this.sourceTokenizer = sourceTokenizer;
            this.newLineCharacterFinder = newLineCharacterFinder;
            this.catchComments = catchComments;
        }

        public override ParseLocation CurrentLocation
        {
            get { return sourceTokenizer.CurrentLocation; }
        }

        public override int CurrentPosition
        {
            get { return sourceTokenizer.CurrentPosition; }
        }
        
        public override ParseSymbol Get()
        {
            StringBuilder catchSb = null;

            ParseSymbol symbol;
            do
            {
                symbol = sourceTokenizer.Get();
                if (symbol == null) return null;

                switch (symbol.Symbol.Type)
                {
                    case SymbolType.CommentStart:
                    {
                        ParseRegion region = symbol.Region;
                        int regionStart = symbol.RegionStart;
                        int regionEnd = symbol.RegionEnd;

                        // The text region starts empty at the end of the start marker and is
                        // stretched to the start of each following token, so in the end it
                        // excludes the closing marker.
                        ParseRegion textRegion = new ParseRegion(region.End);
                        int textRegionStart = regionEnd;
                        int textRegionEnd = regionEnd;

                        if (catchComments && catchSb == null) catchSb = new StringBuilder();

                        // Three exits: CommentEnd sets symbol to null so the outer loop fetches
                        // another token; End leaves symbol set so it is returned; a null from the
                        // source leaves symbol null, and the next outer pass returns null.
                        while ((symbol = sourceTokenizer.Get()) != null)
                        {
                            region.End = symbol.Region.End;
                            regionEnd = symbol.RegionEnd;
                            textRegion.End = symbol.Region.Start;
                            textRegionEnd = symbol.RegionStart;

                            if (symbol.Symbol.Type == SymbolType.CommentEnd)
                            {
                                symbol = null;
                                break;
                            }

                            if (symbol.Symbol.Type == SymbolType.End) break;

                            // Token data is cast to string, so tokens inside a captured comment
                            // need string data.
                            if (catchSb != null) catchSb.Append((string)symbol.Data);
                        }

                        if (catchSb != null)
                        {
                            recentComment = new ParseComment(
                                catchSb.ToString(),
                                textRegion, textRegionStart, textRegionEnd,
                                ParseCommentType.Block,
                                region, regionStart, regionEnd,
                                recentComment);
                            // The builder is reused for later comments in the same call, so it is
                            // emptied once its text is taken.
                            catchSb.Length = 0;
                        }
                        break;
                    }
                    case SymbolType.CommentLine:
                    {
                        ParseRegion region = symbol.Region;
                        int regionStart = symbol.RegionStart;
                        int regionEnd = symbol.RegionEnd;
                        
                        ParseLocation textRegionStart = region.End;
                        int textRegionEnd = regionEnd;
                        int newLineCharacterCount;

                        if (catchComments && catchSb == null) catchSb = new StringBuilder();

                        while ((symbol = sourceTokenizer.Get()) != null)
                        {
                            if (symbol.Symbol.Type == SymbolType.End) break;

                            // The finder's result is used as the count of characters before the
                            // newline: with data "  \n" and a result of 2, the region end advances
                            // 2 characters and "  " is appended. The whitespace token itself is
                            // then dropped, not returned.
                            if (symbol.Symbol.Type == SymbolType.Whitespace &&
                                (newLineCharacterCount = newLineCharacterFinder.FindNewLineCharacter((string)symbol.Data)) >= 0)
                            {
                                region.End.Character += newLineCharacterCount;
                                regionEnd += newLineCharacterCount;
                                if (catchSb != null) catchSb.Append((string)symbol.Data, 0, newLineCharacterCount);
                                symbol = null;
                                break;
                            }

                            region.End = symbol.Region.End;
                            regionEnd = symbol.RegionEnd;

                            if (catchSb != null) catchSb.Append((string)symbol.Data);
                        }

                        if (catchSb != null)
                        {
                            // Text offsets run from the end of the line marker to the end of the
                            // comment, matching the text region built from the marker end to the
                            // adjusted region end.
                            recentComment = new ParseComment(
                                catchSb.ToString(),
                                new ParseRegion(textRegionStart, region.End), textRegionEnd, regionEnd,
                                ParseCommentType.Line,
                                region, regionStart, regionEnd,
                                recentComment);
                            catchSb.Length = 0;
                        }
                        break;
                    }
                }
            } while (symbol == null);

            // Whitespace neither takes nor clears the pending chain, so comments carry over blank
            // space to the next real token.
            switch (symbol.Symbol.Type)
            {
                case SymbolType.Whitespace:
                    // keep whitespace comment assignment
                    break;
                case SymbolType.End:
                    // recent comment assigned but not cleared
                    symbol.comment = recentComment;
                    break;
                default:
                    // Any other token takes the whole chain and clears it, so the next token
                    // starts with no comments.
                    symbol.comment = recentComment;
                    recentComment = null;
                    break;
            }
            return symbol;
        }
    }
}
