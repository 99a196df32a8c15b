namespace MELMEREN.Debugging
{
	/// <summary>
	/// Decides whether a break instruction (Debugger.Break in the debuggee) stops it.
	/// </summary>
	public interface IDebugBreakInstructionFilter
	{
		/// <summary>
		/// Returns <see langword="true"/> when the debuggee is to stop.
		/// </summary>
		bool OnBreakInstructionRaised(Debugger debugger, DebugThread thread);
	}
}
