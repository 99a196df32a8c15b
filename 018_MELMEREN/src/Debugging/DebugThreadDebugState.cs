namespace MELMEREN.Debugging
{
	/// <summary>
	/// Whether the debugger lets a thread run when the process goes on; the values are those of
	/// CorDebugThreadState.
	/// </summary>
	public enum DebugThreadDebugState
	{
		/// <summary>
		/// The thread runs with the process.
		/// </summary>
		Normal    = 0,
		/// <summary>
		/// The thread stays suspended when the process goes on.
		/// </summary>
		Suspended = 1,
		/// <summary>
		/// The user holds the thread: the same as <see cref="Suspended"/>.
		/// </summary>
		Hold      = Suspended,
	}
}
