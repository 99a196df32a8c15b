using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Helpers for forms and controls: visibility on the screen, flat image buttons with
	/// tooltips, calls on the user-interface thread and bringing a window to the front.
	/// </summary>
	public static class XFormUtility
	{
		#region Win32

		private const int SYSRGN = 4;
		private const int SW_RESTORE = 9;

		[DllImport(MELMEREN.Win32.DllImport.User32)]
		private static extern IntPtr GetDC(IntPtr hWnd);

		[DllImport(MELMEREN.Win32.DllImport.User32)]
		private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		[DllImport(MELMEREN.Win32.DllImport.Gdi32)]
		private static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);

		[DllImport(MELMEREN.Win32.DllImport.Gdi32)]
		private static extern int GetRandomRgn(IntPtr hDC, IntPtr hRgn, int which);

		[DllImport(MELMEREN.Win32.DllImport.Gdi32)]
		private static extern bool DeleteObject(IntPtr hObject);

		[DllImport(MELMEREN.Win32.DllImport.User32)]
		private static extern bool IsIconic(IntPtr hWnd);

		[DllImport(MELMEREN.Win32.DllImport.User32)]
		private static extern bool ShowWindow(IntPtr hWnd, int command);

		[DllImport(MELMEREN.Win32.DllImport.User32)]
		private static extern bool SetForegroundWindow(IntPtr hWnd);

		private static readonly bool hasUser32 = Environment.OSVersion.Platform == PlatformID.Win32NT;

		#endregion

		#region Visibility

		/// <summary>
		/// The part of the client area of <paramref name="control"/> that can be seen on the
		/// screen, in screen coordinates; empty when the control is hidden, has no window or its
		/// form is minimised. The caller disposes the region.
		/// </summary>
		public static Region GetVisibleRegion(Control control)
		{
			if (control == null)
				throw new ArgumentNullException("control");
			Region region = new Region();
			region.MakeEmpty();
			if (control.IsDisposed || !control.IsHandleCreated || !control.Visible)
				return region;
			Form form = control.FindForm();
			if (form != null && form.WindowState == FormWindowState.Minimized)
				return region;

			if (hasUser32)
			{
				// The system region also leaves out what other windows cover.
				IntPtr dc = GetDC(control.Handle);
				IntPtr rgn = CreateRectRgn(0, 0, 0, 0);
				try
				{
					if (GetRandomRgn(dc, rgn, SYSRGN) == 1)
					{
						region.Dispose();
						return Region.FromHrgn(rgn);
					}
				}
				finally
				{
					DeleteObject(rgn);
					ReleaseDC(control.Handle, dc);
				}
			}

			// The client area clipped by the client areas of all parents and by the screens.
			Rectangle visible = control.RectangleToScreen(control.ClientRectangle);
			for (Control parent = control.Parent; parent != null; parent = parent.Parent)
			{
				if (!parent.Visible)
					return region;
				visible.Intersect(parent.RectangleToScreen(parent.ClientRectangle));
			}
			visible.Intersect(SystemInformation.VirtualScreen);
			if (!visible.IsEmpty)
				region.Union(visible);
			return region;
		}

		#endregion

		#region Buttons and tooltips

		/// <summary>
		/// Makes <paramref name="button"/> a flat button, which shows a border only while the mouse
		/// is over it, and returns the button to use from then on. With
		/// <paramref name="showText"/> the button shows <paramref name="text"/>; otherwise the
		/// text only names the button for accessibility.
		/// <paramref name="toolTipShown"/> tells the caller whether the text can already be seen,
		/// so that no tooltip is needed.
		/// </summary>
		public static ButtonBase CreateFlatButton(ButtonBase button, bool showText, string text, ref bool toolTipShown)
		{
			if (button == null)
				throw new ArgumentNullException("button");
			button.FlatStyle = FlatStyle.Flat;
			button.FlatAppearance.BorderSize = 0;
			button.FlatAppearance.MouseOverBackColor = SystemColors.ControlLight;
			button.FlatAppearance.MouseDownBackColor = SystemColors.ControlDark;
			button.AccessibleName = text;
			button.Text = showText ? text : string.Empty;
			toolTipShown = showText && text != null && text.Length != 0;
			return button;
		}

		/// <summary>
		/// Creates the tooltip component that <see cref="SetToolTipControl"/> works with; it shows
		/// tips also while its form is inactive.
		/// </summary>
		public static IComponent CreateToolTipControl()
		{
			ToolTip toolTip = new ToolTip();
			toolTip.ShowAlways = true;
			return toolTip;
		}

		/// <summary>
		/// Sets the tip <paramref name="toolTip"/> shows for <paramref name="control"/>. Besides
		/// <see cref="ToolTip"/>, any component with a SetToolTip(Control, string) method works.
		/// </summary>
		public static void SetToolTipControl(IComponent toolTip, Control control, string text)
		{
			if (toolTip == null)
				throw new ArgumentNullException("toolTip");
			if (control == null)
				throw new ArgumentNullException("control");
			ToolTip standard = toolTip as ToolTip;
			if (standard != null)
			{
				standard.SetToolTip(control, text);
				return;
			}
			MethodInfo setToolTip = toolTip.GetType().GetMethod("SetToolTip", new Type[] { typeof(Control), typeof(string) });
			if (setToolTip == null)
				throw new ArgumentException(toolTip.GetType().FullName, "toolTip");
			setToolTip.Invoke(toolTip, new object[] { control, text });
		}

		#endregion

		#region Threads and windows

		/// <summary>
		/// Calls <paramref name="method"/> on the user-interface thread, the thread of the first
		/// open form, and returns its result. Without open forms, or on that thread, the method
		/// is called directly. Exceptions reach the caller unwrapped.
		/// </summary>
		public static object Invoke(Delegate method)
		{
			if (method == null)
				throw new ArgumentNullException("method");
			Form target = null;
			try
			{
				foreach (Form form in Application.OpenForms)
				{
					if (!form.IsDisposed && form.IsHandleCreated)
					{
						target = form;
						break;
					}
				}
			}
			catch (InvalidOperationException)
			{
				// The collection changed while it was read; the call then runs here.
				target = null;
			}
			if (target != null && target.InvokeRequired)
				return target.Invoke(method);
			try
			{
				return method.DynamicInvoke(null);
			}
			catch (TargetInvocationException ex)
			{
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
				throw;
			}
		}

		/// <summary>
		/// Restores the window <paramref name="handle"/> if it is minimised and brings it to the
		/// front. A window of another application needs Win32; a form of this one is shown
		/// through Windows Forms.
		/// </summary>
		public static void ShowAppWindow(IntPtr handle)
		{
			if (handle == IntPtr.Zero)
				throw new ArgumentNullException("handle");
			Form form = Control.FromHandle(handle) as Form;
			if (form != null)
			{
				if (form.WindowState == FormWindowState.Minimized)
					form.WindowState = FormWindowState.Normal;
				form.Show();
				form.Activate();
				return;
			}
			if (hasUser32)
			{
				if (IsIconic(handle))
					ShowWindow(handle, SW_RESTORE);
				SetForegroundWindow(handle);
			}
		}

		#endregion
	}
}
