namespace MELMEREN.Debugging
{
	/// <summary>
	/// Handles a hit breakpoint after its filter; <paramref name="stop"/> holds the filter's answer
	/// and may be changed.
	/// </summary>
	public delegate void OnRaiseBreakpointHandler(Debugger debugger, DebugThread thread, DebugBreakpoint breakpoint, ref bool stop);
}
