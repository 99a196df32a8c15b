namespace MELMEREN.DirectX.DirectMusic
{
   /// <summary>
   /// Specifies the types of audio paths for IDirectMusicPerformance8::CreateStandardAudioPath.
   /// </summary>
   public enum AudioPathType
   {
      /// <summary>
      /// Creates an AudioPathStereoWithReverb.
      /// </summary>
      SharedStereoPlusReverb	= 1,
      /// <summary>
      /// Creates an AudioPathStereo.
      /// </summary>
      DynamicStereo			= 8,
      /// <summary>
      /// Creates an AudioPathMono.
      /// </summary>
      DynamicMono				= 7,
      /// <summary>
      /// Creates an AudioPath3D.
      /// </summary>
      Dynamic3D				= 6
   }
}
