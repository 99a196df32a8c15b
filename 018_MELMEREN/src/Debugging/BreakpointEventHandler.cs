namespace MELMEREN.Debugging
{
	/// <summary>
	/// Handles the <see cref="Debugger"/> event raised when a breakpoint was hit.
	/// </summary>
	public delegate void BreakpointEventHandler(object sender, BreakpointEventArgs e);
}
