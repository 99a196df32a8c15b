/*
 * Recognises variable references of the forms $digits and $(digits) ahead of a wrapped tokenizer
 * that shares the same reader. On a match, Get commits the characters and returns a token of the
 * configured symbol carrying the raw text. Otherwise it rewinds and lets the wrapped tokenizer
 * read the same input. ExtractVariable turns such token text back into its digit string.
 */
using System;
using System.Text.RegularExpressions;

namespace MELMEREN.Parser
{
    public class ExpandVariableTokenizer : Tokenizer
    {
        /// <summary>
        /// Group 1 is named in both alternatives, so it holds the digits whichever form matched.
        /// </summary>
        private static readonly Regex macroParamRegex = new Regex(@"\$(?<1>[0-9]+)|\$\((?<1>[0-9]+)\)", RegexOptions.Compiled);

        public static string ExtractVariable(string expandVariableText)
        {
            if (expandVariableText == null) throw new ArgumentNullException("expandVariableText");

            Match m = macroParamRegex.Match(expandVariableText);
            // The match must cover the whole string, so "$(7)" yields "7" while "x$7" or "$7)"
            // raise FormatException.
            if (!m.Success || m.Index != 0 || m.Length != expandVariableText.Length)
                throw new FormatException();
            Group g = m.Groups[1];
            return g.Value;
        }

        private readonly Tokenizer tokenizer;
        private readonly AbstractScannerReader reader;
        private readonly Symbol expandVariableSymbol;

        public ExpandVariableTokenizer(Tokenizer tokenizer, AbstractScannerReader reader, Symbol expandVariableSymbol)
        {
            if (tokenizer == null) throw new ArgumentNullException("tokenizer");
            if (reader == null) throw new ArgumentNullException("reader");
            if (expandVariableSymbol == null) throw new ArgumentNullException("expandVariableSymbol");

            this.tokenizer = tokenizer;
            this.reader = reader;
            this.expandVariableSymbol = expandVariableSymbol;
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
            // C# locks are re-entrant, so the wrapped tokenizer may lock the same SyncRoot on this
            // thread without blocking.
            lock (reader.SyncRoot)
            {
                reader.Reset();

                char c;
                ParseLocation location = reader.CommitedLocation;
                int position = reader.CommitedPosition;

                if (reader.LookAhead(out c) && c == '$')
                {
                    reader.Consume();
                    if (reader.LookAhead(out c))
                    {
				        bool parenthesis, number, ready;
                        bool hasCharacter = true;

                        if (parenthesis = (c == '('))
                        {
                            reader.Consume();
                            hasCharacter = reader.LookAhead(out c);
                        }

                        if (hasCharacter && c >= '0' && c <= '9')
                        {
                            // ready becomes true only when the input runs out; otherwise the loop
                            // stops at the first non-digit, which is left in c.
                            while (!( ready = !reader.LookAhead(out c) ) && c >= '0' && c <= '9')
                                reader.Consume();
                            number = ready;

                            // Without a parenthesis any digit run is accepted; with one, input
                            // must remain and the next character must be ')'. Trace: "$(12)"
                            // commits all five characters, "$12x" commits "$12", and "$(12" at end
                            // of input falls through.
                            if (!parenthesis || (!number && c == ')'))
                            {
                                if (parenthesis) reader.Consume();

                                string text = reader.Commit();
                                return new ParseSymbol(expandVariableSymbol, new ParseRegion(location, reader.CommitedLocation), position, reader.CommitedPosition) { Data = text };
                            }
                        }
                    }
                }

                // Nothing was committed while probing, so after Reset the wrapped tokenizer starts
                // from the committed position this call began at.
                reader.Reset();
                return tokenizer.Get();
            }
        }

        protected internal override void ReduceAction(Rule rule, ParseSymbol lhsSymbol, ParseStack stack, ref ParseSymbol laSymbol)
        {
            base.ReduceAction(rule, lhsSymbol, stack, ref laSymbol);
            tokenizer.ReduceAction(rule, lhsSymbol, stack, ref laSymbol);
        }
    }
}
