/*
 * Gives names to the Win32 debug event codes, from 1 for an exception through 8 for debug-string
 * output, so that event kinds can be compared by name instead of by bare number.
 */
namespace MELMEREN
{
    /// <summary>
    /// Defines the debug events.
    /// </summary>
	internal static class DebugEvents
	{
		public const uint EXCEPTION_DEBUG_EVENT      = 1;
		public const uint CREATE_THREAD_DEBUG_EVENT  = 2;
		public const uint CREATE_PROCESS_DEBUG_EVENT = 3;
		public const uint EXIT_THREAD_DEBUG_EVENT    = 4;
		public const uint EXIT_PROCESS_DEBUG_EVENT   = 5;
		public const uint LOAD_DLL_DEBUG_EVENT       = 6;
		public const uint UNLOAD_DLL_DEBUG_EVENT     = 7;
		public const uint OUTPUT_DEBUG_STRING_EVENT  = 8;
	}
}
