/*
 * Extender that gives controls a tooltip caption and shows it in one of three popup windows shared
 * by every ToolTip instance. SetToolTip stores the caption and hooks the control's events; mouse
 * entry calls ShowToolTip, which arms a shared one-shot timer. When it elapses, the work is posted
 * through BeginInvoke to SetToolTipWindowCaption, which sizes, places and shows the window and may
 * arm an auto-pop timer. The active control, the timers and the shown instance are static, so only
 * one tooltip is live at a time. HideToolTip clears that state under a shared lock, and a mouse
 * press or any move, resize, visibility or parent change of the active control calls it.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Threading;

using MELMEREN.XUtility;
using MELMEREN.Win32;

namespace MELMEREN.Windows.Forms
{
	[ProvideProperty("ToolTip", typeof(Control))]
	public class ToolTip: Component, IExtenderProvider
	{
		/// <summary>
		/// Shared by all instances and created once in the static constructor; ToolTipBaseControl
		/// picks one by this instance's ToolTipType.
		/// </summary>
		private static BallonToolTipWindow ballonToolTipWindow;
		private static ToolTipWindow toolTipWindow;
		private static ImageToolTipWindow imageToolTipWindow;
		private bool shadowEffect = true;
		private bool showAlways = true;

		/// <summary>
		/// One-shot delay before showing. Its Elapsed runs on a thread-pool thread because no
		/// SynchronizingObject is set, which is why the handlers marshal through BeginInvoke.
		/// </summary>
		private static System.Timers.Timer timer;

		/// <summary>
		/// Milliseconds before showing; zero or less shows without a timer.
		/// </summary>
		private int automaticDelay = 250;
		/// <summary>
		/// Milliseconds a shown tooltip stays up; zero or less, including the default -1, leaves it
		/// up until something hides it.
		/// </summary>
		private int autoPopDelay = -1;
		private static System.Timers.Timer timerAutoPopDelay;

		private bool active = true;

		/// <summary>
		/// Control whose tooltip is pending or visible; Deactivate clears it, which turns a later
		/// timer elapse into a no-op.
		/// </summary>
		private static Control activeControl;

		/// <summary>
		/// Instance that scheduled the pending show; the static caption refresh reads the caption
		/// through it.
		/// </summary>
		private static ToolTip firedToolTipShowToolTip;
		private static ToolTip firedToolTipHideToolTip;

		/// <summary>
		/// Instance that last placed the window; mouse-leave consults its tracking mode.
		/// </summary>
		private static ToolTip shownToolTip;

		/// <summary>
		/// Maps each registered control to its non-empty caption.
		/// </summary>
		private Hashtable tools;

		/// <summary>
		/// Text inset inside the plain and image windows: a measured text size of 200x15 becomes a
		/// 206x19 window.
		/// </summary>
		public static readonly Point RenderOffset = new Point(3,2);

		private ToolTipType toolTipType;

		/// <summary>
		/// In tracking mode the window goes to trackingPosition instead of below the cursor, and
		/// mouse enter and leave neither show nor hide it.
		/// </summary>
		private bool trackingActivated = false;
		private Point trackingPosition = Point.Empty;

		public ToolTip(IContainer cont): this()
		{
			if (cont == null)
				throw new ArgumentNullException("cont");

			cont.Add(this);
		}

		/// <summary>
		/// Must subscribe exactly the handlers UnhookControl removes, or a removed control keeps
		/// calling into this instance.
		/// </summary>
		void HookControl(Control control)
		{
			control.MouseLeave += new EventHandler(ControlMouseLeave);
			control.MouseEnter += new EventHandler(ControlMouseEnter);
			control.ParentChanged += new EventHandler(control_ParentChanged);
			control.EnabledChanged += new EventHandler(control_EnabledChanged);
			control.HandleDestroyed += new EventHandler(control_HandleDestroyed);
			control.VisibleChanged += new EventHandler(control_VisibleChanged);
			control.Resize += new EventHandler(control_Resize);
			control.SizeChanged += new EventHandler(control_SizeChanged);
			control.LocationChanged += new EventHandler(control_LocationChanged);
			control.Disposed += new EventHandler(control_Disposed);
			control.Layout += new LayoutEventHandler(control_Layout);
			control.MouseDown += new MouseEventHandler(ControlMouseDown);
		}

		void UnhookControl(Control control)
		{
			control.MouseLeave -= new EventHandler(ControlMouseLeave);
			control.MouseEnter -= new EventHandler(ControlMouseEnter);
			control.MouseDown -= new MouseEventHandler(ControlMouseDown);
			control.EnabledChanged -= new EventHandler(control_EnabledChanged);
			control.ParentChanged -= new EventHandler(control_ParentChanged);
			control.HandleDestroyed -= new EventHandler(control_HandleDestroyed);
			control.VisibleChanged -= new EventHandler(control_VisibleChanged);
			control.Resize -= new EventHandler(control_Resize);
			control.SizeChanged -= new EventHandler(control_SizeChanged);
			control.Disposed -= new EventHandler(control_Disposed);
			control.Layout -= new LayoutEventHandler(control_Layout);
			control.LocationChanged -= new EventHandler(control_LocationChanged);
		}

		/// <summary>
		/// Returns the current Position of the Image ToolTip in Point.
		/// </summary>
		public static Point GetImageToolTipWindowsPosition()
		{
			if (imageToolTipWindow != null)
				return imageToolTipWindow.Location;
			else
				return Point.Empty;
		}

		/// <summary>
		/// Serialises show, hide and caption updates across all instances, since they share the
		/// static state above.
		/// </summary>
		private static readonly object syncRoot = new Object();

		/// <summary>
		/// Runs on the first use of ToolTip. CreateControl makes the window handles up front, so
		/// SetWindowPos and the style changes can work on them later.
		/// </summary>
		static ToolTip()
		{
			toolTipWindow = new ToolTipWindow();
			imageToolTipWindow = new ImageToolTipWindow();
			ballonToolTipWindow = new BallonToolTipWindow();

			ballonToolTipWindow.CreateControl();
			toolTipWindow.CreateControl();
			imageToolTipWindow.CreateControl();

			toolTipWindow.MouseDown += new MouseEventHandler(toolTipWindow_MouseDown);
			ballonToolTipWindow.MouseDown += new MouseEventHandler(toolTipWindow_MouseDown);
			imageToolTipWindow.MouseDown += new MouseEventHandler(toolTipWindow_MouseDown);

			// AutoReset false makes each arming fire once.
			timer = new System.Timers.Timer();
			timer.AutoReset = false;
			timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);

			timerAutoPopDelay = new System.Timers.Timer();
			timerAutoPopDelay.AutoReset = false;
			timerAutoPopDelay.Elapsed += new System.Timers.ElapsedEventHandler(timerAutoPopDelay_Elapsed);
		}

		public ToolTip(): this(ToolTipType.Standart) {}

		public ToolTip(IContainer cont, ToolTipType toolTipType): this(toolTipType)
		{
			if (cont == null)
				throw new ArgumentNullException("cont");

			cont.Add(this);
		}

		public ToolTip(ToolTipType toolTipType)
		{
			this.toolTipType = toolTipType;
			this.tools = new Hashtable();
		}

		/// <summary>
		/// An empty or null caption unregisters a known control and hides the current tooltip,
		/// whichever control owns it; for an unknown control it does nothing. A caption for a new
		/// control hooks it and tries to show at once, which succeeds only if the cursor is already
		/// over it. A new caption for the active control refreshes the visible text immediately.
		/// </summary>
		public void SetToolTip(Control control, string caption)
		{
			if (control == null)
				throw new ArgumentNullException("control");

			if (control.IsDisposed)
				throw new ObjectDisposedException("control");

			bool exists = false;
			bool kill = false;

			if (tools.ContainsKey(control))
				exists = true;

			if (caption == null || caption.Length == 0)
				kill = true;

			if (exists && kill == true)
			{
				UnhookControl(control);
				tools.Remove(control);
			}
			else if (kill == false)
			{
				if(!exists)
					HookControl(control);

				tools[control] = caption;
			}

			if(kill)
			{
				if (exists)
				{
					HideToolTip();
				}
			}
			else
			{
				if (!exists)
				{
					ShowToolTip(control);
				}
				else if (activeControl == control)
				{
					this.SetToolTipWindowCaption(caption);
				}
			}
		}

		[DefaultValue("")]
		public string GetToolTip(Control control)
		{
			if (control == null)
				throw new ArgumentNullException("control");

			// Unregistered controls have no entry, so the cast yields null and an empty string is
			// returned.
			string caption = (string)tools[control];
			return (caption != null) ? caption : string.Empty;
		}

		#region IExtenderProvider Members
		public bool CanExtend(object target)
		{
			if( target is Control && !(target is ToolTip))
				return true;

			return false;
		}
		#endregion

		/// <summary>
		/// Reads and writes the single shared image window, so the image applies to every instance
		/// using the Image type.
		/// </summary>
		public System.Drawing.Image ImageUnderTooltip
		{
			get
			{
				if (imageToolTipWindow != null)
					return imageToolTipWindow.ImageUnderTooltip;
				else
					return null;
			}
			set
			{
				if (imageToolTipWindow != null)
					imageToolTipWindow.ImageUnderTooltip = value;
			}
		}

		[
		Category("Appearance"),
		DefaultValue(ToolTipType.Standart)
		]
		public ToolTipType ToolTipType
		{
			get
			{
				return this.toolTipType;
			}

			set
			{
				// Hides first, since a visible window of the old type would otherwise stay up
				// while later calls drive a different window.
				if (value != this.toolTipType)
				{
					HideToolTip();
					this.toolTipType = value;
				}
			}
		}

		[Browsable(false)]
		ToolTipBase ToolTipBaseControl
		{
			get
			{
				// An enum value outside the three handled ones throws here, which also makes Font
				// and any showing fail.
				switch (toolTipType)
				{
					case ToolTipType.Standart:
						return toolTipWindow;
					case ToolTipType.Ballon:
						return ballonToolTipWindow;
					case ToolTipType.Image:
						return imageToolTipWindow;
					default:
						throw new ArgumentOutOfRangeException("toolTipType");
				}
			}
		}

		[
		Category("Appearance"),
		DefaultValue(true)]
		public bool ShadowEffect
		{
			get
			{
				return this.shadowEffect;
			}

			set
			{
				if (value != shadowEffect)
				{
					shadowEffect = value;
				}
			}
		}

		[
		Category("Appearance"),
		DefaultValue(true)]
		public bool ShowAlways
		{
			get
			{
				return this.showAlways;
			}

			set
			{
				if (this.showAlways != value)
				{
					this.showAlways = value;

				}
			}
		}


		[
		Category("Appearance"), RefreshProperties(RefreshProperties.All), DefaultValue(250)
		]
		public int AutomaticDelay
		{
			get
			{
				return this.automaticDelay;
			}
			set
			{
				this.automaticDelay = value;
			}
		}


		[Category("Appearance"), DefaultValue(-1), RefreshProperties(RefreshProperties.All),]
		public int AutoPopDelay
		{
			get
			{
				return this.autoPopDelay;
			}
			set
			{
				this.autoPopDelay = value;
			}
		}

		[
		Category("Appearance"), RefreshProperties(RefreshProperties.All), DefaultValue(true)
		]
		public bool Active
		{
			get
			{
				return this.active;
			}
			set
			{
				// Hiding is unconditional; while false, SetToolTipWindowCaption returns before
				// placing any window.
				this.active = value;
				HideToolTip();
			}
		}


		[
		Category("Appearance"), RefreshProperties(RefreshProperties.All), DefaultValue(false)
		]
		public bool TrackingActivated
		{
			get
			{
				return trackingActivated;
			}
			set
			{
				// this command disables any currently visible tooltip
				HideToolTip();

				trackingActivated = value;
			}
		}


		[
		Browsable(false)
		]
		public Point TrackingPosition
		{
			get
			{
				return trackingPosition;
			}
			set
			{
				// this command disables any currently visible tooltip
				HideToolTip();

				trackingPosition = value;
			}
		}

		/// <summary>
		/// Stops both timers and forgets the active control without hiding any window; HideToolTip
		/// adds the hiding.
		/// </summary>
		private static void Deactivate()
		{
			if(timerAutoPopDelay != null)
				timerAutoPopDelay.Enabled = false;

			firedToolTipHideToolTip = null;

			activeControl = null;

			if(timer != null) 
				timer.Enabled = false;
		}

		/// <summary>
		/// All three windows are hidden and their owners cleared, whichever one was showing.
		/// </summary>
		private static void HideToolTip()
		{
			lock (syncRoot)
			{
				ToolTip.Deactivate();
				ToolTip.shownToolTip = null;

				if (ToolTip.toolTipWindow != null && !ToolTip.toolTipWindow.IsDisposed && ToolTip.toolTipWindow.IsHandleCreated)
				{
					ToolTip.toolTipWindow.Visible = false;
					ToolTip.toolTipWindow.Owner = null;
				}

				if (ToolTip.ballonToolTipWindow != null && !ToolTip.ballonToolTipWindow.IsDisposed && ToolTip.ballonToolTipWindow.IsHandleCreated)
				{
					ToolTip.ballonToolTipWindow.Visible = false;
					ToolTip.ballonToolTipWindow.Owner = null;
				}

				if (ToolTip.imageToolTipWindow != null && !ToolTip.imageToolTipWindow.IsDisposed && ToolTip.imageToolTipWindow.IsHandleCreated)
				{
					ToolTip.imageToolTipWindow.Visible = false;
					ToolTip.imageToolTipWindow.Owner = null;
				}
			}
		}

		private void ShowToolTip(Control control)
		{
			lock (syncRoot)
			{
				// This reduces to: show if ShowAlways is set, or if the control has no top-level
				// control or its top-level control contains the focus.
				if (this.ShowAlways || ((control.TopLevelControl == null || control.TopLevelControl.ContainsFocus) && !this.ShowAlways))
				{
					if (this.GetToolTip(control).Length <= 0 || this.GetToolTip(control) == null)
						return;

					if (activeControl != null)
					{
						HideToolTip();
					}

					// if handle not created, do it so we can use it later
					if (!control.IsHandleCreated)
					{
						control.CreateControl();
					}

					// WindowFromPoint returns the deepest window under the cursor, so outside
					// tracking mode a cursor over a child window of the control also stops the
					// show.
					if (!control.Visible || (!this.TrackingActivated && NativeMethods.WindowFromPoint(Control.MousePosition) != control.Handle))
					{
						return;
					}

					activeControl = control;
					firedToolTipShowToolTip = this;

					// Example: with the default 250 the window appears about 250 ms later; with 0,
					// timer_Elapsed is called directly but still posts the work through
					// BeginInvoke, so it runs after the current message is handled.
					if (this.automaticDelay > 0)
					{
						timer.Interval = this.automaticDelay;
						timer.Enabled = true;
					}
					else
					{
						timer_Elapsed(this, null);
					}
				}
			}
		}

		private void ControlMouseDown(object sender, MouseEventArgs e)
		{
			HideToolTip();
		}

		private void ControlMouseEnter(object sender, EventArgs e)
		{
			// Cancels a show still pending for the previously entered control before starting one
			// for this control.
			Deactivate(); // deactivate old one
			if (!this.TrackingActivated)
				ShowToolTip(sender as Control);
		}

		private void ControlMouseLeave(object sender, EventArgs e)
		{
			Deactivate();
			// A tooltip in tracking mode stays visible when the cursor leaves the control.
			if (shownToolTip != null)
			{
				if (!shownToolTip.TrackingActivated)
					HideToolTip();
			}
		}

		/// <summary>
		/// Parameterless form used as the MethodInvoker target; it shows the active control's
		/// current caption through the instance that scheduled it.
		/// </summary>
		private static void SetToolTipWindowCaption()
		{
			lock (syncRoot)
			{
				if (activeControl != null && firedToolTipShowToolTip != null)
					firedToolTipShowToolTip.SetToolTipWindowCaption(firedToolTipShowToolTip.GetToolTip(activeControl));
			}
		}

		/// <summary>
		/// Main show step, run on the UI thread. It hides instead when the active control has no
		/// visible area, sets the window text, which resizes the window through OnTextChanged,
		/// keeps it inside the working area of the screen under the cursor, then shows it without
		/// activation and arms auto-pop.
		/// </summary>
		private void SetToolTipWindowCaption(string caption)
		{
			if (caption == null)
				caption = string.Empty;

			lock (syncRoot)
			{
				if(!Active)
					return;

				if (activeControl != null)
				{
					if (activeControl.IsDisposed || !activeControl.IsHandleCreated)
						return;

					// Disposal, Win32 and SEH errors while checking the visible region are only
					// reported, and showing then goes on.
					try
					{
						using (Graphics graphics = activeControl.CreateGraphics())
						{
							Region region = XFormUtility.GetVisibleRegion(activeControl);

							if(region.IsEmpty(graphics))
							{
								HideToolTip();
								return;
							}
						}
					}
					catch (ObjectDisposedException ex)
					{
						ErrorReportingLogger.ReportNonfatalException(ex);
					}
					catch (Win32Exception ex)
					{
						ErrorReportingLogger.ReportNonfatalException(ex);
					}
					catch (System.Runtime.InteropServices.SEHException ex)
					{
						ErrorReportingLogger.ReportNonfatalException(ex);
					}
				}

				Point mousePosition;

				if (!this.TrackingActivated)
				{
					mousePosition = Control.MousePosition;

					Cursor cursor = Cursor.Current;

					if(cursor != null && cursor.Handle != IntPtr.Zero)
					{
						Size cursorHotSpot = XCursorUtility.GetCursorHotspot(cursor);
				
						// Example: cursor at (500,300) with a hotspot of height 0 places the
						// window at (500,316), below the cursor image.
						mousePosition.Offset(0, 16 + cursorHotSpot.Height);
					}
				}
				else 
				{
					mousePosition = this.TrackingPosition;
				}

				ToolTipBase ttBase = ToolTipBaseControl;

				// Setting Text before the clamping below matters, because that is what resizes the
				// window whose Width and Height the clamps use.
				if(ttBase != null && !ttBase.IsDisposed)
					ttBase.Text = caption;

				Point ptMouse = Control.MousePosition;
				Screen mouseScreen = Screen.FromPoint(ptMouse);

				if(mouseScreen == null)
					mouseScreen = Screen.PrimaryScreen;

				Rectangle workingArea = mouseScreen.WorkingArea;

				if (mousePosition.X < workingArea.Left)
				{
					mousePosition.X = workingArea.Left;
				}

				if (mousePosition.Y < workingArea.Top)
				{
					mousePosition.Y = workingArea.Top;
				}
				
				// Example: bottom 1040, height 40, Y 1030 gives Y 1000. With the cursor at Y 1020
				// and 32 high, 968 <= 1020 and 1040 >= 1020, so the window would cover the cursor
				// and moves above it to 1020-40-6 = 974.
				if ((mousePosition.Y + ttBase.Height) > workingArea.Bottom)
				{
					mousePosition.Y = workingArea.Bottom - ttBase.Height;

					Size cursorSize = Cursor.Current.Size;

					if (mousePosition.Y - Math.Max(cursorSize.Height, 16) <= ptMouse.Y
						&& mousePosition.Y + ttBase.Height >= ptMouse.Y)
					{
						mousePosition.Y = ptMouse.Y - ttBase.Height - 6;
					}
				}

				if ((mousePosition.X + ttBase.Width) > workingArea.Right)
				{
					mousePosition.X = workingArea.Right - ttBase.Width;
				}

				// Save the latest tt shown.
				ToolTip.shownToolTip = this;

				if (activeControl != null && !activeControl.IsDisposed)
				{
					Form activeForm = activeControl.FindForm();

					// Controls not placed on a form fall back to the application's active form as
					// the owner.
					if (activeForm == null)
						activeForm = Form.ActiveForm;

					// Ownership is set only when neither window is already in the other's parent
					// or owner chain, since WinForms refuses cyclic ownership. Off Win32 it is not
					// set: Mono moves a form whose owner is cleared (as hiding does) out of sight for
					// good.
					if (NativeMethods.IsWin32 && ttBase != null && !ttBase.IsDisposed && activeForm != null 
						&& CheckParentingCycle(ttBase, activeForm) && CheckParentingCycle(activeForm, ttBase))
					{
						ttBase.Owner = activeForm;
					}

					// Show the toolTipWindow at the correct position
					if (ttBase != null && !ttBase.IsDisposed)
						NativeMethods.SetWindowPos(new HandleRef(ttBase, ttBase.Handle), NativeMethods.HWND.TOP,
							mousePosition.X, mousePosition.Y, 0, 0,
							NativeMethods.SWP.NOSIZE | NativeMethods.SWP.NOACTIVATE | NativeMethods.SWP.NOOWNERZORDER | NativeMethods.SWP.SHOWWINDOW);

					// Set the AutoPopDelay timer
					if (timerAutoPopDelay != null)
					{
						// Example: an AutoPopDelay of 5000 hides the tooltip five seconds after it
						// is shown, through timerAutoPopDelay_Elapsed.
						if (autoPopDelay <= 0)
						{
							timerAutoPopDelay.Enabled = false;
						}
						else
						{
							ToolTip.firedToolTipHideToolTip = this;
							timerAutoPopDelay.Interval = autoPopDelay;
							timerAutoPopDelay.Enabled = true;
						}
					}
				}
				else
				{
					// With no active control the text is updated but the window is not placed, and
					// auto-pop is stopped.
					if (timerAutoPopDelay != null)
						timerAutoPopDelay.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Determines whether a control being added as a parent of another control would cause a cycle in the parenting chain.
		/// </summary>
		/// <param name="bottom">The control being added to the parent/owner hierarchy.</param>
		/// <param name="toFind">The control to find in the parent/owner hierarchy.</param>
		/// <returns>Result of combined (parent + Owner) parenting check of controls.</returns>
		/// <remarks>If no cycle is detected, two windows are not linked via owner relationship.</remarks>
		private static bool CheckParentingCycle(Control bottom, Control toFind)
		{
			if (bottom == null || toFind == null)
				return false;

			// Make test owner
			Form highestOwner = null;
			Control ear = null;

			// Walks from bottom up the Parent chain, stopping early if toFind is met; ear ends as
			// the top-level control.
			for (Control up = bottom; up != null; up = up.Parent) 
			{
				ear = up;

				if (up == toFind)
					return false;
			}

			if (ear != null && ear is Form)
			{
				Form earForm = (Form)ear;

				// Go from shown tooltip owner up
				for (Form down = earForm; down != null; down = down.Owner) 
				{
					highestOwner = down;

					if (down == toFind)
						return false;
				}
			}

			// An owner that itself has a parent restarts the whole search from that parent; true
			// is returned only when toFind appears in no chain.
			if (highestOwner != null && highestOwner.Parent != null)
				return CheckParentingCycle(highestOwner.Parent, toFind);
			else
				return true;
		}

		private static void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{

			ToolTip.timer.Enabled = false;

			// BeginInvoke needs a created, undisposed handle, and it moves the work onto the
			// thread that owns the control.
			if (ToolTip.activeControl != null && ToolTip.activeControl.IsHandleCreated && !ToolTip.activeControl.IsDisposed)
			{
				ToolTip.activeControl.BeginInvoke(new MethodInvoker(SetToolTipWindowCaption));
			}
		}

		private static void timerAutoPopDelay_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			ToolTip.timerAutoPopDelay.Enabled = false;

			if (ToolTip.activeControl != null && ToolTip.activeControl.IsHandleCreated && !ToolTip.activeControl.IsDisposed)
			{
				ToolTip.activeControl.BeginInvoke(new MethodInvoker(HideToolTip));
			}
		}

		/// <summary>
		/// Every handler of this kind hides only for the active control, because the window
		/// position is computed once when it is shown.
		/// </summary>
		private void control_ParentChanged(object sender, EventArgs e)
		{
			if (sender == ToolTip.activeControl)
			{

				HideToolTip();
			}
		}

		private void control_EnabledChanged(object sender, EventArgs e)
		{
			if (sender == ToolTip.activeControl)
			{
				HideToolTip();
			}
		}

		private void control_HandleDestroyed(object sender, EventArgs e)
		{
			if (sender == ToolTip.activeControl)
			{
				HideToolTip();
			}
		}

		public System.Drawing.Font Font
		{
			// Uses the shared window for this instance's type, so the font applies to every
			// instance of that type; setting it resizes the window through OnFontChanged.
			get
			{
				return this.ToolTipBaseControl.Font;
			}

			set
			{
				this.ToolTipBaseControl.Font = value;
			}
		}

		/// <summary>
		/// Clicking any tooltip window hides it.
		/// </summary>
		private static void toolTipWindow_MouseDown(object sender, MouseEventArgs e)
		{
			HideToolTip();
		}

		private void control_VisibleChanged(object sender, EventArgs e)
		{
			if (sender == ToolTip.activeControl)
			{
				HideToolTip();
			}
		}

		private void control_Resize(object sender, EventArgs e)
		{
			if (sender == ToolTip.activeControl)
			{
				HideToolTip();
			}
		}

		private void control_SizeChanged(object sender, EventArgs e)
		{
			if (sender == ToolTip.activeControl)
			{
				HideToolTip();
			}
		}

		private void control_Disposed(object sender, EventArgs e)
		{
			if (sender == ToolTip.activeControl)
			{
				HideToolTip();
			}
		}

		private void control_Layout(object sender, LayoutEventArgs e)
		{
			if (sender == ToolTip.activeControl)
			{
			
				HideToolTip();
			}
		}

		private void control_LocationChanged(object sender, EventArgs e)
		{
			if (sender == ToolTip.activeControl)
			{
				HideToolTip();
			}
		}

		/// <summary>
		/// Borderless, self-painted form under all three windows; a text or font change remeasures
		/// through AdjustSize and repaints.
		/// </summary>
		private abstract class ToolTipBase: Form
		{
			#region Constructor
			public ToolTipBase(): base()
			{
				SetStyle(ControlStyles.UserPaint | ControlStyles.UserMouse | ControlStyles.AllPaintingInWmPaint, true);
				// Turning off Selectable stops the window from receiving focus.
				SetStyle(ControlStyles.ContainerControl | ControlStyles.Selectable, false);
				UpdateStyles();

				// Set before the font, whose change makes the handle: under Mono, ShowInTaskbar set
				// on a made handle shows the still hidden window.
				this.ShowInTaskbar = false;
				this.BackColor = SystemColors.Info;
				this.Font = Control.DefaultFont;
				this.ForeColor = SystemColors.InfoText;
				this.FormBorderStyle = FormBorderStyle.None;
				this.ResizeRedraw = true;
			}
			#endregion

			#region Misc
			protected override void OnFontChanged(EventArgs e)
			{
				base.OnFontChanged(e);
				this.AdjustSize();
				this.Invalidate();
			}

			protected override void OnTextChanged(EventArgs e)
			{
				base.OnTextChanged(e);

				this.AdjustSize();
				this.Invalidate();
			}
			#endregion

			#region AdjustSize
			protected abstract void AdjustSize();
			#endregion

			#region Window Style Bits to always Show the Window
			protected override void OnVisibleChanged(EventArgs e)
			{
				// Runs before base handling so the window style matches the new visibility when
				// listeners see the change.
				this.HackWindowStyle();
				base.OnVisibleChanged(e);
			}
			#endregion

			#region Create Parameter
			protected override CreateParams CreateParams
			{
				get
				{
					CreateParams cp = base.CreateParams;
					cp.ExStyle |= 0x0080; // WS_EX_TOOLWINDOW
					return cp;
				}
			}
			#endregion

			#region Window-Style-Hack
			private void HackWindowStyle()
			{
				// Reading Handle creates the handle if needed; the bit 0x40000000 is set while
				// visible and cleared while hidden, and a visible window is brought to front.
				if (!this.DesignMode)
				{
					bool bShow = !this.IsDisposed && this.Visible;

					if (!this.IsDisposed)
					{
						IntPtr handle = this.Handle;

						int style = NativeMethods.GetWindowLong(new HandleRef(this, handle), NativeMethods.GWL_STYLE);

						if (bShow)
						{
							style |= 0x40000000;
						}
						else
						{
							style = style & ~ 0x40000000;
						}

						NativeMethods.SetWindowLong(new HandleRef(this, handle), NativeMethods.GWL_STYLE, style);
					
						if (bShow)
							this.BringToFront();
					}
				}
			}
			#endregion
		}

		/// <summary>
		/// Rectangular window drawing markup text with a one-pixel frame.
		/// </summary>
		private class ToolTipWindow: ToolTipBase
		{
			protected readonly MarkupStringPainter painter = new MarkupStringPainter();

			#region IDisposable
			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					painter.Dispose();
				}

				base.Dispose(disposing);
			}
			#endregion

			#region AdjustSize
			protected override void AdjustSize()
			{
				if (!this.IsDisposed)
				{
					Size requestedSize;

					using (Graphics graphics = this.CreateGraphics())
					{
						requestedSize = painter.Measure(graphics, this.Text, this.Font, this.ForeColor, RenderOffset, GetPaintSize(), StringAlignment.Near);
					}

					this.Size = requestedSize + new Size(RenderOffset.X * 2, RenderOffset.Y * 2);
				}
			}
			#endregion
			#region Paint
			/// <summary>
			/// Keeps the client height but fixes the width at 600 as the measuring and painting
			/// width.
			/// </summary>
			protected Size GetPaintSize()
			{
				Size paintSize = this.ClientSize;
				paintSize.Width = 600;
				return paintSize;
			}
			
			protected override void OnPaint(PaintEventArgs e)
			{
				e.Graphics.DrawLine(SystemPens.WindowFrame, 0, 0, this.Width - 2, 0);
				e.Graphics.DrawLine(SystemPens.WindowFrame, 0, 0, 0, this.Height - 2);
				e.Graphics.DrawLine(SystemPens.WindowFrame, this.Width - 1, 0, this.Width - 1, this.Height - 1);
				e.Graphics.DrawLine(SystemPens.WindowFrame, 0, this.Height - 1, this.Width - 2, this.Height - 1);

				painter.Paint(e.Graphics, Text, Font, ForeColor, RenderOffset, GetPaintSize(), StringAlignment.Near);
			}
			#endregion
		}

		#region ImageToolTip
		/// <summary>
		/// Like the plain window, but passes the image to measuring and painting; assigning the
		/// image does not resize, so a new image changes the size only at the next text or font
		/// change.
		/// </summary>
		private class ImageToolTipWindow: ToolTipWindow
		{
			private Image image;

			public System.Drawing.Image ImageUnderTooltip
			{
				get
				{
					return this.image;
				}
				set
				{
					this.image = value;
				}
			}

			public ImageToolTipWindow()
			: base()
			{
				this.image = null;
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				e.Graphics.DrawLine(SystemPens.WindowFrame, 0, 0, this.Width - 2, 0);
				e.Graphics.DrawLine(SystemPens.WindowFrame, 0, 0, 0, this.Height - 2);
				e.Graphics.DrawLine(SystemPens.WindowFrame, this.Width - 1, 0, this.Width - 1, this.Height - 1);
				e.Graphics.DrawLine(SystemPens.WindowFrame, 0, this.Height - 1, this.Width - 2, this.Height - 1);
				painter.Paint(e.Graphics, Text, Font, ForeColor, RenderOffset, GetPaintSize(), StringAlignment.Near, ImageUnderTooltip);
			}

			protected override void AdjustSize()
			{
				if (!this.IsDisposed)
				{
					Size requestedSize;

					using (Graphics graphics = this.CreateGraphics())
					{
						requestedSize = painter.Measure(graphics, this.Text, this.Font, this.ForeColor, RenderOffset, GetPaintSize(), StringAlignment.Near, ImageUnderTooltip);
					}

					this.Size = requestedSize + new Size(RenderOffset.X * 2, RenderOffset.Y * 2);
				}
			}
		}
		#endregion

		#region Ballon-ToolTip-Window
		/// <summary>
		/// Window clipped to a rounded shape with a claw rising from its top edge near the left.
		/// </summary>
		private class BallonToolTipWindow: ToolTipBase
		{
			private const int SZ = 8; // Ballon size in pixels
			
			/// <summary>
			/// A is the height of the top band the claw occupies; B is the x position of the claw's
			/// tip.
			/// </summary>
			private const int A = 20;
			private const int B = 15; // Position of baloon claw.
			#region IDisposable
			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					painter.Dispose();
				}

				base.Dispose(disposing);
			}
			#endregion

			/// <summary>
			/// Outline inset by one pixel, filled in OnPaint; rebuilt on every resize.
			/// </summary>
			GraphicsPath path;

			#region OnResize
			protected override void OnResize(EventArgs e)
			{
				base.OnResize (e);

				if(path != null)
					path.Dispose();

				// Inset 0 gives the outer clip region; the inset-1 path leaves a one-pixel ring
				// that OnPaint shows in ForeColor as the border.
				GraphicsPath shapeRegionPath = CreateGraphicsPath(0);
				path = CreateGraphicsPath(1);

				Region newOne = new Region(shapeRegionPath);
				this.Region = newOne;
			}
			#endregion

			#region CreateGraphicsPath
			/// <summary>
			/// Traced for inset 0 at 200x80: arc at (0,20), claw (15,20) to (15,0) to (35,20), arcs
			/// at (184,20), (184,64) and (0,64); CloseAllFigures joins the last arc back to the
			/// first.
			/// </summary>
			private GraphicsPath CreateGraphicsPath(int i)
			{
				GraphicsPath gp = new GraphicsPath();

				gp.AddArc(i, A+i, 16, 16, 180, 90);

				// Create the claw at the left bottom.
				gp.AddLine(B+i, A+i, B+i, i*2);
				gp.AddLine(B+i, i*2, 35-i, A+i);

				gp.AddArc(this.Width - 16 - i, A+i, 16, 16, 270, 90);
				gp.AddArc(this.Width - 16 - i, this.Height - 16 -i, 16, 16, 0f, 90);

				gp.AddArc(i, this.Height-16-i, 16, 16, 90, 90);

				gp.CloseAllFigures();

				return gp;
			}
			#endregion

			readonly MarkupStringPainter painter = new MarkupStringPainter();

			#region AdjustSize
			protected override void AdjustSize()
			{
				if (!this.IsDisposed)
				{
					Size requestedSize;
					
					using (Graphics graphics = this.CreateGraphics())
					{
						// Text is measured within 300 pixels of width.
						requestedSize = painter.Measure(graphics, this.Text, this.Font, this.ForeColor, new Point(0,0), new Size(300, ClientSize.Height), StringAlignment.Near);
					}

					// Some extra space.
					Size newSize = requestedSize + new Size(A, 40);

					// Example: a measured 40x15 plus (20,40) gives 60x55, widened to the minimum
					// 70x55.
					if (newSize.Width < 70)
						newSize.Width = 70;

					this.Size = newSize;
				}
			}
			#endregion

			#region Paint
			protected override void OnPaint(PaintEventArgs e)
			{
				base.OnPaint(e);

				// The path is absent until the first resize, so painting builds it on demand.
				if(path == null)
				{
					// Create the bounding path (this is the path that the
					// control will follow.
					OnResize(EventArgs.Empty);
				}

				// ForeColor under the whole window shows only in the ring between the clip region
				// and the inset path; the text box starts at (10,30) and is Width-20 wide and
				// Height-35 high.
				using(Brush backgroundBrush = new SolidBrush(ForeColor))
					e.Graphics.FillRectangle(backgroundBrush, 0, 0, Width, Height);
				// Fill it
				using(Brush backgroundBrush = new SolidBrush(BackColor))
					e.Graphics.FillPath(backgroundBrush, path);

				// Draw the text
				painter.Paint(e.Graphics, Text, Font, ForeColor, new Point(10, 30), new Size(Width-A, Height-B-A), StringAlignment.Near);
			}
			#endregion
		}
		#endregion
	}
}
