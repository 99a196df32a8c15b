using System;

namespace MELMEREN.Debugging
{
	/// <summary>
	/// The user state of a managed thread; the values are those of CorDebugUserState.
	/// </summary>
	[Flags]
	public enum DebugThreadState
	{
		None            = 0x00,
		StopRequested   = 0x01,
		SuspendRequested = 0x02,
		Background      = 0x04,
		Unstarted       = 0x08,
		Stopped         = 0x10,
		WaitSleepJoin   = 0x20,
		Suspended       = 0x40,
		UnsafePoint     = 0x80,
	}
}
