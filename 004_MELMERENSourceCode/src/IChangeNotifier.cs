namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents an object that can notify its changes.
	/// </summary>
	public interface IChangeNotifier
	{
    /// <summary>
    /// Represents an event that notifies when values have changed within the object.
    /// </summary>
    event ChangeEventHandler Changed;

		/// <summary>
		/// Gets the owner of the notifier.
		/// </summary>
    IChangeNotifier Owner { get; }
	}
}
