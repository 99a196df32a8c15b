namespace MELMEREN.Debugging
{
	/// <summary>
	/// Handles the <see cref="Debugger"/> event raised when the debugger detached from the debuggee.
	/// </summary>
	public delegate void ProcessDetachedEventHandler(object sender, ProcessDetachedEventArgs e);
}
