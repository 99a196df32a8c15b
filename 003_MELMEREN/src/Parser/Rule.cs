/*
 * Describes a grammar production as the parser uses it: the left-hand nonterminal, the rule's
 * index, and how many stacked symbols its right-hand side covers.
 */
using System;

namespace MELMEREN.Parser
{
    public class Rule
    {
        public readonly int RuleIndex;
        public readonly Symbol LhsSymbol;
        public readonly int RhsCount;

        public Rule(Symbol lhsSymbol, int ruleIndex, int rhsCount)
        {
            if (lhsSymbol == null)
                throw new System.ArgumentNullException("lhsSymbol", "Rule left-hand nonterminal missing.");

            this.LhsSymbol = lhsSymbol;
            this.RuleIndex = ruleIndex;
            this.RhsCount = rhsCount;
        }
    }
}
