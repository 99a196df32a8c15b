/*
 * Immutable event data for a DebugThread and its exit code, plus an internal WithinEval flag. The
 * internal constructor chains to the public one and then sets the flag, so instances built through
 * the public constructor always have WithinEval false.
 */
using System;

namespace MELMEREN.Debugging
{
	public class ThreadExitedEventArgs : EventArgs
	{
		private readonly DebugThread thread;
		private readonly int exitCode;
		private readonly bool withinEval;
		
		internal ThreadExitedEventArgs(DebugThread thread, int exitCode, bool withinEval) :
			this(thread, exitCode)
		{
			this.withinEval = withinEval;
		}
		
		public ThreadExitedEventArgs(DebugThread thread, int exitCode)
		{
			this.thread = thread;
			this.exitCode = exitCode;
		}
		
		public DebugThread Thread
		{
			get { return thread; }
		}

		public int ExitCode
		{
			get { return exitCode; }
		}
		
		internal bool WithinEval
		{
			get { return withinEval; }
		}
	}
}
