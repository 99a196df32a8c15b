/*
 * A text location plus a flag telling whether that location itself is included.
 */
namespace MELMEREN.CodeCompletion
{
	public interface ICodeCompletionBoundary
	{
		TextLocation Location
		{
			get;
		}
		
		bool Including
		{
			get;
		}
	}
}
