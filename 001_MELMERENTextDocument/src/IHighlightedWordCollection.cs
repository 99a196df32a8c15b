/*
 * Lockable indexed list of the highlighted words of one line.
 */
namespace MELMEREN.TextDocument {
	public interface IHighlightedWordCollection : ISynchronized
	{
		int Count {
			get;
		}
		
		IHighlightedWord this[int index] {
			get;
		}
	}
}
