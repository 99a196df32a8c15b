/*
 * Indexed lines of highlighted words, each line a word collection, tied to a decorator.
 */
namespace MELMEREN.TextDocument {
	public interface IHighlightedLineCollection
	{
		IHighlightingDecorator Decorator {
			get;
		}

		int Count {
			get;
		}

		IHighlightedWordCollection this[int index] {
			get;
		}
	}
}
