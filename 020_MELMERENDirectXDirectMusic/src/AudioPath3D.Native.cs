namespace MELMEREN.DirectX.DirectMusic
{
   using System;

   public partial class AudioPath3D
   {
      /// <summary>
      /// The 3D buffer of the path, fetched from the path on first use.
      /// </summary>
      unsafe IDirectSound3DBuffer *Buffer3D
      {
         get
         {
            if (this.path == null)
            {
               throw new ObjectDisposedException(GetType().Name);
            }
            if (this.buffer3d == null)
            {
               this.buffer3d = DirectMusicEngine.Get3DBuffer(this.path);
            }
            return this.buffer3d;
         }
      }

      unsafe void SetConeOrientation(float x, float y, float z)
      {
         if (x == 0 && y == 0 && z == 0)
         {
            throw new ArgumentException("The cone orientation must not be a zero vector.");
         }
         IDirectSound3DBuffer *b = this.Buffer3D;
         b->ConeX = x;
         b->ConeY = y;
         b->ConeZ = z;
      }

      unsafe void SetPosition(float x, float y, float z)
      {
         IDirectSound3DBuffer *b = this.Buffer3D;
         b->PositionX = x;
         b->PositionY = y;
         b->PositionZ = z;
      }

      unsafe void SetVelocity(float x, float y, float z)
      {
         IDirectSound3DBuffer *b = this.Buffer3D;
         b->VelocityX = x;
         b->VelocityY = y;
         b->VelocityZ = z;
      }

      /// <summary>
      /// Releases the 3D buffer; the base class releases the path and its output buffer.
      /// </summary>
      unsafe void UnmanagedFree()
      {
         if (this.buffer3d != null)
         {
            DirectMusicEngine.Release(this.buffer3d);
            this.buffer3d = null;
         }
      }
   }
}
