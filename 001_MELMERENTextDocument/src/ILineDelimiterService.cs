/*
 * Gives the newline string, and finds the offset and length of the next delimiter from an offset.
 */
namespace MELMEREN.TextDocument {
	public interface ILineDelimiterService
	{
		string NewLine {
			get;
		}
		
		bool FindDelimiter(string text, int fromOffset, out int delimiterOffset, out int delimiterLength);
	}
}
