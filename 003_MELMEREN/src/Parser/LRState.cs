namespace MELMEREN.Parser
{
    // LRState and LRStateBuilder.

using System;
using System.Collections.Generic;

/// <summary>
/// Provides access to a LR state.
/// </summary>
public class LRState {
    /// <summary>
    /// Represents a beginning of the symbols associated to the action.
    /// </summary>
    internal int membersOffset;

    /// <summary>
    /// Represents a LR states that indicates each terminal or non-terminal.
    /// </summary>
    internal LRAction[] members;

    /// <summary>
    /// Represents a default action for any terminal.
    /// </summary>
    private LRAction defaultAction;

    /// <summary>
    /// Initializes an instance.
    /// </summary>
    public LRState() {
        // Until Finish runs, the state has no actions and every lookup returns null.
        members = LRAction.EmptyArray;
    }

    /// <summary>
    /// Gets LR action of the state with the symbol.
    /// </summary>
    public LRAction this[Symbol symbol] {
        get {
            // members covers only the range of symbol constants that have actions, starting at
            // membersOffset. Symbols outside that range give null.
            int index = symbol.SymbolConstant - membersOffset;
            if(index < 0 || index >= members.Length) {
                return null;
            }

            return members[index];
        }
    }

    /// <summary>
    /// Gets default LR action of the state.
    /// </summary>
    public LRAction DefaultAction {
        get {
            return this.defaultAction;
        }
    }

    /// <summary>
    /// Gets LR actions of the state.
    /// </summary>
    public IEnumerable<LRAction> GetActions() {
        // Holes in the range, symbols with no action, are skipped.
        for(int i = 0; i < members.Length; i++) {
            LRAction action = members[i];
            if(action != null) {
                yield return action;
            }
        }
    }

    /// <summary>
    /// Represents a builder of LR state.
    /// </summary>
    public class LRStateBuilder {
        /// <summary>
        /// Represents the LR state to build.
        /// </summary>
        public LRState BuiltLRState;

        /// <summary>
        /// Represents a temporary buffer of the actions for all symbols defined in the grammar.
        /// </summary>
        private readonly LRAction[] actions;

        /// <summary>
        /// Represents the beginning of symbol of the actions.
        /// </summary>
        private int actionFrom;

        /// <summary>
        /// Represents the end of symbol of the actions.
        /// </summary>
        private int actionTo;

        /// <summary>
        /// Initializes an instance.
        /// </summary>
        /// <param name="totalSymbolCount">The total count of all symbols for grammar.</param>
        public LRStateBuilder(int totalSymbolCount) {
            actions = new LRAction[totalSymbolCount];
        }
        
        /// <summary>
        /// Initializes an instance.
        /// </summary>
        /// <param name="totalSymbolCount">The total count of all symbols for grammar.</param>
        /// <param name="buildState">An LRState to build.</param>
        public LRStateBuilder(int totalSymbolCount, LRState buildState) : this(totalSymbolCount) {
            BuiltLRState = buildState;
        }

        /// <summary>
        /// Clears the builder to reuse.
        /// </summary>
        /// <param name="buildState">An LRState to build.</param>
        public void Clear(LRState buildState) {
            // The buffer is cleared only when it held a previous state, so the first use skips the
            // clear.
            if(BuiltLRState != null) {
                Array.Clear(actions, 0, actions.Length);
            }

            BuiltLRState = buildState;
            // Resetting both ends to 0 means the range always includes index 0, so actionFrom
            // never rises above zero.
            actionFrom = 0;
            actionTo = 0;
        }

        /// <summary>
        /// Add an LR action.
        /// </summary>
        /// <param name="symbol">A symbol for the symbol.</param>
        /// <param name="action">An action to add.</param>
        public void Add(Symbol symbol, LRAction action) {
            int index = symbol.SymbolConstant;
            // The default action survives only while every non-Goto action equals it, so it is set
            // only when all terminal actions are one single reduce.
            if(BuiltLRState.defaultAction != null) {
                if(action.Action != Action.Goto && !BuiltLRState.defaultAction.Equals(action)) {
                    BuiltLRState.defaultAction = null;
                }
            }
            else {
                // The first added action becomes the default only when it is a reduce; actionFrom
                // == actionTo means nothing has been added yet.
                if(actionFrom == actionTo && action.Action == Action.Reduce) {
                    BuiltLRState.defaultAction = action;
                }
            }

            actions[index] = action;
            if(index < actionFrom) {
                actionFrom = index;
            }

            // actionTo stays exclusive: adding symbol 7 makes it 8.
            if(index >= actionTo) {
                actionTo = index + 1;
            }
        }

        /// <summary>
        /// Finishes build.
        /// </summary>
        public void Finish() {
            // A state with no actions keeps the empty members array from its constructor.
            if(actionFrom < actionTo) {
                LRAction[] members = new LRAction[actionTo - actionFrom];
                // Copies only the used window of the shared buffer, so the buffer can be reused
                // for the next state.
                Array.Copy(actions, actionFrom, members, 0, members.Length);
                BuiltLRState.membersOffset = actionFrom;
                BuiltLRState.members = members;
            }
        }
    }
}
}
