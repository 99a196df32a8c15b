/*
 * Writable buffer: Text and the char indexer gain setters, and text can be inserted, removed or
 * replaced by offset and length.
 */
namespace MELMEREN.TextDocument {
	public interface ITextBufferController : ITextBuffer, ISynchronized
	{
		new string Text {
			get;
			set;
		}
		
		new char this[int index] {
			get;
			set;
		}

		void Insert(int atOffset, string text);
		
		void Remove(int atOffset, int length);
		
		void Replace(int atOffset, int length, string withText);
	}
}
