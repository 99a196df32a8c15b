/*
 * A segment of a compilation unit, comparable with other segments.
 */
namespace MELMEREN.CodeCompletion
{
	public interface ICompilationUnitSegment
	{
		ICompilationUnit
		CompilationUnit
		{
			get;
		}
		
		bool
		Equals(ICompilationUnitSegment compilationUnitSegment);
	}
}
