namespace MELMEREN.SourceCode.Project
{
	/// <summary>
	/// Marks change event arguments of a change that does not alter what is saved, so the
	/// project and the solution do not become dirty.
	/// </summary>
	public interface ISuppressDirtyChange
	{
	}
}
