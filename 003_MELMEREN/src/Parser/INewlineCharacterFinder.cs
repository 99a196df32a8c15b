/*
 * Declares a single method that searches a string for a newline character and returns an int.
 */
namespace MELMEREN.Parser
{
	public interface INewLineCharacterFinder
	{
		int FindNewLineCharacter(string text);
	}
}
