/*
 * Lists shift, reduce, goto, accept and error parser actions, numbered one to five.
 */
namespace MELMEREN.Parser
{
	public enum Action
	{
		Shift = 1,
		Reduce = 2,
		Goto = 3,
		Accept = 4,
		Error = 5,
	}
}
