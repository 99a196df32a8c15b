using System;

namespace MELMEREN.Debugging
{
	/// <summary>
	/// How the debugger treats a method, from its debugger attributes.
	/// </summary>
	[Flags]
	public enum DebuggingFlags
	{
		/// <summary>
		/// The method has DebuggerHidden: no breakpoints, and stepping passes it.
		/// </summary>
		Hidden      = 0x1,
		/// <summary>
		/// The method has DebuggerStepThrough: stepping passes it.
		/// </summary>
		StepThrough = 0x2,
	}
}
