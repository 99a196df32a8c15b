/*
 * An indexed, counted list of parameters, each a completion object.
 */
namespace MELMEREN.CodeCompletion
{
	public interface ICodeCompletionParameters
	{
		int Count
		{
			get;
		}
		
		ICodeCompletionObject this[int index]
		{
			get;
		}
	}
}
