/*
 * Declares the IDE's enumerable set of documents, with add, remove, contains, count and clear, and
 * Added and Removed events.
 */
using System.Collections;

namespace MELMEREN.IDE.DocumentManagement
{
	public interface IDocumentCollection : IEnumerable
	{
		int Add(IDocument document);
		void Remove(IDocument document);
		bool Contains(IDocument document);
		int Count { get; }
		void Clear();

		event DocumentCollectionChangeEventHandler Added;
		event DocumentCollectionChangeEventHandler Removed;
	}
}
