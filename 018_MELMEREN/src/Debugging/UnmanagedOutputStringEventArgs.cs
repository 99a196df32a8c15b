/*
 * Immutable event data carrying a process id, a thread id and a message string. The constructor
 * takes them in the order processId, threadId, message.
 */
using System;

namespace MELMEREN.Debugging
{
	public class UnmanagedOutputStringEventArgs : EventArgs
	{
		private readonly int processId;
		private readonly int threadId;
		private readonly string message;
		
		public UnmanagedOutputStringEventArgs(int processId, int threadId, string message)
		{
			this.processId = processId;
			this.threadId = threadId;
			this.message = message;
		}
		
		public int ThreadId
		{
			get { return threadId; }
		}

		public int ProcessId
		{
			get { return processId; }
		}

		public string Message
		{
			get { return message; }
		}
	}
}
