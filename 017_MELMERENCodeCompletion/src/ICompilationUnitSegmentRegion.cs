/*
 * A text region within a particular compilation unit segment.
 */
namespace MELMEREN.CodeCompletion
{
	public interface ICompilationUnitSegmentRegion
	{
		ICompilationUnitSegment CompilationUnitSegment
		{
			get;
		}
		
		TextRegion Region
		{
			get;
		}
	}
}
