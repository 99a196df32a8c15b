namespace MELMEREN.DirectX.DirectMusic
{
   using System;
   using System.IO;
   using System.Runtime.InteropServices;

   public partial class MusicSegment
   {
      /// <summary>
      /// Loads a segment from a sound file (a .wav, .mid or .sgt file).
      /// </summary>
      public MusicSegment(string fileName)
      {
         if (fileName == null)
         {
            throw new ArgumentNullException("fileName");
         }
         this.Load(File.ReadAllBytes(fileName));
      }

      /// <summary>
      /// Loads a segment from a manifest resource of the assembly of <paramref name="type"/>.
      /// </summary>
      public MusicSegment(Type type, string resource)
      {
         if (type == null)
         {
            throw new ArgumentNullException("type");
         }
         using (Stream stream = type.Assembly.GetManifestResourceStream(resource))
         {
            if (stream == null)
            {
               throw new FileNotFoundException(resource);
            }
            byte[] data = new byte[stream.Length];
            int read = 0;
            while (read < data.Length)
            {
               int n = stream.Read(data, read, data.Length - read);
               if (n <= 0)
               {
                  throw new EndOfStreamException(resource);
               }
               read += n;
            }
            this.Load(data);
         }
      }

      unsafe MusicSegment(IDirectMusicSegment8 *segment)
      {
         this.segment = segment;
      }

      /// <summary>
      /// Copies the data into unmanaged memory the engine's loader reads from, and loads it.
      /// </summary>
      unsafe void Load(byte[] data)
      {
         this.memLen = data.Length;
         this.mem = Marshal.AllocHGlobal(Math.Max(data.Length, 1));
         Marshal.Copy(data, 0, this.mem, data.Length);
         this.segment = DirectMusicEngine.LoadSegment(this.mem, this.memLen);
      }

      /// <summary>
      /// Creates a clone of this music segment.
      /// </summary>
      /// <param name="start">The bar at which to start playing (zero indexed).</param>
      /// <param name="end">The bar at which to stop playing; 0 plays to the end.</param>
      public unsafe MusicSegment Clone(int start, int end)
      {
         if (this.segment == null)
         {
            throw new ObjectDisposedException(GetType().Name);
         }
         return new MusicSegment(DirectMusicEngine.CloneSegment(this.segment, start, end));
      }

      /// <summary>
      /// Plays the segment on the given audio path, or on the default path when it is null.
      /// </summary>
      /// <exception cref="InvalidOperationException">The audio engine is not initialized.</exception>
      public unsafe MusicSegmentState Play(AudioPath path)
      {
         if (this.segment == null)
         {
            throw new ObjectDisposedException(GetType().Name);
         }
         if (!Audio.IsInitialized)
         {
            throw new InvalidOperationException("Audio is not initialized.");
         }
         IDirectMusicSegmentState8 *state = DirectMusicEngine.PlaySegment(this.segment, path == null ? null : path.path);
         return new MusicSegmentState(this, state);
      }

      /// <summary>
      /// Releases the segment and the memory it was loaded from.
      /// </summary>
      unsafe void UnmanagedFree()
      {
         if (this.segment != null)
         {
            DirectMusicEngine.Release(this.segment);
            this.segment = null;
         }
         if (this.mem != 0)
         {
            Marshal.FreeHGlobal(this.mem);
            this.mem = 0;
            this.memLen = 0;
         }
      }
   }
}
