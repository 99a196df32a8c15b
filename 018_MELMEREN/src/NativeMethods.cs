using System;
using System.Runtime.InteropServices;

namespace MELMEREN.Debugging
{
	/// <summary>
	/// The Win32 calls of the debugger. Off Windows there are no Win32 handles (the debugging
	/// services hand out none there), so nothing is closed and every thread reads as normal
	/// priority.
	/// </summary>
	internal static class NativeMethods
	{
		private const int THREAD_PRIORITY_NORMAL = 0;

		private static bool IsWindows
		{
			get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
		}

		/// <summary>
		/// Closes a Win32 handle.
		/// </summary>
		public static bool CloseHandle(IntPtr handle)
		{
			return IsWindows ? Win32CloseHandle(handle) : true;
		}

		/// <summary>
		/// Gets the priority of a thread by its handle.
		/// </summary>
		public static int GetThreadPriority(IntPtr thread)
		{
			return IsWindows ? Win32GetThreadPriority(thread) : THREAD_PRIORITY_NORMAL;
		}

		[DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool Win32CloseHandle(IntPtr handle);

		[DllImport("kernel32.dll", EntryPoint = "GetThreadPriority", SetLastError = true)]
		private static extern int Win32GetThreadPriority(IntPtr thread);
	}
}
