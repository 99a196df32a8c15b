using System;

namespace MELMEREN.Parser
{
    /// <summary>
    /// Skips whitespace tokens from the source. Like the comment filter, a null from the source
    /// is passed on.
    /// </summary>
    public class GenericWhitespaceFilterTokenizer : Tokenizer
    {
        private readonly Tokenizer sourceTokenizer;

        public GenericWhitespaceFilterTokenizer(Tokenizer sourceTokenizer)
        {
            if (sourceTokenizer == null) throw new ArgumentNullException("sourceTokenizer");

            this.sourceTokenizer = sourceTokenizer;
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
            ParseSymbol ret;
            do
            {
                ret = sourceTokenizer.Get();
            } while (ret != null && ret.Symbol.Type == SymbolType.Whitespace);
            return ret;
        }
    }
}
