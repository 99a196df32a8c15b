/*
 * Exposes the kind of element, which every ICodeCompletionObject carries.
 */
namespace MELMEREN.CodeCompletion
{
	public interface IHasCodeCompletionClassification
	{
		CodeCompletionClassification Classification
		{
			get;
		}
	}
}
