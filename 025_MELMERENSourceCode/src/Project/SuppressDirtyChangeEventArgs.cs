namespace MELMEREN.SourceCode.Project
{
	/// <summary>
	/// Reports a change that leaves the project clean (see <see cref="ISuppressDirtyChange"/>).
	/// </summary>
	public class SuppressDirtyChangeEventArgs : ChangeEventArgs, ISuppressDirtyChange
	{
		public SuppressDirtyChangeEventArgs(IChangeNotifier changedObject) : base(changedObject)
		{
		}
	}
}
