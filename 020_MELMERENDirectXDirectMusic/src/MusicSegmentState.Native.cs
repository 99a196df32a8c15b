namespace MELMEREN.DirectX.DirectMusic
{
   using System;

   public partial class MusicSegmentState
   {
      /// <summary>
      /// Wraps the state the engine returned for a playing segment; the wrapper takes over its
      /// reference.
      /// </summary>
      internal unsafe MusicSegmentState(MusicSegment segment, IDirectMusicSegmentState8 *state)
      {
         if (segment == null)
         {
            throw new ArgumentNullException("segment");
         }
         this.segment = segment;
         this.state = state;
      }

      unsafe void UnmanagedFree()
      {
         if (this.state != null)
         {
            DirectMusicEngine.Release(this.state);
            this.state = null;
         }
      }
   }
}
