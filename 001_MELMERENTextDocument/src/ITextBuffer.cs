/*
 * Lockable, read-only character buffer offering the full text, its length, a char indexer,
 * substrings by offset and length, bulk copy into an array, and Changing and Changed events.
 */
namespace MELMEREN.TextDocument {
	public interface ITextBuffer : ISynchronized
	{
		string Text {
			get;
		}

		int Length {
			get;
		}
	
		char this[int index] {
			get;
		}

		string Substring(int atOffset, int length);
		
		void CopyTo(char[] buffer, int index, int atOffset, int length);
		
		event TextBufferChangeEventHandler Changing;
		
		event TextBufferChangeEventHandler Changed;
	}
}
