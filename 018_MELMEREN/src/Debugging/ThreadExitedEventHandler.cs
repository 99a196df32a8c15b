namespace MELMEREN.Debugging
{
	/// <summary>
	/// Handles the <see cref="Debugger"/> event raised when a thread exited.
	/// </summary>
	public delegate void ThreadExitedEventHandler(object sender, ThreadExitedEventArgs e);
}
