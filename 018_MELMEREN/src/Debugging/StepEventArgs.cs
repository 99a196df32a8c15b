/*
 * Immutable event data pairing a DebugThread with a DebugDocumentPosition exposed as Position;
 * neither is checked for null.
 */
using System;

namespace MELMEREN.Debugging
{
	public class StepEventArgs : EventArgs
	{
		private readonly DebugThread thread;
		private readonly DebugDocumentPosition pos;
		
		public StepEventArgs(DebugThread thread, DebugDocumentPosition pos)
		{
			this.thread = thread;
			this.pos = pos;
		}
		
		public DebugThread Thread
		{
			get { return thread; }
		}

		public DebugDocumentPosition Position
		{
			get { return pos; }
		}
	}
}
