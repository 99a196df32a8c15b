using System;
using System.Diagnostics;
using System.IO;

namespace MELMEREN.Parser
{
    /// <summary>
    /// Represents a tokenizer that works according to the finite automata concepts.
    /// </summary>
    [DebuggerStepThrough]
    public class AutomatonTokenizer : Tokenizer
    {
        #region Private Members

        private readonly Grammar grammar;
        /// <summary>
        /// Protected so derived tokenizers can read the same input.
        /// </summary>
        protected readonly AbstractScannerReader input;
        private readonly IFiniteAutomaton finiteAutomaton;
        
        #endregion

        #region Ctors

        /// <summary>
        /// Creates a new instance of the <see cref="AutomatonTokenizer"/> class.
        /// </summary>
        /// <param name="grammar"><see cref="Grammar"/> instance that defines the tokenizer behavior.</param>
        /// <param name="input"><see cref="AbstractScannerReader"/> to read the characters to tokenize from.</param>
        /// <param name="finiteAutomaton"><see cref="IFiniteAutomaton"/> that executes the DFA.</param>
        public AutomatonTokenizer(Grammar grammar, AbstractScannerReader input, IFiniteAutomaton finiteAutomaton)
        {
            if (grammar == null) throw new ArgumentNullException("grammar");
            if (input == null) throw new ArgumentNullException("input");
            if (finiteAutomaton == null) throw new ArgumentNullException("finiteAutomaton");

            this.grammar = grammar;
            this.input = input;
            this.finiteAutomaton = finiteAutomaton;
        }

        #endregion

        #region Base Overrides
        
        /// <summary>
        /// Retrieves the current location from the <see cref="Tokenizer"/>.
        /// </summary>
        /// <value>The current <see cref="ParseLocation"/> where the <see cref="Tokenizer"/> is currently at.</value>
        public override ParseLocation CurrentLocation
        {
            get { return input.CommitedLocation; }
        }

        /// <summary>
        /// Retrieves the current position from the <see cref="Tokenizer"/>.
        /// </summary>
        /// <value>The position where the <see cref="Tokenizer"/> is currently at.</value>
        public override int CurrentPosition
        {
            get { return input.CommitedPosition; }
        }
        
        /// <summary>
        /// Gets the next token.
        /// </summary>
        /// <returns>The resulting <see cref="ParseSymbol"/>.</returns>
        /// <remarks>This method can be called until <c>null</c> is returned.</remarks>
        public override ParseSymbol Get()
        {
            lock (input.SyncRoot)
            {
                // Drops lookahead left over from an earlier failed attempt.
                input.Reset();
                FAState state = grammar.InitDFAState;
                int symbolLength = 0;

                // algorithm relies on symbols having same precedence as defined
                Symbol symbol = null;
                int maxSymbolLength = 0;

                ParseLocation symbolLocation = input.CommitedLocation;
                int symbolPosition = input.CommitedPosition;

                try
                {
                    finiteAutomaton.Reset();
                    char inputChar;
                    // Longest match: it keeps moving while the automaton accepts characters and
                    // remembers the last accepting length. Example: with matches after 2 and 5
                    // characters and a failure at the 7th, 5 characters are committed and the 6th
                    // is read again next time.
                    while (input.LookAhead(out inputChar) && finiteAutomaton.Move(inputChar))
                    {
                        ++symbolLength;
                        input.Consume();
                    
                        Symbol newMatch = finiteAutomaton.Accepting;
                        if (newMatch != null)
                        {
                            symbol = newMatch;
                            maxSymbolLength = symbolLength;
                        }
                    }

                    // terminate if nothing was found
                    if (symbol == null)
                    {
                        // Characters were read but none reached an accepting state, so exactly one
                        // character is committed as an error token.
                        if (symbolLength > 0)
                        {
                            symbol = grammar.GetSymbol(SpecialSymbol.Error);
                            maxSymbolLength = 1; // size of error
                        }
                        else if (input.LookAhead(out inputChar))
                        {
                            // No transition for the first character, so it is consumed as a
                            // one-character error token; this ensures progress.
                            symbol = grammar.GetSymbol(SpecialSymbol.Error);
                            input.Consume();
                            maxSymbolLength = 1; // size of error
                        }
                        else
                            return null; // return null if no symbol found AND input ran out
                    }

                    // create token with data set to the symbol's string representation
                    string data = input.Commit(maxSymbolLength);
                    ParseSymbol sym = new ParseSymbol(symbol, new ParseRegion(symbolLocation, input.CommitedLocation), symbolPosition, input.CommitedPosition);
                    sym.Data = data;
                    return sym;
                }
                catch (EndOfStreamException)
                {
                    // An EndOfStreamException from the input also ends the token stream with null.
                    return null; // return null when input stream returns end of stream
                }
            }
        }
        
        #endregion
    }
}
