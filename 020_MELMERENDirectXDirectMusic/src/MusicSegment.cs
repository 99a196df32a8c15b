namespace MELMEREN.DirectX.DirectMusic
{
   using System;
   using System.Runtime.InteropServices;
   using System.Windows.Forms;
   using Microsoft.DirectX;

   /// <summary>
   ///    Represents a segment of music. A segment may refer to a piece of MIDI music,
   ///    digital audio, or other resource.
   /// </summary>
   public partial class MusicSegment : DisposableObject, ICloneable
   {
      /// <summary>
      /// Raw COM interface pointer to the native segment; it is released through UnmanagedFree,
      /// never by the garbage collector.
      /// </summary>
      unsafe IDirectMusicSegment8 *		segment;
	
      /// <summary>
      /// Unmanaged buffer paired with its byte length and a descriptor pointer; all three are freed
      /// with the segment.
      /// </summary>
      nint								mem;
      int								memLen;
      nint								memDesc;

      void DoDispose()
      {
         // Guards against a second Dispose call releasing the native segment twice.
         if (!IsDisposed)
         {
            UnmanagedFree();
         }
      }

      #region ICloneable Members

		/// <summary>
		/// Returns a copy of the music segment, without automatically downloading instruments.
		/// </summary>
		/// <returns>The cloned music seagment.</returns>
		public virtual object Clone()
		{
			// Bar 0 starts the clone from the beginning of the segment.
			return this.Clone(0);
		}

      #endregion

      /// <summary>
      /// Creates a clone of this music segment.
      /// </summary>
      /// <param name="start">The bar at which to start playing (zero indexed).</param>
      /// <returns>The cloned music seagment.</returns>
		public MusicSegment Clone(int start)
      {
         // The second argument is passed as 0, so a clone never downloads instruments by default.
         return this.Clone(start, 0);
      }

      /// <summary>
      /// Plays the segment of music.
      /// </summary>
      /// <returns>A state that allows for the sound to be stopped, scheduled and unloaded from memory.</returns>
      public MusicSegmentState Play()
      {
         // Null asks the overload for its default playback settings.
         return this.Play(null);
      }

      /// <summary>
      /// Frees up all unmanaged resources (releases the object's segment and frees the tempory file as well).
      /// The other resources should get released when the object gets distroyed.
      /// </summary>
      /// <param name="disposing">Tells whether this method is called from Dispose or the destructor.</param>
      protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
      {
         // Managed cleanup runs only on an explicit Dispose; the finalizer path frees native
         // memory alone, because other managed objects may already be finalized.
         if (disposing)
         {
            try
            {
               DoDispose();
            }
            finally
            {
               // Sits in finally so the base state is still marked disposed when freeing throws.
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
