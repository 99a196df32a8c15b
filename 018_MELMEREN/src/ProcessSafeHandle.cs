using System;
using System.Runtime;
using System.Security;
using Microsoft.Win32.SafeHandles;
using MELMEREN.Debugging;

namespace MELMEREN
{
    /// <summary>
    /// Represents a win32 handle that can be closed with CloseHandle.
    /// </summary>
    internal class ProcessSafeHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        private ProcessSafeHandle() : base(true) { }

        /// <summary>
        /// Creates a representation of the handle.
        /// </summary>
        /// <param name="handle">The handle to wrap.</param>
        /// <param name="ownsHandle">Whether this wrapper owns the handle (requiring it to be closed when this object is disposed).</param>
        private ProcessSafeHandle(IntPtr handle, bool ownsHandle) : base(ownsHandle)
        {
            // The handle is stored without checks; ownsHandle decides whether ReleaseHandle closes
            // it.
            SetHandle(handle);
        }

        /// <summary>
        /// Runs only for an owned handle that is not zero or -1, as the base class rules require.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NativeMethods.CloseHandle(handle);
        }
    }
}
