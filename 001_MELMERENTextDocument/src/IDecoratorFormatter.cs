/*
 * Output sink that receives highlighted words with their colors, and line breaks.
 */
namespace MELMEREN.TextDocument {
	public interface IDecoratorFormatter
	{
		void WriteLine();
		void WriteWord(string text, TextColorConfiguration word);
	}
}
