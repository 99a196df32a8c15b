namespace MELMEREN.Debugging
{
	/// <summary>
	/// Handles the <see cref="Debugger"/> event raised when the debuggee logged a message or wrote output.
	/// </summary>
	public delegate void LogMessageEventHandler(object sender, LogMessageEventArgs e);
}
