/*
 * Event arguments that carry which MassiveChangesEvent value a massive-changes notification
 * reports.
 */
using System;

namespace MELMEREN.TextDocument
{
	public class MassiveChangesEventArgs : EventArgs
	{
		private readonly MassiveChangesEvent ev;

		public MassiveChangesEventArgs( MassiveChangesEvent ev )
		{
			this.ev = ev;
		}

		public MassiveChangesEvent Event { get { return ev; } }
	}
}
