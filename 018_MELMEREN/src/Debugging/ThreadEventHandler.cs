namespace MELMEREN.Debugging
{
	/// <summary>
	/// Handles the <see cref="Debugger"/> event raised when a thread was created.
	/// </summary>
	public delegate void ThreadEventHandler(object sender, ThreadEventArgs e);
}
