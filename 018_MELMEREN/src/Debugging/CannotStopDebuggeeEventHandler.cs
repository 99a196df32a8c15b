namespace MELMEREN.Debugging
{
	/// <summary>
	/// Handles the <see cref="Debugger"/> event raised when the debuggee could not be stopped.
	/// </summary>
	public delegate void CannotStopDebuggeeEventHandler(object sender, CannotStopDebuggeeEventArgs e);
}
