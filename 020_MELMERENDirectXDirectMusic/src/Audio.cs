namespace MELMEREN.DirectX.DirectMusic
{
   using System;
   using System.Windows.Forms;

   /// <summary>
   /// The audio engine: a performance with its default audio path and the 3D listener. It must be
   /// initialized before segments are played or audio paths made.
   /// </summary>
   public static class Audio
   {
      /// <summary>
      /// The loudest volume of a buffer, in hundredths of a decibel (no attenuation).
      /// </summary>
      public const int VolumeMax = 0;

      static readonly object syncRoot = new object();
      static bool initialized;
      static Listener3D listener3D;

      /// <summary>
      /// True between <see cref="Initialize()"/> and <see cref="ShutDown"/>.
      /// </summary>
      public static bool IsInitialized
      {
         get { lock (syncRoot) { return initialized; } }
      }

      /// <summary>
      /// The listener of the 3D sound, or null when the engine is not initialized.
      /// </summary>
      public static Listener3D Listener3D
      {
         get { lock (syncRoot) { return listener3D; } }
      }

      /// <summary>
      /// Initializes the engine without a window of its own.
      /// </summary>
      public static void Initialize()
      {
         Initialize(null);
      }

      /// <summary>
      /// Initializes the engine for the given window; a second call does nothing.
      /// </summary>
      public static unsafe void Initialize(IWin32Window window)
      {
         lock (syncRoot)
         {
            if (initialized)
            {
               return;
            }
            listener3D = new Listener3D(DirectMusicEngine.GetListener());
            initialized = true;
         }
      }

      /// <summary>
      /// Releases the listener and closes the engine.
      /// </summary>
      public static void ShutDown()
      {
         lock (syncRoot)
         {
            if (!initialized)
            {
               return;
            }
            listener3D.Dispose();
            listener3D = null;
            initialized = false;
         }
      }

      /// <summary>
      /// Starts collecting listener settings; <see cref="MELMEREN.DirectX.DirectMusic.Listener3D.CommitDeferredSettings"/>
      /// applies them, <see cref="EndDeferredSettings"/> stops collecting.
      /// </summary>
      public static unsafe void BeginDeferredSettings()
      {
         lock (syncRoot)
         {
            if (listener3D != null && listener3D.listener != null)
            {
               listener3D.listener->Deferred = true;
            }
         }
      }

      /// <summary>
      /// Ends collecting listener settings; later settings apply at once.
      /// </summary>
      public static unsafe void EndDeferredSettings()
      {
         lock (syncRoot)
         {
            if (listener3D != null && listener3D.listener != null)
            {
               listener3D.listener->Deferred = false;
            }
         }
      }
   }
}
