/*
 * Event data that carries a single document, which the constructor requires to be non-null.
 */
using System;

namespace MELMEREN.IDE.DocumentManagement
{
	public class DocumentCollectionChangeEventArgs : EventArgs
	{
		private readonly IDocument document;

		public DocumentCollectionChangeEventArgs(IDocument document)
		{
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}

			this.document = document;
		}

		public IDocument Document
		{
			get
			{
				return document;
			}
		}
	}
}
