namespace MELMEREN.DirectX.DirectMusic
{
   using System.Runtime.InteropServices;

   /// <summary>
   /// Manages an instance of a MusicSegment and allows the specification of various options
   /// to control its playback, as well as monitoring of playback progress.
   /// </summary>
   public partial class MusicSegmentState : DisposableObject
   {
      MusicSegment						segment;
      /// <summary>
      /// Native segment-state pointer; it is released independently of the MusicSegment it plays.
      /// </summary>
      unsafe IDirectMusicSegmentState8 *state;

      void DoDispose()
      {
         if (!IsDisposed)
         {
            // Dropping the managed reference lets the segment be collected even if callers keep
            // this state object alive.
            this.segment = null;

            UnmanagedFree();
         }
      }

      /// <summary>
      /// Retrieves the MusicSegment associated with this object.
      /// </summary>
      public MusicSegment MusicSegment
      {
         get
         {
            return segment;
         }
      }

      /// <summary>
      /// Frees up all unmanaged resources.
      /// </summary>
      /// <param name="disposing">Tells whether this method is called from Dispose or the destructor.</param>
      protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
      {
         // The finalizer branch skips DoDispose so it never touches the managed segment field,
         // which may already be finalized.
         if (disposing)
         {
            try
            {
               DoDispose();
            }
            finally
            {
               // Runs in finally so the object is marked disposed even when unmanaged release
               // fails.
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
