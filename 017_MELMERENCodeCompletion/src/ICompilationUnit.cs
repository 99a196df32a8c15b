/*
 * A compilation unit that can be compared with another for equality.
 */
namespace MELMEREN.CodeCompletion
{
	public interface ICompilationUnit
	{
		bool
		Equals(ICompilationUnit compilationUnit);
	}
}
