namespace MELMEREN.DirectX.DirectMusic
{
	using System.Runtime.InteropServices;
	using Microsoft.DirectX;

	/// <summary>
	/// Controls the 3-D audio settings of a sound buffer's underlying Microsoft DirectSound audio path.
	/// </summary>
	public partial class Listener3D : DisposableObject
	{
      /// <summary>
      /// Native listener interface, shared by every 3-D path under the same primary buffer; it is
      /// released in UnmanagedFree.
      /// </summary>
      internal unsafe IDirectSound3DListener*	listener;

      void DoDispose()
      {
         // Guards repeated Dispose calls so the listener is released once.
         if (!this.IsDisposed)
         {
            UnmanagedFree();
         }
      }

      /// <summary>
      /// Sets the position of the listener.
      /// </summary>
      public Vector3 Position
      {
         set
         {
            // Must share units with AudioPath3D positions, since attenuation depends on the
            // distance between them.
            SetPosition(value.X, value.Y, value.Z);
         }
      }

      /// <summary>
      /// Sets the velocity of the listener in world space. This velocity is a component of
      /// the Doppler calculation and is used only to convey the impression of
      /// movement. It does not affect the listener's position.
      /// </summary>
      public Vector3 Velocity
      {
         set
         {
            // Used only for Doppler; it never moves the listener, so Position must be updated
            // separately.
            SetVelocity(value.X, value.Y, value.Z);
         }
      }

      /// <summary>
      /// Sets the position and orientation of the listener in right-hand Cartesian world space.
      /// </summary>
      /// <param name="front">A Vector3 representing the x, y, z components of the front-orientation vector.</param>
      /// <param name="top">A Vector3 representing the x, y, z components of the top-orientation vector.</param>
      public void SetOrientation(Vector3 front, Vector3 top)
      {
         // Front and top must be non-zero and not parallel, or no orientation can be derived from
         // them.
         SetOrientation(front.X, front.Y, front.Z, top.X, top.Y, top.Z);
      }

      /// <summary>
      /// Frees up all unmanaged resources.
      /// </summary>
      /// <param name="disposing">Tells whether this method is called from Dispose or the destructor.</param>
      protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
      {
         // Managed cleanup runs only on an explicit Dispose; during finalization other objects may
         // already be gone.
         if (disposing)
         {
            try
            {
               DoDispose();
            }
            finally
            {
               // In finally so the base class always finishes even when the native release fails.
               base.Dispose(true);
            }
         }
         else
         {
            try
            {
               UnmanagedFree();
            }

            finally
            {
               base.Dispose(false);
            }
         }
      }
	}
}
