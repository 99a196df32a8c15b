/*
 * Pairs the LR state a parse starts from, which is required, with a stop symbol, which may be
 * null; both are fixed after construction.
 */
using System;

namespace MELMEREN.Parser
{
    public sealed class ParserInitConfiguration
    {
        private LRState initState;
        private Symbol stopSymbol;

        public ParserInitConfiguration(LRState initState, Symbol stopSymbol)
        {
            if (initState == null) throw new ArgumentNullException("initState");

            this.initState = initState;
            this.stopSymbol = stopSymbol;
        }

        public LRState InitState
        {
            get { return initState; }
        }
		
        public Symbol StopSymbol
        {
            get { return stopSymbol; }
        }
    }
}
