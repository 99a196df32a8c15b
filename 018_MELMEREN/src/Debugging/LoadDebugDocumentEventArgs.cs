/*
 * Immutable event data carrying one DebugDocument, stored as given without a null check.
 */
using System;

namespace MELMEREN.Debugging
{
	public class LoadDebugDocumentEventArgs : EventArgs
	{
		private readonly DebugDocument doc;
		
		public LoadDebugDocumentEventArgs(DebugDocument doc)
		{
			this.doc = doc;
		}
		
		public DebugDocument Doc
		{
			get { return doc; }
		}
	}
}
