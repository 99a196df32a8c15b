namespace MELMEREN.Debugging
{
	/// <summary>
	/// Decides whether a breakpoint that was hit stops the debuggee.
	/// </summary>
	public interface IDebugBreakpointFilter
	{
		/// <summary>
		/// Returns <see langword="true"/> when the debuggee is to stop at <paramref name="breakpoint"/>.
		/// </summary>
		bool OnBreakpointRaised(Debugger debugger, DebugThread thread, DebugBreakpoint breakpoint);
	}
}
