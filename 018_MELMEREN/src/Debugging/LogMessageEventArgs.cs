/*
 * Immutable event data for a log message, made of a thread, an integer level, a switch name and
 * the message text. The constructor's msg parameter becomes Message, and nothing is validated.
 */
using System;

namespace MELMEREN.Debugging
{
	public class LogMessageEventArgs : EventArgs
	{
		private readonly DebugThread thread;
		private readonly int level;
		private readonly string switchName;
		private readonly string message;
		
		public LogMessageEventArgs(DebugThread thread, int level, string switchName, string msg)
		{
			this.thread = thread;
			this.level = level;
			this.switchName = switchName;
			this.message = msg;
		}
		
		public DebugThread Thread
		{
			get { return thread; }
		}

		public int Level
		{
			get { return level; }
		}

		public string SwitchName
		{
			get { return switchName; }
		}

		public string Message
		{
			get { return message; }
		}
	}
}
