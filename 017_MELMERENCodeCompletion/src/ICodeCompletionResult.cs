/*
 * Collects the objects that container List methods pass in through Add.
 */
namespace MELMEREN.CodeCompletion
{
	public interface ICodeCompletionResult
	{
		void Add(ICodeCompletionObject ccObject);
	}
}
