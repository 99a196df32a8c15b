namespace MELMEREN.DirectX.DirectMusic
{
   using System.Runtime.InteropServices;

   /// <summary>
   /// Represents an abstract audio path. An audio path can be thought of as a
   /// route that sounds take from their source (a performance channel) to the
   /// final output or "sink."
   /// </summary>
   public abstract partial class AudioPath : DisposableObject
   {
      /// <summary>
      /// Output buffer of the path, kept alongside the path pointer; both are released in
      /// UnmanagedFree.
      /// </summary>
      internal unsafe IDirectSoundBuffer8	*buffer;
      /// <summary>
      /// Reflects the enable flag supplied at construction, which decides whether the path was
      /// added to the audio engine.
      /// </summary>
      internal bool						enabled;
      /// <summary>
      /// Number of PChannels allocated; the parameterless subclass constructors use 128.
      /// </summary>
      internal int						channelCount;
      internal unsafe IDirectMusicAudioPath*path;

      void DoDispose()
      {
         // Prevents a repeated Dispose from releasing the native path and buffer twice.
         if (!IsDisposed)
         {
            UnmanagedFree();
         }
      }

      /// <summary>
      /// Returns true if the audio path is successfully playing, i.e. the engine processes the associated
      /// audio path.
      /// </summary>
		public bool Enabled
		{
			get
			{
				return this.enabled;
			}
		}

      /// <summary>
      /// Returns the number of channels associated with this audio path.
      /// Each channel can be routed to a different PChannel in the Performance
      /// object, and therefore different tools and audio data can be used to play
      /// the audio on each channel.
      /// </summary>
      public int ChannelCount
      {
         get
         {
				return this.channelCount;
         }
      }

      /// <summary>
      /// Frees up all unmanaged resources.
      /// </summary>
      /// <param name="disposing">Tells whether this method is called from Dispose or the destructor.</param>
      protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
      {
         // Only an explicit Dispose reaches DoDispose; the finalizer calls UnmanagedFree directly
         // and still reaches base cleanup through finally.
         if (disposing)
         {
            try
            {
               DoDispose();
            }
            finally
            {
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
