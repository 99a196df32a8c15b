namespace MELMEREN.DirectX.DirectMusic
{
   using System;
   using System.ComponentModel;
   using System.Diagnostics;
   using System.Windows.Forms;

   /// <summary>
   /// Retrieves the handle of a window in a thread-safe manner.
   /// </summary>
   internal class SafeHandleRetriever
   {
      ISynchronizeInvoke invoker;
      IWin32Window window;

      private delegate object GetDelegate();

      public SafeHandleRetriever(ISynchronizeInvoke invoker, IWin32Window window)
      {
			// Window is required; invoker may be null, in which case the handle is always read
			// directly.
			Debug.Assert(window != null);

	      this.invoker = invoker;
	      this.window = window;
      }

      /// <summary>
      /// A Control serves as both the invoker and the window.
      /// </summary>
      public SafeHandleRetriever(Control control) : this(control, control)
      {
      }

      public nint Handle
      {
         get
         {
            nint handle;

            // If we have an invoker and we actually require it, use Invoke
            // to get the actual value.
            if (invoker != null && invoker.InvokeRequired)
            {
               // Reading a Control handle off its owning thread is not allowed, so the read is
               // marshalled and blocks until the UI thread answers.
               handle = (nint)invoker.Invoke(new GetDelegate(Get), null);
            }

            // Otherwise, just use the value directly
            else
            {
               // Also taken when invoker is null, which assumes the caller is already on the right
               // thread.
               handle = window.Handle;
            }

	         // And return the value.

	         return handle;
         }
      }

      /// <summary>
      /// Returns object because the delegate passed to Invoke is typed that way; the caller unboxes
      /// it to nint.
      /// </summary>
      private object Get()
      {
	      // Return window's handle

	      return window.Handle;
      }
   }
}
