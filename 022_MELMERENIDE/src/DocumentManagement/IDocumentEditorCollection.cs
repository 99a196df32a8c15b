/*
 * Declares a document's enumerable set of editors, with add, remove, contains, count and clear,
 * and Added and Removed events for changes.
 */
using System.Collections;

namespace MELMEREN.IDE.DocumentManagement
{
	public interface IDocumentEditorCollection : IEnumerable
	{
		int Add(IDocumentEditor editor);
		void Remove(IDocumentEditor editor);
		bool Contains(IDocumentEditor editor);
		int Count { get; }
		void Clear();

		event DocumentEditorCollectionChangeEventHandler Added;
		event DocumentEditorCollectionChangeEventHandler Removed;
	}
}
