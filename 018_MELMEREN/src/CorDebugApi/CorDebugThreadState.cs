namespace MELMEREN.CorDebugApi
{
	#region Based on cordebug.idl
	/// <summary>
	/// Whether a thread runs when the process goes on.
	/// </summary>
	public enum CorDebugThreadState
	{
		THREAD_RUN     = 0,
		THREAD_SUSPEND = 1,
	}
	#endregion
}
