namespace MELMEREN.DirectX.DirectMusic
{
   using System.Runtime.InteropServices;

   /// <summary>
   /// Represents a 2-channel audio path with reverberation provided
   /// by a shared reverb audio path with primary focus.
   /// </summary>
   public class AudioPathStereoWithReverb : AudioPathStereo
   {
      /// <summary>
      /// Constructs a shared stereo audio path and initializes it with 128 channels and enables it.
      /// </summary>
      public AudioPathStereoWithReverb() : base(AudioPathType.SharedStereoPlusReverb, 128, true)
      {
      }

      /// <summary>
      /// Constructs a shared stereo audio path.
      /// </summary>
      /// <param name="channelCount">Specifies the number of PChannels to allocate to the new audio path.</param>
      /// <param name="enabled">Specifies whether to add this audio path to the audio engine.</param>
      public AudioPathStereoWithReverb(int channelCount, [MarshalAs(UnmanagedType.U1)] bool enabled) : 
         base(AudioPathType.SharedStereoPlusReverb, channelCount, enabled)
      {
      }

      /// <summary>
      /// Initializes a newly created stereo audio path with reverb.
      /// </summary>
      /// <param name="path">The audio path to use.</param>
      /// <param name="enabled">Specifies whether to add this audio path to the audio engine.</param>
      protected internal unsafe AudioPathStereoWithReverb(IDirectMusicAudioPath *path, [MarshalAs(UnmanagedType.U1)] bool enabled) : base(path, enabled)
      {
      }
   }
}
