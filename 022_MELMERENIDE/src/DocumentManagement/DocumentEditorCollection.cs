using System;
using System.Collections;

namespace MELMEREN.IDE.DocumentManagement
{
	/// <summary>
	/// The editors that show one document. Only an editor of the owner document is taken, and
	/// once; Added and Removed report each change, and Clear reports every editor it removes.
	/// </summary>
	public class DocumentEditorCollection : IDocumentEditorCollection
	{
		private readonly ArrayList list = new ArrayList();
		private readonly IDocument owner;

		public DocumentEditorCollection(IDocument owner)
		{
			if (owner == null) throw new ArgumentNullException("owner");
			this.owner = owner;
		}

		public event DocumentEditorCollectionChangeEventHandler Added;
		public event DocumentEditorCollectionChangeEventHandler Removed;

		public int Add(IDocumentEditor editor)
		{
			if (editor == null) throw new ArgumentNullException("editor");
			if (editor.Document != owner) throw new ArgumentException("The editor shows another document.", "editor");
			int index = list.IndexOf(editor);
			if (index >= 0) return index;
			index = list.Add(editor);
			OnAdded(new DocumentEditorCollectionChangeEventArgs(editor));
			return index;
		}

		public void Remove(IDocumentEditor editor)
		{
			if (editor == null || !list.Contains(editor)) return;
			list.Remove(editor);
			OnRemoved(new DocumentEditorCollectionChangeEventArgs(editor));
		}

		public bool Contains(IDocumentEditor editor)
		{
			return list.Contains(editor);
		}

		public int Count
		{
			get { return list.Count; }
		}

		public void Clear()
		{
			IDocumentEditor[] editors = (IDocumentEditor[])list.ToArray(typeof(IDocumentEditor));
			foreach (IDocumentEditor editor in editors)
				Remove(editor);
		}

		/// <summary>
		/// Enumerates a copy, so a handler may close editors while the list is walked.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return ((ArrayList)list.Clone()).GetEnumerator();
		}

		protected virtual void OnAdded(DocumentEditorCollectionChangeEventArgs e)
		{
			DocumentEditorCollectionChangeEventHandler handler = Added;
			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnRemoved(DocumentEditorCollectionChangeEventArgs e)
		{
			DocumentEditorCollectionChangeEventHandler handler = Removed;
			if (handler != null)
				handler(this, e);
		}
	}
}
