/*
 * Immutable event data holding a DebugThread and an exception as an IDebugValue, both stored as
 * given without checks.
 */
using System;

namespace MELMEREN.Debugging
{
	public class ExceptionEventArgs : EventArgs
	{
		private readonly DebugThread thread;
		private readonly IDebugValue exception;
		
		public ExceptionEventArgs(DebugThread thread, IDebugValue exception)
		{
			this.thread = thread;
			this.exception = exception;
		}
		
		public DebugThread Thread
		{
			get { return thread; }
		}

		public IDebugValue Exception
		{
			get { return exception; }
		}
	}
}
