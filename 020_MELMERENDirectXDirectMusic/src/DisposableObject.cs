/*
 * Tracks disposal with one flag: public Dispose and virtual Dispose(bool) both end by setting it,
 * and IsDisposed reports it.
 */
using System;
using System.Runtime.InteropServices;

namespace MELMEREN.DirectX.DirectMusic

{
    public class DisposableObject : IDisposable
    {
        bool disposed;

        public DisposableObject()
        {
            disposed = false;
        }

        /// <summary>
        /// Only forwards to the unmanaged step, so either disposing value sets the flag.
        /// </summary>
        void DisposeManaged()
        {
            DisposeUnmanaged();
        }

        void DisposeUnmanaged()
        {
            disposed = true;
        }

        public bool IsDisposed
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return disposed;
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DisposeManaged();
            }
            else
            {
                DisposeUnmanaged();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Stops the garbage collector from finalizing this object after explicit disposal.
            GC.SuppressFinalize(this);
        }
    }
}
