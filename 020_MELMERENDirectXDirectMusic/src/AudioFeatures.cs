namespace MELMEREN.DirectX.DirectMusic
{
   using System;

   /// <summary>
   /// Specifies additional features (位治 settings) to enable when calling the Performance's initialization method.
   /// </summary>
   [Flags]
   public enum AudioFeatures
   {
      /// <summary>
      /// Allow Microsoft DirectSound-based hardware 3-D support, such as environmental modeling.
      /// </summary>
      Eax = 4,
      
      /// <summary>
      /// Enable Microsoft DirectSound buffers for streaming wave support.
      /// </summary>
      Streaming = 16,

      /// <summary>
      /// Enable DirectX Media Object (DMO)-based effects support, such as echo.
      /// </summary>
      DMOs = 8,

      /// <summary>
      /// Enable Microsoft DirectSound buffers to play .wav-based instruments.
      /// All wave instruments (from either the same or different .wav files) must have the same
      /// sample rate and sample depth, which can be set in PerformanceInitParameters
      /// when calling AudioEngine.Initialize.
      /// </summary>
      Buffers = 32,

      /// <summary>
      /// Enable all audio-rendering features. This enables basic 3-D audio;
      /// music, interactivity, and wave playback; and the more advanced features noted here.
      /// </summary>
      All = 63,

      /// <summary>
      /// Enable basic 3-D audio effects.
      /// </summary>
	   Space3D					= 1,

      /// <summary>
      /// Enables EAX capabilities.
      /// </summary>
	   Environment				= 2
   }
}
