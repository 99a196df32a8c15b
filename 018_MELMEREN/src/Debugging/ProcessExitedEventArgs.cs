/*
 * Immutable event data carrying a process id and an exit code, both integers set once in the
 * constructor.
 */
using System;

namespace MELMEREN.Debugging
{
	public class ProcessExitedEventArgs : EventArgs
	{
		private readonly int processId;
		private readonly int exitCode;
		
		public ProcessExitedEventArgs(int processId, int exitCode)
		{
			this.processId = processId;
			this.exitCode = exitCode;
		}
		
		public int ProcessId
		{
			get { return processId; }
		}

		public int ExitCode
		{
			get { return exitCode; }
		}
	}
}
