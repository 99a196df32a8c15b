/*
 * Defines the reasons a debugger stack chain can start, as combinable bit flags; each value except
 * CHAIN_NONE is a single bit, so several reasons can be ORed and tested with a mask.
 */
using System;

namespace MELMEREN.CorDebugApi
{
	#region Based on cordebug.idl
	/// <summary>
	/// Why a chain of a thread's stack was started.
	/// </summary>
	[Flags]
	public enum CorDebugChainReason
	{
		/// <summary>
		/// Zero means no reason bit is set; a HasFlag test against it is always true.
		/// </summary>
		CHAIN_NONE              = 0x000,
		CHAIN_CLASS_INIT        = 0x001,
		CHAIN_EXCEPTION_FILTER  = 0x002,
		CHAIN_SECURITY          = 0x004,
		CHAIN_CONTEXT_POLICY    = 0x008,
		CHAIN_INTERCEPTION      = 0x010,
		CHAIN_PROCESS_START     = 0x020,
		CHAIN_THREAD_START      = 0x040,
		CHAIN_ENTER_MANAGED     = 0x080,
		CHAIN_ENTER_UNMANAGED   = 0x100,
		CHAIN_DEBUGGER_EVAL     = 0x200,
		CHAIN_CONTEXT_SWITCH    = 0x400,
		CHAIN_FUNC_EVAL         = 0x800,
	}
	#endregion
}
