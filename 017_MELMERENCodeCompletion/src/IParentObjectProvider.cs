/*
 * Exposes a parent completion object for its implementer.
 */
namespace MELMEREN.CodeCompletion
{
	public interface IParentObjectProvider
	{
		ICodeCompletionObject ParentObject
		{
			get;
		}
	}
}
