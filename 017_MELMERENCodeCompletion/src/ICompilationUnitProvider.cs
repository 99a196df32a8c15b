/*
 * Turns a reference into the completion object it provides.
 */
namespace MELMEREN.CodeCompletion
{
	public interface ICompilationUnitProvider
	{
		ICodeCompletionObject Provide(ICodeCompletionReference reference);
	}
}
