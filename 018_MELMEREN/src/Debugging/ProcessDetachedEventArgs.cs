/*
 * Immutable event data carrying a single integer process id, set once in the constructor.
 */
using System;

namespace MELMEREN.Debugging
{
	public class ProcessDetachedEventArgs : EventArgs
	{
		private readonly int processId;
		
		public ProcessDetachedEventArgs(int processId)
		{
			this.processId = processId;
		}
		
		public int ProcessId
		{
			get { return processId; }
		}
	}
}
