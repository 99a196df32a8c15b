namespace MELMEREN.Debugging
{
	/// <summary>
	/// The scheduling priority of a thread; the values are the native thread priorities, since
	/// <see cref="DebugThread.Priority"/> casts the native value.
	/// </summary>
	public enum DebugThreadPriority
	{
		Idle         = -15,
		Lowest       = -2,
		BelowNormal  = -1,
		Normal       = 0,
		AboveNormal  = 1,
		Highest      = 2,
		TimeCritical = 15,
	}
}
