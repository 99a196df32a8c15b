namespace MELMEREN.DirectX.DirectMusic
{
   using System.Runtime.InteropServices;

   /// <summary>
   /// Represents a single-channel audio path with no panning.
   /// </summary>
   public class AudioPathMono : AudioPath
   {
      /// <summary>
      /// Constructs a dynamic mono audio path and initializes it with 128 channels and enables it.
      /// </summary>
      public AudioPathMono() : base(AudioPathType.DynamicMono, 128, true)
      {
      }

      /// <summary>
      /// Constructs a dynamic mono audio path.
      /// </summary>
      /// <param name="channelCount">
      ///Specifies the number of PChannels to allocate to the new audio path.
      /// </param>
      /// <param name="enabled">Specifies whether to add this audio path to the audio engine.</param>
      public AudioPathMono(int channelCount, [MarshalAs(UnmanagedType.U1)] bool enabled) :
         base(AudioPathType.DynamicMono, channelCount, enabled)
      {
      }

      /// <summary>
      /// Initializes a newly created mono audio path with an existing IDirectMusicAudioPath.
      /// </summary>
      /// <param name="path">The audio path to use.</param>
      /// <param name="enabled">Specifies whether to add this audio path to the audio engine.</param>
      protected internal unsafe AudioPathMono(IDirectMusicAudioPath *path, [MarshalAs(UnmanagedType.U1)] bool enabled) : base(path, enabled)
      {
      }
   }
}
