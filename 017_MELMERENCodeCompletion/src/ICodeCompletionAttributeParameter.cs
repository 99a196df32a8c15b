/*
 * One attribute argument: its name and its expression as a string.
 */
namespace MELMEREN.CodeCompletion
{
	public interface ICodeCompletionAttributeParameter
	{
		string Name
		{
			get;
		}
		
		string Expression
		{
			get;
		}
	}
}
