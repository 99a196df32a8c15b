/*
 * Immutable event data holding a DebugThread and a DebugBreakpoint, both stored as given without
 * null checks.
 */
using System;

namespace MELMEREN.Debugging
{
	public class BreakpointEventArgs : EventArgs
	{
		private readonly DebugThread thread;
		private readonly DebugBreakpoint breakpoint;
		
		public BreakpointEventArgs(DebugThread thread, DebugBreakpoint breakpoint)
		{
			this.thread = thread;
			this.breakpoint = breakpoint;
		}
		
		public DebugThread Thread
		{
			get { return thread; }
		}

		public DebugBreakpoint Breakpoint
		{
			get { return breakpoint; }
		}
	}
}
