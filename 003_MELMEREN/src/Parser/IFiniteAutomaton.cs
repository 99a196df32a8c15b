/*
 * Declares an automaton that resets, moves on one character, and reports its accepting symbol.
 */
namespace MELMEREN.Parser
{
	public interface IFiniteAutomaton
	{
		void Reset();
		bool Move(char inputCharacter);
		Symbol Accepting
		{
			get;
		}
	}
}
