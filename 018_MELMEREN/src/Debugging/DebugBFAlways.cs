/*
 * Breakpoint filter that answers true for every raised breakpoint, ignoring the debugger, thread
 * and breakpoint it is given.
 */
using MELMEREN.CorDebugApi;

namespace MELMEREN.Debugging
{
    public sealed class DebugBFAlways : IDebugBreakpointFilter
    {
        #region IDebugBreakpointFilter Members

        public bool OnBreakpointRaised(Debugger debugger, DebugThread thread, DebugBreakpoint breakpoint)
        {
            return true;
        }

        #endregion
    }
}
