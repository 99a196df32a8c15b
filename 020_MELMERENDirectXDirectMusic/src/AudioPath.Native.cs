namespace MELMEREN.DirectX.DirectMusic
{
   using System;
   using System.Runtime.InteropServices;

   public abstract partial class AudioPath
   {
      /// <summary>
      /// Creates a standard audio path of the given type with its own output buffer.
      /// </summary>
      /// <param name="type">The kind of path.</param>
      /// <param name="channelCount">Number of PChannels of the path.</param>
      /// <param name="enabled">Whether the path is activated in the engine at once.</param>
      /// <exception cref="InvalidOperationException">The audio engine is not initialized.</exception>
      internal unsafe AudioPath(AudioPathType type, int channelCount, [MarshalAs(UnmanagedType.U1)] bool enabled)
      {
         if (!Audio.IsInitialized)
         {
            throw new InvalidOperationException("Audio is not initialized.");
         }
         this.path = DirectMusicEngine.CreateAudioPath((int)type, channelCount, enabled);
         this.buffer = DirectMusicEngine.GetBuffer(this.path);
         this.channelCount = channelCount;
         this.enabled = enabled;
      }

      /// <summary>
      /// Wraps an audio path the engine already made; the wrapper takes over its reference.
      /// </summary>
      protected internal unsafe AudioPath(IDirectMusicAudioPath *path, [MarshalAs(UnmanagedType.U1)] bool enabled)
      {
         if (path == null)
         {
            throw new ArgumentNullException("path");
         }
         this.path = path;
         this.buffer = DirectMusicEngine.GetBuffer(path);
         this.channelCount = path->ChannelCount;
         this.enabled = enabled;
      }

      /// <summary>
      /// Attenuation of the path's output buffer in hundredths of a decibel, from
      /// <see cref="Audio.VolumeMax"/> (0, no attenuation) down to -10000 (silence).
      /// </summary>
      public unsafe int Volume
      {
         get
         {
            return this.buffer->Volume;
         }
         set
         {
            if (value > Audio.VolumeMax || value < -10000)
            {
               throw new ArgumentOutOfRangeException("value");
            }
            this.buffer->Volume = value;
         }
      }

      /// <summary>
      /// Releases the output buffer and the path.
      /// </summary>
      unsafe void UnmanagedFree()
      {
         if (this.buffer != null)
         {
            DirectMusicEngine.Release(this.buffer);
            this.buffer = null;
         }
         if (this.path != null)
         {
            DirectMusicEngine.Release(this.path);
            this.path = null;
         }
      }
   }
}
