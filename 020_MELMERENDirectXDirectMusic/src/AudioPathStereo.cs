namespace MELMEREN.DirectX.DirectMusic
{
   using System.Runtime.InteropServices;

   /// <summary>
   /// Represents a 2-channel audio path.
   /// </summary>
   public class AudioPathStereo : AudioPath
   {
      /// <summary>
      /// Constructs a dynamic stereo audio path and initializes it with 128 channels and enables it.
      /// </summary>
      public AudioPathStereo() : base(AudioPathType.DynamicStereo, 128, true)
      {
      }

      /// <summary>
      /// Constructs a dynamic stereo audio path.
      /// </summary>
      /// <param name="channelCount">Specifies the number of PChannels to allocate to the new audio path.</param>
      /// <param name="enabled">Specifies whether to add this audio path to the audio engine.</param>
      public AudioPathStereo(int channelCount, [MarshalAs(UnmanagedType.U1)] bool enabled) : 
         base(AudioPathType.DynamicStereo, channelCount, enabled)
      {
      }

      /// <summary>
      /// Initializes a newly created stereo audio path with an existing IDirectMusicAudioPath.
      /// </summary>
      /// <param name="path">The audio path to use.</param>
      /// <param name="enabled">Specifies whether to add this audio path to the audio engine.</param>
      protected internal unsafe AudioPathStereo(IDirectMusicAudioPath *path, [MarshalAs(UnmanagedType.U1)] bool enabled) : base(path, enabled)
      {
      }

      /// <summary>
      /// Constructs and initializes a newly created audio path.
      /// </summary>
      /// <param name="pathType">
      /// Defines the type of audio path to use:
      /// Dynamic mono path, Dynamic stereo path or Shared stereo path with reverb.
      /// </param>
      /// <param name="channelCount">
      /// Specifies the number of PChannels to allocate to the new audio path.
      /// </param>
      /// <param name="enabled">Specifies whether to add this audio path to the audio engine.</param>
      protected internal AudioPathStereo(AudioPathType pathType, int channelCount, [MarshalAs(UnmanagedType.U1)] bool enabled) : base(pathType, channelCount, enabled)
      {
      }
   }
}
