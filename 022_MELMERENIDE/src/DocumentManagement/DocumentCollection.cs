using System;
using System.Collections;

namespace MELMEREN.IDE.DocumentManagement
{
	/// <summary>
	/// The open documents. A document is held once; Added and Removed report each change, and
	/// Clear reports every document it removes.
	/// </summary>
	public class DocumentCollection : IDocumentCollection
	{
		private readonly ArrayList list = new ArrayList();

		public event DocumentCollectionChangeEventHandler Added;
		public event DocumentCollectionChangeEventHandler Removed;

		public int Add(IDocument document)
		{
			if (document == null) throw new ArgumentNullException("document");
			int index = list.IndexOf(document);
			if (index >= 0) return index;
			index = list.Add(document);
			OnAdded(new DocumentCollectionChangeEventArgs(document));
			return index;
		}

		public void Remove(IDocument document)
		{
			if (document == null || !list.Contains(document)) return;
			list.Remove(document);
			OnRemoved(new DocumentCollectionChangeEventArgs(document));
		}

		public bool Contains(IDocument document)
		{
			return list.Contains(document);
		}

		public int Count
		{
			get { return list.Count; }
		}

		public void Clear()
		{
			IDocument[] documents = (IDocument[])list.ToArray(typeof(IDocument));
			foreach (IDocument document in documents)
				Remove(document);
		}

		/// <summary>
		/// Enumerates a copy, so a handler may close documents while the list is walked.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return ((ArrayList)list.Clone()).GetEnumerator();
		}

		protected virtual void OnAdded(DocumentCollectionChangeEventArgs e)
		{
			DocumentCollectionChangeEventHandler handler = Added;
			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnRemoved(DocumentCollectionChangeEventArgs e)
		{
			DocumentCollectionChangeEventHandler handler = Removed;
			if (handler != null)
				handler(this, e);
		}
	}
}
