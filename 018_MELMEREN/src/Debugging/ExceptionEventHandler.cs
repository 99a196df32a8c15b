namespace MELMEREN.Debugging
{
	/// <summary>
	/// Handles the <see cref="Debugger"/> event raised when the debuggee raised an exception.
	/// </summary>
	public delegate void ExceptionEventHandler(object sender, ExceptionEventArgs e);
}
