namespace MELMEREN.Debugging
{
	/// <summary>
	/// Handles the <see cref="Debugger"/> event raised when the debuggee wrote a debug string.
	/// </summary>
	public delegate void UnmanagedOutputStringEventHandler(object sender, UnmanagedOutputStringEventArgs e);
}
