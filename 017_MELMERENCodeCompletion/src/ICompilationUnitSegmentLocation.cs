/*
 * A text location within a particular compilation unit segment.
 */
namespace MELMEREN.CodeCompletion
{
	public interface ICompilationUnitSegmentLocation
	{
		ICompilationUnitSegment CompilationUnitSegment
		{
			get;
		}
		
		TextLocation Location
		{
			get;
		}
	}
}
