namespace MELMEREN.CodeCompletion
{
	/// <summary>
	/// Assembly is the only category, so it is also the default value.
	/// </summary>
	public enum CodeCompletionReferenceCategory
	{
		Assembly,

		// The name other versions of the code use for the same category.
		AssemblyName = Assembly
	}
}
