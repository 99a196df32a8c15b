namespace MELMEREN.Debugging
{
	/// <summary>
	/// Why the debuggee last stopped.
	/// </summary>
	public enum DebugStopReason
	{
		/// <summary>The debuggee runs, or has not stopped yet.</summary>
		None,
		/// <summary>A breakpoint was hit.</summary>
		Breakpoint,
		/// <summary>A step finished.</summary>
		StepComplete,
		/// <summary>The debugger broke into the debuggee, or it ran a break instruction.</summary>
		Break,
	}
}
