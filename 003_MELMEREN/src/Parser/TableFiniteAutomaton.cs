using System;

namespace MELMEREN.Parser
{
    /// <summary>
    /// Represents a finite automaton that is driven by a table.
    /// </summary>
    public class TableFiniteAutomaton : IFiniteAutomaton
    {
        #region Private Fields

        private Grammar grammar;

        private Symbol accepting;
        /// <summary>
        /// Null once a move failed; every later Move then fails until Reset.
        /// </summary>
        private FAState state;

        #endregion

        #region Ctors

        /// <summary>
        /// Creates and initializes an instance of the <see cref="TableFiniteAutomaton"/> class.
        /// </summary>
        /// <param name="grammar">The <see cref="Grammar"/> to get the <see cref="FAState"/> table to drive this
        /// finite automaton from.</param>
        public TableFiniteAutomaton(Grammar grammar)
        {
            if (grammar == null) throw new ArgumentNullException("grammar");

            this.grammar = grammar;
            Reset();
        }

        #endregion

        #region IFiniteAutomaton Members
        
        /// <summary>
        /// Restarts the finite automaton.
        /// </summary>
        /// <remarks>The finite automaton <see cref="FAState"/> and <see cref="Accepting"/> symbol are reset to their
        /// default values.</remarks>
        public void Reset()
        {
            state = grammar.InitDFAState;
            // The initial state may itself accept, which matters for a zero-length match.
            accepting = state.Accepting;
        }

        /// <summary>
        /// Moves to the next state using the specified input character.
        /// </summary>
        /// <param name="inputCharacter">The input character to move with.</param>
        /// <returns>true if a new state was reached by the move, false otherwise.</returns>
        public bool Move(char inputCharacter)
        {
            // A null transition ends the run and also clears Accepting, so a failed move never
            // leaves a stale accepted symbol.
            if (state != null && (state = state[inputCharacter]) != null)
            {
                // Null if the new state is not accepting, even though the move itself succeeded.
                accepting = state.Accepting;
                return true;
            }

            accepting = null;
            return false;
        }

        /// <summary>
        /// Returns the <see cref="Symbol"/> currently accepted.
        /// </summary>
        /// <value>The <see cref="Symbol"/> currently accepted.</value>
        public Symbol Accepting
        {
            get { return accepting; }
        }
        
        #endregion
    }
}
