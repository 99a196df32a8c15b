/*
 * Wraps another tokenizer and passes its tokens through unchanged, except that a token whose
 * symbol type is End gets the configured end symbol. Location, position and reduce notifications
 * go to the wrapped tokenizer.
 */
using System;

namespace MELMEREN.Parser
{
    public class EndOfInputTokenizer : Tokenizer
    {
        private readonly Tokenizer tokenizer;
        private readonly Symbol eofSymbol;

        public EndOfInputTokenizer(Tokenizer tokenizer, Symbol eofSymbol)
        {
            if (tokenizer == null) throw new ArgumentNullException("tokenizer");
            if (eofSymbol == null) throw new ArgumentNullException("eofSymbol");
            
            this.tokenizer = tokenizer;
            // A symbol not already typed End is wrapped in a TypeOverridingSymbol, which compares
            // equal to the original through their shared identity but reports End as its type.
            this.eofSymbol =
                eofSymbol.Type == SymbolType.End ?
                eofSymbol :
                new TypeOverridingSymbol(eofSymbol, SymbolType.End);
        }

        public override ParseLocation CurrentLocation
        {
            get { return tokenizer.CurrentLocation; }
        }

        public override int CurrentPosition
        {
            get { return tokenizer.CurrentPosition; }
        }
        
        public override ParseSymbol Get()
        {
            ParseSymbol ret = tokenizer.Get();
            if (ret.Symbol.Type == SymbolType.End) ret.Symbol = eofSymbol;
            return ret;
        }

        protected internal override void ReduceAction(Rule rule, ParseSymbol lhsSymbol, ParseStack stack, ref ParseSymbol laSymbol)
        {
            base.ReduceAction(rule, lhsSymbol, stack, ref laSymbol);
            // Forwarding after the base call lets tokenizers further down the chain see each
            // reduction too.
            tokenizer.ReduceAction(rule, lhsSymbol, stack, ref laSymbol);
        }
    }
}
