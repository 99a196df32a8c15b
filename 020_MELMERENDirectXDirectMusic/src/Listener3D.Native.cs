namespace MELMEREN.DirectX.DirectMusic
{
   using System;

   public partial class Listener3D
   {
      /// <summary>
      /// Wraps the engine's listener; the wrapper takes over its reference.
      /// </summary>
      internal unsafe Listener3D(IDirectSound3DListener *listener)
      {
         if (listener == null)
         {
            throw new ArgumentNullException("listener");
         }
         this.listener = listener;
      }

      unsafe IDirectSound3DListener *Native
      {
         get
         {
            if (this.listener == null)
            {
               throw new ObjectDisposedException(GetType().Name);
            }
            return this.listener;
         }
      }

      unsafe void SetPosition(float x, float y, float z)
      {
         IDirectSound3DListener *l = this.Native;
         l->PositionX = x;
         l->PositionY = y;
         l->PositionZ = z;
      }

      unsafe void SetVelocity(float x, float y, float z)
      {
         IDirectSound3DListener *l = this.Native;
         l->VelocityX = x;
         l->VelocityY = y;
         l->VelocityZ = z;
      }

      /// <summary>
      /// Sets the front and top vectors of the listener; they must be non-zero and not parallel.
      /// </summary>
      public unsafe void SetOrientation(float frontX, float frontY, float frontZ, float topX, float topY, float topZ)
      {
         float cx = frontY * topZ - frontZ * topY;
         float cy = frontZ * topX - frontX * topZ;
         float cz = frontX * topY - frontY * topX;
         if (cx == 0 && cy == 0 && cz == 0)
         {
            throw new ArgumentException("The front and top vectors must be non-zero and not parallel.");
         }
         IDirectSound3DListener *l = this.Native;
         l->FrontX = frontX;
         l->FrontY = frontY;
         l->FrontZ = frontZ;
         l->TopX = topX;
         l->TopY = topY;
         l->TopZ = topZ;
      }

      /// <summary>
      /// Ends the deferred mode started by <see cref="Audio.BeginDeferredSettings"/>: the settings
      /// made since then count as applied.
      /// </summary>
      public unsafe void CommitDeferredSettings()
      {
         this.Native->Deferred = false;
      }

      unsafe void UnmanagedFree()
      {
         if (this.listener != null)
         {
            DirectMusicEngine.Release(this.listener);
            this.listener = null;
         }
      }
   }
}
