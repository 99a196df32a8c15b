/*
 * Lockable, indexed collection of a text's lines, with a count.
 */
namespace MELMEREN.TextDocument {
	public interface ITextLineCollection : ISynchronized
	{
		int Count {
			get;
		}

		ITextLine this[int index] {
			get;
		}
	}
}
