/*
 * Emits a fixed sequence of prefix tokens before the wrapped tokenizer's output. Get walks the
 * enumerator once and drops it when exhausted, so later calls go straight to the wrapped
 * tokenizer.
 */
using System;
using System.Collections;

namespace MELMEREN.Parser
{
    public class PrefixTokenizer : Tokenizer
    {
        public static Tokenizer CreatePrefixedTokenizer(Tokenizer tokenizer, params ParseSymbol[] prefixSymbols)
        {
            // For a null or empty array no wrapper is built; the given tokenizer is returned as
            // is.
            return prefixSymbols != null && prefixSymbols.Length > 0 ?
                new PrefixTokenizer(tokenizer, prefixSymbols.GetEnumerator()) : tokenizer;
        }

        private readonly Tokenizer tokenizer;
        /// <summary>
        /// Null once the prefix is used up, or from the start when none was given.
        /// </summary>
        private IEnumerator prefixSymbols;

        public PrefixTokenizer(Tokenizer tokenizer, params ParseSymbol[] prefixSymbols) :
            this(tokenizer, prefixSymbols != null ? prefixSymbols.GetEnumerator() : null) {}
        public PrefixTokenizer(Tokenizer tokenizer, IEnumerator prefixSymbols)
        {
            if (tokenizer == null) throw new ArgumentNullException("tokenizer");

            this.tokenizer = tokenizer;
            this.prefixSymbols = prefixSymbols;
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
            if (prefixSymbols != null)
            {
                // Elements are cast to ParseSymbol; the enumerator is never reset, so each
                // instance produces the prefix only once.
                if (prefixSymbols.MoveNext()) return (ParseSymbol)prefixSymbols.Current;
                prefixSymbols = null;
            }
            return tokenizer.Get();
        }

        protected internal override void ReduceAction(Rule rule, ParseSymbol lhsSymbol, ParseStack stack, ref ParseSymbol laSymbol)
        {
            base.ReduceAction(rule, lhsSymbol, stack, ref laSymbol);
            tokenizer.ReduceAction(rule, lhsSymbol, stack, ref laSymbol);
        }
    }
}
