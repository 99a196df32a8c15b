/*
 * Hooks a Form's window procedure through a NativeWindow so that when the form is hidden or closed
 * while in the foreground, the foreground moves to its owner window. The constructor subscribes to
 * HandleCreated, Closed and Disposed. It attaches at once if the handle already exists, and
 * attaches again on each HandleCreated, since a form may recreate its handle. On Disposed it
 * releases the handle and removes all three handlers.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Security.Permissions;

namespace MELMEREN.Windows.Forms
{
	internal class FixSubclassing: NativeWindow
	{
		public FixSubclassing(Form form)
		{
			if (form == null)
				throw new ArgumentNullException("form");
			form.HandleCreated += new EventHandler(form_HandleCreated);
			form.Closed += new EventHandler(form_Closed);
			form.Disposed += new EventHandler(form_Disposed);
			if (form.IsHandleCreated)
				AssignHandle(form.Handle);
		}


		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[SecurityPermission(SecurityAction.LinkDemand)]
		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case Win32.NativeMethods.WM_SHOWWINDOW:
				{
					// In WM_SHOWWINDOW, a zero WParam means the window is being hidden and a zero
					// LParam means a ShowWindow call caused it. Only if this window is the
					// foreground one is its owner, read through GWL_HWNDPARENT, brought forward.
					if (m.WParam == IntPtr.Zero &&
						m.LParam == IntPtr.Zero &&
						Win32.NativeMethods.GetForegroundWindow() == m.HWnd)
					{
						IntPtr hwndOwner = (IntPtr)Win32.NativeMethods.GetWindowLong(
							new System.Runtime.InteropServices.HandleRef(null, m.HWnd), 
							(int)Win32.NativeMethods.GWL.HWNDPARENT);
						if (hwndOwner != IntPtr.Zero)
							Win32.NativeMethods.SetForegroundWindow(
								new System.Runtime.InteropServices.HandleRef(null, hwndOwner));
					}
					// The message still gets its default handling after the owner has been
					// activated.
					base.WndProc(ref m);
					break;
				}
				default:
					// Mono hands each message to every window on the handle, the form's own first;
					// the default procedure run again would, e.g., take the frame off the client
					// area twice.
					if (Win32.NativeMethods.IsWin32)
						base.WndProc(ref m);
					break;
			}
		}

		private void form_HandleCreated(object sender, EventArgs e)
		{
			Form form = (Form)sender;
			AssignHandle(form.Handle);
		}

		private void form_Closed(object sender, EventArgs e)
		{
			Form form = (Form)sender;
			if (form.IsHandleCreated)
			{
				IntPtr hwnd = form.Handle;
				// Same hand-off as the hide case, done on Closed while the handle still exists. It
				// does nothing if the handle was never created or another window is in the
				// foreground.
				if (hwnd == Win32.NativeMethods.GetForegroundWindow())
				{
					IntPtr hwndOwner = (IntPtr)Win32.NativeMethods.GetWindowLong(
						new System.Runtime.InteropServices.HandleRef(form, hwnd), 
						(int)Win32.NativeMethods.GWL.HWNDPARENT);
					if (hwndOwner != IntPtr.Zero)
						Win32.NativeMethods.SetForegroundWindow(
							new System.Runtime.InteropServices.HandleRef(null, hwndOwner));
				}
			}
		}

		private void form_Disposed(object sender, EventArgs e)
		{
			// The window procedure is detached before the handlers are removed. Each removal
			// builds a new delegate for the same method, which matches and removes the one added
			// in the constructor.
			ReleaseHandle();
			Form form = (Form)sender;
			form.HandleCreated -= new EventHandler(form_HandleCreated);
			form.Closed -= new EventHandler(form_Closed);
			form.Disposed -= new EventHandler(form_Disposed);
		}

	}
}
