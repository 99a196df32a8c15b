/*
 * Immutable event data for a DebugThread. The internal constructor also sets WithinEval, which
 * stays false for instances built through the public constructor.
 */
using System;

namespace MELMEREN.Debugging
{
	public class ThreadEventArgs : EventArgs
	{
		private readonly DebugThread thread;
		private readonly bool withinEval;
		
		internal ThreadEventArgs(DebugThread thread, bool withinEval) :
			this(thread)
		{
			this.withinEval = withinEval;
		}
		
		public ThreadEventArgs(DebugThread thread)
		{
			this.thread = thread;
		}
		
		public DebugThread Thread
		{
			get { return thread; }
		}
		
		internal bool WithinEval
		{
			get { return withinEval; }
		}
	}
}
