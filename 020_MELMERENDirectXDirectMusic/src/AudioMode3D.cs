namespace MELMEREN.DirectX.DirectMusic
{
   /// <summary>
   /// Represents the render mode used with IDirectSound3DListener::SetMode.
   /// </summary>
   public enum AudioMode3D
   {
      /// <summary>
      /// Renders sound with no attenuation due to distance. (                  ) .
      /// </summary>
      Disable				= 2,
      /// <summary>
      /// Like Normal, but with sound parameters relative to the listener's position and orientation.
      /// </summary>
      HeadRelative		= 1,
      /// <summary>
      /// Implements 3-D audio features with maximum efficiency.
      /// </summary>
      Normal				= 0
   }
}
