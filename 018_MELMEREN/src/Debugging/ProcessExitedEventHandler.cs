namespace MELMEREN.Debugging
{
	/// <summary>
	/// Handles the <see cref="Debugger"/> event raised when the debuggee exited.
	/// </summary>
	public delegate void ProcessExitedEventHandler(object sender, ProcessExitedEventArgs e);
}
