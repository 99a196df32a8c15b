namespace MELMEREN.DirectX.DirectMusic
{
   using System.Runtime.InteropServices;
   using Microsoft.DirectX;

   /// <summary>
   /// Represents an audio path that provides 3-D audio processing.
   /// </summary>
   public partial class AudioPath3D : AudioPath
   {
      /// <summary>
      /// 3-D interface of the path buffer; it needs its own release apart from the base buffer
      /// pointer.
      /// </summary>
      unsafe IDirectSound3DBuffer			*buffer3d;

      void DoDispose()
      {
         // Skipping when already disposed keeps the 3-D buffer from being released twice; the base
         // class frees its own pointers separately.
         if (!IsDisposed)
         {
            UnmanagedFree();
         }
      }

      /// <summary>
      /// Constructs a dynamic 3D audio path and initializes it with 128 channels and enables it.
      /// </summary>
      public AudioPath3D() : base(AudioPathType.Dynamic3D, 128, true)
      {
      }

      /// <summary>
      /// Constructs a dynamic 3-D audio path.
      /// </summary>
      /// <param name="channelCount">
      /// Specifies the number of PChannels to allocate to the new audio path.
      /// </param>
      /// <param name="enabled">Specifies whether to add this audio path to the audio engine.</param>
      public AudioPath3D(int channelCount, [MarshalAs(UnmanagedType.U1)] bool enabled) : 
         base(AudioPathType.Dynamic3D, channelCount, enabled)
      {
      }


      /// <summary>
		/// Sets the orientation of the sound cone.
		/// </summary>
		/// <remarks>
		/// <para>
		/// The <i>x</i>, <i>y</i> and <i>z</i> parameters specify a vector pointing in the
		/// direction in which the sound is projected. The default value is (0, 0, 1). The
		/// vector need not be normalized (that is, have unit length) because normalization
		/// is performed internally. The vector (0, 0, 0) is invalid, and passing it will
		/// cause an error.
		/// </para>
		/// <para>
		/// This method has no effect if the cone angles are at their default values of 0 and
		/// 360 degrees, because then the volume and filters are unaffected by the cone
		/// orientation.
		/// </para>
		/// </remarks>
		public Vector3 ConeOrientation
		{
			set
			{
            // Locks on this instance, so a cone change never overlaps another lock(this) section
            // on the same path; Position and Velocity take no lock.
            lock (this)
            {
               // A zero vector is rejected by the native call, so callers must pass a non-zero
               // direction such as (0, 0, 1).
               this.SetConeOrientation(value.X, value.Y, value.Z);
            }
			}
		}

		/// <summary>
		/// Sets the position of the audio path.
		/// </summary>
		public Vector3 Position
		{
			set
			{
				// Coordinates must use the same units as the listener for distance attenuation to
				// be consistent.
				this.SetPosition(value.X, value.Y, value.Z);
			}
		}

		/// <summary>
		/// Sets the velocity of the audio path.  Use this method to communicate
		/// to the audio engine the audio path's velocity in world space.  This information
		/// for the audio path is used in combination with the information set with
		/// IDirectSound3DListener::SetVelocity; it is therefore imperative that you use the
		/// same units of measure in all calls to those methods.
		/// </summary>
		/// <remarks>
		/// This method does not change the position of the audio path; the position is
		/// supposed to be calculated by the application from the velocity and the elapsed
		/// time.  Therefore, when this method is called, there must be no special handling
		/// for Doppler effects when the position subsequently changes as a result of calling
		/// IDirectSound3DBuffer::SetPosition.  The
		/// application is responsible for ensuring that the position change and resulting
		/// audible effect sound the way it wants.
		/// </remarks>
		public Vector3 Velocity
		{
			set
			{
				// Velocity feeds only the Doppler shift; the position must still be moved by the
				// caller each frame, e.g. 2 units/s for 0.5 s means 1 unit along the axis.
				this.SetVelocity(value.X, value.Y, value.Z);
			}
		}

      /// <summary>
      /// Frees up all unmanaged resources.
      /// </summary>
      /// <param name="disposing">Tells whether this method is called from Dispose or the destructor.</param>
      protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
      {
         // The finalizer branch frees native memory directly and leaves managed state untouched.
         if (disposing)
         {
            try
            {
               DoDispose();
            }
            finally
            {
               // The finally keeps the base path cleanup running even if releasing the 3-D buffer
               // throws.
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
