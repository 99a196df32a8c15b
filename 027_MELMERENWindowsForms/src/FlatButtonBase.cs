/*
 * Abstract ButtonBase that tracks hover and press itself and turns them into a FlatButtonState for
 * subclasses that paint. Mouse handlers update isOver and IsButtonDown, CurrentState combines them
 * with Pushed, and OnPaint hands that state to the virtual DrawButton that subclasses override.
 * Because StandardClick is off, OnMouseUp raises Click itself, only when the press began on this
 * button and ends over it; an optional hover timer can also raise Click. OnClick copies
 * DialogResult to the owning form and routes handler exceptions to Application.OnThreadException.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Reflection;
using System.Security.Permissions;
using System.Windows.Forms;

using MELMEREN.XUtility;

namespace MELMEREN.Windows.Forms
{
	public abstract class FlatButtonBase : ButtonBase, IButtonControl
	{
		private bool focusable = true;

		/// <summary>
		/// Created on the first auto-click hover and then reused. It is stopped by mouse down,
		/// mouse leave, enabled changes and its own tick, and disposed with the control.
		/// </summary>
		private Timer autoClickTimer;
		/// <summary>
		/// Hover delay in milliseconds before an auto-click; 0 clicks at once on mouse enter.
		/// </summary>
		private int autoClickAutomaticDelay = 750;

		private string helpKeyword = string.Empty;

		private bool pushed;
		private bool autoClick;
		private bool isButtonDown;
		private ToolTip toolTip;
		/// <summary>
		/// Written directly by the mouse and enabled handlers, without raising StateChanged;
		/// derived classes read it through IsOver.
		/// </summary>
		protected bool isOver;

		/// <summary>
		/// Pushed outranks everything. Otherwise, outside the designer, hovering while pressed
		/// gives Checked and hovering alone gives Highlight. A press dragged off the button yields
		/// Normal, so it looks released until the pointer returns.
		/// </summary>
		protected FlatButtonState CurrentState
		{
			get
			{
				FlatButtonState state = FlatButtonState.Normal;

				if (Pushed)
					state |= FlatButtonState.Pushed;
				else if (!DesignMode && IsOver && IsButtonDown)
					state |= FlatButtonState.Checked;
				else if (!DesignMode && IsOver && !IsButtonDown)
					state |= FlatButtonState.Highlight;
				else if (!IsOver && IsButtonDown)
					state = FlatButtonState.Normal;

				return state;
			}
		}


		
		#region Propeties
		
		/// <summary>
		/// Sticky pressed look set from code, independent of the mouse; a change raises
		/// StateChanged before repainting.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool Pushed
		{
			get { return pushed; }
			set
			{
				if (pushed!=value)
				{
					pushed=value;
					FireStateChanged(EventArgs.Empty);
					Invalidate();
				}
			}
		}
		
		/// <summary>
		/// Toggles the Selectable style, so a button with this set to false cannot take focus.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool Focusable
		{
			get { return focusable; }
			set
			{
				if (focusable != value)
				{
					focusable = value;
					SetStyle(ControlStyles.Selectable,  value);
				}
			}
		}
		
		[DefaultValue(false),Category("Appearance")]
		public bool AutoClick
		{
			get { return autoClick; }
			set
			{
				if(value != autoClick)
				{
					autoClick = value;
				}
			}
		}
		
		/// <summary>
		/// Negative values throw; a new delay takes effect at the next mouse enter.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(750)]
		public int AutoClickAutomaticDelay
		{
			get { return autoClickAutomaticDelay; }
			set
			{
				if (value<0)
					throw new ArgumentOutOfRangeException();
				autoClickAutomaticDelay = value;
			}
		}
		
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new ContentAlignment ImageAlign
		{
			get { return base.ImageAlign; }
			set { base.ImageAlign = value; }
		}
		
		[DefaultValue("")]
		[Category("Appearance")]
		public string ToolTip
		{
			// The text lives in the tool tip object rather than in a field, and the setter does
			// nothing once the control is disposed.
			get { return toolTip.GetToolTip(this); }
			set
			{
				if (!IsDisposed)
					toolTip.SetToolTip(this, value);
			}
		}
		
		[DefaultValue("")]
		[Category("Help")]
		public string HelpKeyword
		{
			set { helpKeyword = value; }
			get { return helpKeyword; }
		}
		
		/// <summary>
		/// Shows help for HelpKeyword only when no earlier handler took the request. Marking it
		/// handled first means the base class and HelpRequested subscribers see it as handled.
		/// </summary>
		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			if(!hevent.Handled && HelpKeyword != null && HelpKeyword.Length > 0)
			{
				hevent.Handled = true;
				ApplicationManager.ShowHelp(HelpKeyword);
			}

			base.OnHelpRequested(hevent);
		}
		
		/// <summary>
		/// Always false in the designer. The setter repaints on every call but raises StateChanged
		/// only on a real change.
		/// </summary>
		protected bool IsButtonDown
		{
			get { return isButtonDown && !DesignMode; }
			set
			{
				bool changed = isButtonDown != value;
				isButtonDown = value;
				if(changed)
					FireStateChanged(EventArgs.Empty);
				Invalidate();
			}
		}
		
		[CLSCompliant(false)]
		protected bool IsOver
		{
			get { return isOver; }
		}
		
		#endregion
		
		#region Draw
		
		protected void DrawButton(PaintEventArgs e)
		{
			DrawButton(e, CurrentState);
		}
		
		/// <summary>
		/// By default paints like a plain ButtonBase; subclasses replace this and receive the state
		/// computed by CurrentState.
		/// </summary>
		protected virtual void DrawButton(PaintEventArgs e, FlatButtonState state)
		{
			base.OnPaint(e);
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			DrawButton(e);
		}

		#endregion
		
		#region Disposing
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && autoClickTimer != null)
				autoClickTimer.Dispose();

			base.Dispose(disposing);
		}

		#endregion
		
		#region Constructor

		public FlatButtonBase()
			:base()
		{
			// UserPaint routes all painting to OnPaint. Turning StandardClick off stops ButtonBase
			// from raising Click on its own, so OnMouseUp decides when a click happens.
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.StandardClick, false);
			toolTip = new ToolTip(ToolTipType.Standart);
		}
		
		#endregion
		
		#region State change eveent

		private EventHandler StateChangedEvent;

		public event EventHandler StateChanged
		{
			// Add and remove lock the instance, so concurrent subscriptions do not lose handlers.
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add
			{
				StateChangedEvent = (EventHandler)System.Delegate.Combine(StateChangedEvent, value);
			}
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove
			{
				StateChangedEvent = (EventHandler)System.Delegate.Remove(StateChangedEvent, value);
			}
		}

		protected virtual void OnStateChanged(EventArgs e)
		{
		}

		/// <summary>
		/// The virtual hook runs before the subscribers.
		/// </summary>
		private void FireStateChanged(EventArgs e)
		{
			OnStateChanged(e);
			if (StateChangedEvent != null)
				StateChangedEvent(this, e);
		}
		
		#endregion

		#region Focus
		
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus (e);
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus (e);
			Invalidate();
		}
		
		#endregion
		
		#region Mouse events

		/// <summary>
		/// Cancels any pending auto-click. The test reads the global button state rather than
		/// e.Button, so only a press with the left button alone marks the button down and sets
		/// ownClick.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (autoClickTimer != null)
				autoClickTimer.Enabled = false;

			if (MouseButtons == MouseButtons.Left)
			{
				IsButtonDown = MouseButtons == MouseButtons.Left;
				ownClick = true;
			}
			
			base.OnMouseDown (e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Mono's ButtonBase.OnMouseUp raises Click itself while the button holds the mouse,
			// whatever StandardClick says; letting the mouse go first leaves the one click to the
			// test below.
			Capture = false;
			base.OnMouseUp (e);

			// A click needs the press to have started here, the button still down and the pointer
			// still over it; releasing after dragging off raises none.
			if (IsButtonDown && IsOver && ownClick)
				OnClick(EventArgs.Empty);

			// Resets the tool tip by clearing it and restoring the same text.
			string tip = toolTip.GetToolTip(this);
			ToolTip = string.Empty;
			ToolTip = tip;
			
			// Cleared last so the click test above still sees the press.
			IsButtonDown = false;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (IsButtonDown)
			{
				// While pressed, the mouse is captured, so moves outside the button still arrive
				// here and hit-testing against the bounds tracks whether the pointer has left.
				// With no button down, isOver relies on enter and leave.
				isOver = !DesignMode && (e.X >= 0 && e.Y >= 0 && e.X < Width && e.Y < Height);
			}
			
			base.OnMouseMove (e);
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged (e);

			if (autoClickTimer != null)
				autoClickTimer.Enabled = false;
			
			// Asks Windows which window is under the cursor. If it is this control, hover is kept
			// and the cursor is restored when enabling; otherwise hover and press are cleared
			// without raising StateChanged.
			IntPtr hWnd = MELMEREN.Win32.NativeMethods.WindowFromPoint(MousePosition);
			
			if(!IsDisposed && IsHandleCreated && Handle == hWnd)
			{
				if (Enabled)
					Cursor.Current = Cursor;
				
				isOver = !DesignMode;
			}
			else
			{
				isOver = false;
				isButtonDown = false;
			}

			Invalidate();
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			// Set before the base call so MouseEnter handlers already see the hover; entering with
			// the left button held shows the button pressed again.
			isOver = !DesignMode;

			base.OnMouseEnter(e);

			IsButtonDown = MouseButtons == MouseButtons.Left;
			
			// Auto-click runs only when this control's top-level form is the active form.
			if (autoClick && Form.ActiveForm == TopLevelControl)
			{
				// A delay of 0 skips the timer and clicks immediately.
				if (autoClickAutomaticDelay > 0)
				{
					if (autoClickTimer == null)
					{
						autoClickTimer = new Timer();
						autoClickTimer.Tick += new EventHandler(autoClickTimer_Tick);
					}

					autoClickTimer.Interval = autoClickAutomaticDelay;
					autoClickTimer.Enabled = true;
				}
				else
					autoClickTimer_Tick(null, null);
				
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if (autoClickTimer != null)
				autoClickTimer.Enabled = false;

			isOver = false;

			base.OnMouseLeave(e);
			
			// Leaving with the left button held keeps IsButtonDown true, which CurrentState maps
			// to Normal because isOver is false.
			IsButtonDown = MouseButtons == MouseButtons.Left;
		}

		/// <summary>
		/// Fires once: it stops the timer, replays a left mouse down at the cursor's client
		/// position, then raises Click. OnMouseDown reads the real button state, so unless the left
		/// button is actually held, only the timer stop takes effect there.
		/// </summary>
		private void autoClickTimer_Tick(object sender, EventArgs e)
		{
			if (autoClickTimer != null)
				autoClickTimer.Enabled = false;

			Point p = Control.MousePosition;
			p = PointToClient(p);

			OnMouseDown(new MouseEventArgs(MouseButtons.Left, 2, p.X, p.Y, 0));
			OnClick(EventArgs.Empty);
		}

		#endregion

		#region DialogResult
		
		private System.Windows.Forms.DialogResult dialogResult;

		[Category("Behavior"), DefaultValue(DialogResult.None)]
		public virtual System.Windows.Forms.DialogResult DialogResult
		{
			get { return dialogResult; }
			set
			{
				// Rejects integers that are not named DialogResult values.
				if (!Enum.IsDefined(typeof(DialogResult), value)) 
				{
					throw new InvalidEnumArgumentException("value", (int)value, typeof(DialogResult));
				}
				dialogResult = value;
			}
		}

		#endregion

		#region ToString

		public override string ToString()
		{
			string s = base.ToString();

			return s + ", Text: " + Text;
		}

		#endregion

		#region UAC

		/// <summary>
		/// Switches the button to system drawing and, when active, sends message 0x160C with all
		/// bits set in the last argument; reading Handle creates the window if it does not exist
		/// yet.
		/// </summary>
		public static void SetAsUACButton( ButtonBase button, bool uacActive )
		{
			if (button == null)
				throw new ArgumentNullException("button");

			button.FlatStyle = FlatStyle.System;

			if (uacActive)
				MELMEREN.Win32.NativeMethods.SendMessage(new HandleRef(button, button.Handle), 0x160Cu, 0, uint.MaxValue);
		}

		#endregion

		#region Performing (Click)

		protected override void OnClick(EventArgs e)
		{
			// Copies DialogResult to the owning form before the Click handlers run, even when it
			// is None; for a form shown as a modal dialog, a value other than None closes it.
			Form f = FindForm();
			if (f != null)
				f.DialogResult = dialogResult;

			this.AccessibilityNotifyClients(AccessibleEvents.StateChange, -1);
			this.AccessibilityNotifyClients(AccessibleEvents.NameChange, -1);

			// Exceptions from Click handlers go to the application's thread-exception handler
			// instead of escaping the mouse handler; the abort and interrupt types are rethrown.
			try
			{
				base.OnClick(e);
			}
			catch(System.Threading.ThreadAbortException)
			{
				throw;
			}
			catch(System.Threading.ThreadInterruptedException)
			{
				throw;
			}
			catch(MELMEREN.XUtility.XThreadAbortException)
			{
				throw;
			}
			catch(Exception ex)
			{
				Application.OnThreadException(ex);
			}
		}

		public void PerformClick()
		{
			// Clicks only if the button can be selected or is hidden. Before clicking it climbs
			// the container controls until one has an active control, validates that control, and
			// skips the click if validation fails.
			if (CanSelect || !Visible)
			{
				bool validatedControlAllowsFocusChange = true;
				IContainerControl c = GetContainerControl();
				if (c != null) 
				{
					ContainerControl contActual = c as ContainerControl;
					if (contActual != null) 
					{
						while (contActual.ActiveControl == null)
						{
							Control parent = contActual.Parent;
							if (parent == null) break;
							ContainerControl c2 = parent.GetContainerControl() as ContainerControl;
							if (c2 == null) break;
							contActual = c2;
						}
						validatedControlAllowsFocusChange = contActual.Validate();
					}
				}
				if (validatedControlAllowsFocusChange)
				{
					ResetFlagsandPaint();
					OnClick(EventArgs.Empty);
				}
			}
		}

		#endregion

		#region IButtonControl

		/// <summary>
		/// Writes IsDefault only when it changes.
		/// </summary>
		public virtual void NotifyDefault(bool value)
		{
			if (IsDefault != value)
				IsDefault = value;
		}

		#endregion

		private bool ownClick = false;
	}
}
