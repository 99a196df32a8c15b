namespace MELMEREN.CodeCompletion
{
	/// <summary>
	/// Assembly is the only category, so it is also the default value.
	/// </summary>
	public enum CodeCompletionReferenceCategory
	{
		Assembly
	}
}
