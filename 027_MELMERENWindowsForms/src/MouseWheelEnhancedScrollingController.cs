/*
 * Adds middle-button auto-scrolling to a control that implements
 * IMouseWheelEnhancedScrollingControl. A middle press starts scrolling when AutoScroll is on and
 * the content is larger than the page on some axis. A round marker is then placed on the form at
 * the press point, and a timer moves the auto-scroll position by steps that grow with the cursor's
 * distance from that point. Releasing the button without moving latches scrolling on until the
 * next press; keys, the wheel, clicks, leaving and other buttons end it. The cursor shows one of
 * nine direction zones around the start point, and Enabled attaches or detaches every control
 * handler.
 */
using MELMEREN.XUtility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
namespace MELMEREN.Windows.Forms {
	public class MouseWheelEnhancedScrollingController : Component {
		public const int DefaultInterval = 20;
		/// <summary>
		/// Half-width in pixels of the dead zone around the start point: an offset within ±16 on an
		/// axis counts as centre on that axis.
		/// </summary>
		private const int CenterWidth = 16;
		public MouseWheelEnhancedScrollingController(IContainer container, Control control) {
			if (control == null) {
				throw new ArgumentNullException("control");
			}
			// Every scrolling step casts the control to this interface, so the check is made up
			// front.
			if (control is IMouseWheelEnhancedScrollingControl == false) {
				throw new ArgumentNullException("control must implement IMouseWheelEnhancedScrollingControl");
			}
			this.control = control;
			if (container != null) {
				container.Add(this);
			}
			// Handlers are attached here because enabled starts true, and the Enabled setter only
			// acts on a change.
			OnAttachEvents();
		}
		protected override void Dispose(bool disposing) {
			if (disposing) {
				// Turning Enabled off ends any scroll in progress and detaches the handlers before
				// the timer and marker are disposed.
				this.Enabled = false;
				if (cursorControl != null) {
					cursorControl.Dispose();
				}
				cursorControl = null;
				if (timer != null) {
					timer.Tick -= new EventHandler(timer_Tick);
					timer.Dispose();
				}
				timer = null;
			}
			base.Dispose(disposing);
		}
		[DefaultValue(1)]
		public int ScrollSpeed { get { return scrollSpeed; } set { scrollSpeed = value; } }

		[DefaultValue(true)]
		public bool Enabled {
			get {
				return enabled;
			}
			set {
				// Acting only on a real change keeps the handlers from being attached twice.
				if (enabled != value) {
					enabled = value;
					if (value) {
						OnAttachEvents();
					}
					else {
						// Scrolling ends before detaching, so mouse capture is released and the
						// saved cursor is restored.
						TerminateScrolling();
						OnDettachEvents();
					}
					this.OnEnabledChanged(EventArgs.Empty);
				}
			}
		}
		public event EventHandler EnabledChanged;

		protected virtual void OnEnabledChanged(EventArgs e) {
			if (EnabledChanged != null) {
				EnabledChanged(this, e);
			}
		}
		protected virtual void OnAttachEvents() {
			if (control != null) {
				control.KeyPress += new KeyPressEventHandler(OnKeyPress);
				control.KeyDown += new KeyEventHandler(OnKeyDown);
				control.KeyUp += new KeyEventHandler(OnKeyUp);
				control.Leave += new EventHandler(OnLeave);
				control.Click += new EventHandler(OnClick);
				control.MouseDown += new MouseEventHandler(OnMouseDown);
				control.MouseEnter += new EventHandler(OnMouseEnter);
				control.MouseHover += new EventHandler(OnMouseHover);
				control.MouseLeave += new EventHandler(OnMouseLeave);
				control.MouseMove += new MouseEventHandler(OnMouseMove);
				control.MouseUp += new MouseEventHandler(OnMouseUp);
				control.MouseWheel += new MouseEventHandler(OnMouseWheel);
				control.CursorChanged += new EventHandler(control_CursorChanged);
			}
		}
		/// <summary>
		/// Removing freshly created delegates works because delegate equality compares target and
		/// method.
		/// </summary>
		protected virtual void OnDettachEvents() {
			if (control != null) {
				control.KeyPress -= new KeyPressEventHandler(OnKeyPress);
				control.KeyDown -= new KeyEventHandler(OnKeyDown);
				control.KeyUp -= new KeyEventHandler(OnKeyUp);
				control.Leave -= new EventHandler(OnLeave);
				control.Click -= new EventHandler(OnClick);
				control.MouseDown -= new MouseEventHandler(OnMouseDown);
				control.MouseEnter -= new EventHandler(OnMouseEnter);
				control.MouseHover -= new EventHandler(OnMouseHover);
				control.MouseLeave -= new EventHandler(OnMouseLeave);
				control.MouseMove -= new MouseEventHandler(OnMouseMove);
				control.MouseUp -= new MouseEventHandler(OnMouseUp);
				control.MouseWheel -= new MouseEventHandler(OnMouseWheel);
				control.CursorChanged -= new EventHandler(control_CursorChanged);
			}
		}
		/// <summary>
		/// Records the press point for OnMouseUp. When idle, a middle press starts scrolling; when
		/// already scrolling (the latched mode), it stops. Any other button ends scrolling.
		/// </summary>
		protected virtual void OnMouseDown(object sender, MouseEventArgs e) {
			if (e.Button == MouseButtons.Middle) {
				positionDelta = new Point(e.X, e.Y);
				switch (state) {
				case State.None:
					StartScrolling();
					break;
				default:
					TerminateScrolling();
					break;
				}
			}
			else {
				TerminateScrolling();
			}
		}
		protected virtual void OnMouseEnter(object sender, EventArgs e) {
		}
		protected virtual void OnMouseHover(object sender, EventArgs e) {
		}
		protected virtual void OnMouseLeave(object sender, EventArgs e) {
		}
		protected virtual void OnMouseMove(object sender, MouseEventArgs e) {
			const double delta = 5;
			// Moving more than 5 pixels on either axis clears the press point. A later middle
			// release then no longer matches it and counts as a drag.
			if (Math.Abs(e.X - positionDelta.X) > delta || Math.Abs(e.Y - positionDelta.Y) > delta) {
				positionDelta = Point.Empty;
			}
			if (state != State.None) {
				// Control.MousePosition is in screen coordinates, the same as startPosition.
				Cursor cursor = GetCursorForQuadrant(GetQuadrant(Control.MousePosition));
				Cursor.Current = cursor;
				control.Cursor = cursor;
			}
		}
		protected virtual void OnMouseUp(object sender, MouseEventArgs e) {
			if (e.Button == MouseButtons.Middle) {
				switch (state) {
				case State.ScrollingWithPushedMiddleButton:
					// Only a release at exactly the press point latches scrolling on. A release
					// anywhere else, even a pixel away, ends it.
					if (e.X == positionDelta.X && e.Y == positionDelta.Y) {
						this.state = State.ScrollingWithoutPushedMiddleButton;
					}
					else {
						TerminateScrolling();
					}
					break;
				default:
					TerminateScrolling();
					break;
				}
			}
			else {
				TerminateScrolling();
			}
		}
		/// <summary>
		/// Turning the wheel cancels auto-scrolling.
		/// </summary>
		protected virtual void OnMouseWheel(object sender, MouseEventArgs e) {
			TerminateScrolling();
		}
		/// <summary>
		/// Sets only how often timer_Tick runs; the step size there is divided by DefaultInterval,
		/// not by this value.
		/// </summary>
		public int Interval {
			get {
				return Timer.Interval;
			}
			set {
				Timer.Interval = value;
			}
		}
		/// <summary>
		/// Created on first use and given the component's container when there is one, so it is
		/// disposed along with it.
		/// </summary>
		private Timer Timer {
			get {
				if (timer == null) {
					timer = this.Container != null ? new Timer(this.Container) : new Timer();
					timer.Interval = DefaultInterval;
					timer.Tick += new EventHandler(timer_Tick);
				}
				return timer;
			}
		}
		
		private int scrollSpeed = 1;
		/// <summary>
		/// None is idle, ScrollingWithPushedMiddleButton means the button is still held since the
		/// start, and ScrollingWithoutPushedMiddleButton is the latched mode after a click-release.
		/// </summary>
		private enum State {
			None,
			ScrollingWithPushedMiddleButton,
			ScrollingWithoutPushedMiddleButton
		}
		private Control control;
		private Control cursorControl;
		private bool enabled = true;
		private State state = State.None;
		/// <summary>
		/// Does nothing unless AutoScroll is on and at least one axis has more content than page.
		/// It saves the control's cursor for TerminateScrolling and captures the mouse so moves
		/// outside the control still arrive. It also records the start point in screen coordinates.
		/// </summary>
		protected void StartScrolling() {
			if (state == State.None) {
				if (((IMouseWheelEnhancedScrollingControl)this.control).AutoScroll == false) {
					return;
				}
				if (CanScrollHorizontally == true || CanScrollVertically == true) {
					this.control.Capture = true;
					temporaryCursor = control.Cursor;
					Cursor cursor = GetCursorForQuadrant(5);
					Cursor.Current = control.Cursor = cursor;
					state = State.ScrollingWithPushedMiddleButton;
					startPosition = Control.MousePosition;
					// The marker is created once and reused; TerminateScrolling only removes it
					// from its parent.
					if (cursorControl == null) {
						cursorControl = new CursorControl();
					}
					cursorControl.Cursor = cursor;
					cursorControl.BackColor = control.BackColor;
					Form form = control.FindForm();
					// Centres the marker on the press point by converting the screen point to form
					// client coordinates and subtracting half the marker's size.
					cursorControl.Location = new Point(form.PointToClient(startPosition).X - cursorControl.Width / 2, form.PointToClient(startPosition).Y - cursorControl.Height / 2);
					form.Controls.Add(cursorControl);
					cursorControl.BringToFront();
					Timer.Enabled = true;
				}
			}
		}
		/// <summary>
		/// Collapses zones onto the axes that can scroll. With no horizontal scrolling, zone 3
		/// (up-right) becomes 2 (up); with neither axis scrollable, every zone ends as 5.
		/// </summary>
		private int ValidateQuadrant(int quadrant) {
			if (CanScrollHorizontally == false) {
				if (quadrant == 1 || quadrant == 3) {
					quadrant = 2;
				}
				if (quadrant == 4 || quadrant == 6) {
					quadrant = 5;
				}
				if (quadrant == 7 || quadrant == 9) {
					quadrant = 8;
				}
			}
			if (CanScrollVertically == false) {
				if (quadrant == 1 || quadrant == 7) {
					quadrant = 4;
				}
				if (quadrant == 2 || quadrant == 8) {
					quadrant = 5;
				}
				if (quadrant == 3 || quadrant == 9) {
					quadrant = 6;
				}
			}
			return quadrant;
		}
		private Cursor GetCursorForQuadrant(int quadrant) {
			quadrant = ValidateQuadrant(quadrant);
			switch (quadrant) {
			case 1:
				return Cursors.PanNW;
			case 2:
				return Cursors.PanNorth;
			case 3:
				return Cursors.PanNE;
			case 4:
				return Cursors.PanWest;
			case 5:
				// The centre cursor shows which axes can move.
				if (CanScrollHorizontally == false) {
					return Cursors.NoMoveVert;
				}
				if (CanScrollVertically == false) {
					return Cursors.NoMoveHoriz;
				}
				return Cursors.NoMove2D;
			case 6:
				return Cursors.PanEast;
			case 7:
				return Cursors.PanSW;
			case 8:
				return Cursors.PanSouth;
			case 9:
				return Cursors.PanSE;
			default:
				return Cursors.NoMove2D;
			}
		}
		
		/// <summary>
		/// Numbers the zones like a keypad, 1 to 9 row by row, with screen y growing downward.
		/// Example: start (100,100) and mouse (130,90) give dx=30 &gt; 16 and dy=-10 inside the
		/// dead zone, so 6 (east).
		/// </summary>
		public int GetQuadrant(Point mousePosition) {
			int dx = mousePosition.X - startPosition.X;
			int dy = mousePosition.Y - startPosition.Y;
			if (dy < -CenterWidth) {
				if (dx < -CenterWidth) {
					return 1;
				}
				else if (dx > CenterWidth) {
					return 3;
				}
				else {
					return 2;
				}
			}
			else if (dy > CenterWidth) {
				if (dx < -CenterWidth) {
					return 7;
				}
				else if (dx > CenterWidth) {
					return 9;
				}
				else {
					return 8;
				}
			}
			else {
				if (dx < -CenterWidth) {
					return 4;
				}
				else if (dx > CenterWidth) {
					return 6;
				}
				else {
					return 5;
				}
			}
		}
		protected void TerminateScrolling() {
			// A no-op when idle, so the many handlers can call it freely. The current position is
			// reapplied with both flags true, unlike the false, false used on each tick.
			if (state != State.None) {
				state = State.None;
				this.control.Capture = false;
				Timer.Enabled = false;
				((IMouseWheelEnhancedScrollingControl)this.control).InternalSetAutoScrollPosition(((IMouseWheelEnhancedScrollingControl)this.control).InternalGetAutoScrollPosition(), true, true);
				control.Cursor = temporaryCursor;
				Cursor.Current = temporaryCursor;
				cursorControl.Parent.Controls.Remove(cursorControl);
			}
		}
		/// <summary>
		/// Horizontal scrolling is possible only when AutoScrollMaximum is wider than
		/// AutoScrollPage.
		/// </summary>
		protected bool CanScrollHorizontally {
			get {
				Size maxSize = ((IMouseWheelEnhancedScrollingControl)this.control).AutoScrollMaximum;
				return maxSize.Width > ((IMouseWheelEnhancedScrollingControl)this.control).AutoScrollPage.Width;
			}
		}
		protected bool CanScrollVertically {
			get {
				Size maxSize = ((IMouseWheelEnhancedScrollingControl)this.control).AutoScrollMaximum;
				return maxSize.Height > ((IMouseWheelEnhancedScrollingControl)this.control).AutoScrollPage.Height;
			}
		}
		/// <summary>
		/// Any key activity ends scrolling.
		/// </summary>
		protected virtual void OnKeyDown(object sender, KeyEventArgs e) {
			TerminateScrolling();
		}
		protected virtual void OnKeyPress(object sender, KeyPressEventArgs e) {
			TerminateScrolling();
		}
		protected virtual void OnKeyUp(object sender, KeyEventArgs e) {
			TerminateScrolling();
		}
		protected virtual void OnLeave(object sender, EventArgs e) {
			TerminateScrolling();
		}
		protected virtual void OnClick(object sender, EventArgs e) {
			TerminateScrolling();
		}
		
		private Timer timer;
		private Cursor temporaryCursor;
		private Point startPosition;
		private Point positionDelta = Point.Empty;
		private void timer_Tick(object sender, EventArgs e) {
			// Reads the cursor's screen position directly on each tick, so movement is picked up
			// even without MouseMove events.
			Point scrollPosition = ((IMouseWheelEnhancedScrollingControl)this.control).InternalGetAutoScrollPosition();
			int quadrant = ValidateQuadrant(this.GetQuadrant(Cursor.Position));
			int dx;
			int dy;
			dx = Cursor.Position.X - startPosition.X;
			dy = Cursor.Position.Y - startPosition.Y;
			// The base step is (offset / 20) × speed, using integer division that truncates toward
			// zero, so offsets under 20 pixels do not move. Later checks override earlier ones.
			// Example with speed 1: dx=250 gives 12, then 25 (>100), then 50 (>200); dy=-15 gives
			// 0.
			int stepX = dx / DefaultInterval * scrollSpeed;
			int stepY = dy / DefaultInterval * scrollSpeed;
			if (Math.Abs(dx) > 100) {
				stepX = dx / 10 * scrollSpeed;
			}
			if (Math.Abs(dy) > 100) {
				stepY = dy / 10 * scrollSpeed;
			}
			if (Math.Abs(dx) > 200) {
				stepX = dx / 5 * scrollSpeed;
			}
			if (Math.Abs(dy) > 200) {
				stepY = dy / 5 * scrollSpeed;
			}
			if (Math.Abs(dx) > 300) {
				stepX = dx / 2 * scrollSpeed;
			}
			if (Math.Abs(dy) > 300) {
				stepY = dy / 2 * scrollSpeed;
			}
			// Adds the steps to the current position and applies the result without the flags
			// TerminateScrolling passes.
			scrollPosition.X += stepX;
			scrollPosition.Y += stepY;

			((IMouseWheelEnhancedScrollingControl)this.control).InternalSetAutoScrollPosition(scrollPosition, false, false);
		}

		/// <summary>
		/// A round marker left at the start point that shows a greyed copy of its cursor image. It
		/// is sized to the NoMove2D cursor, and an elliptical Region clips it to a circle.
		/// </summary>
		private class CursorControl : Control {
			public CursorControl() {
				this.Size = Cursors.NoMove2D.Size;
				this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
				this.BackColor = Color.White;
				using(GraphicsPath path = new GraphicsPath()) {
					path.AddEllipse(0, 0, Width - 1, Height - 1);
					path.CloseAllFigures();
					this.Region = new Region(path);
				}
			}
			protected override void OnPaint(PaintEventArgs e) {
				base.OnPaint(e);
				// Renders the cursor into a bitmap first so it can be drawn in the disabled style,
				// over a white disc with an anti-aliased black outline.
				using(Bitmap bitmap = new Bitmap(Cursor.Size.Width, Cursor.Size.Height)) {
					using(Graphics g = Graphics.FromImage(bitmap)) {
						this.Cursor.Draw(g, new Rectangle(new Point(0, 0), Cursor.Size));
					}
					e.Graphics.FillEllipse(Brushes.White, 1, 1, Width - 3, Height - 3);
					ControlPaint.DrawImageDisabled(e.Graphics, bitmap, 0, 0, BackColor);
					e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
					e.Graphics.DrawEllipse(Pens.Black, 1, 1, Width - 3, Height - 3);
				}
			}
			protected override void OnCursorChanged(EventArgs e) {
				base.OnCursorChanged(e);
				// Repaints when StartScrolling assigns a new cursor to the reused marker.
				Invalidate();
			}
		}
		private void control_CursorChanged(object sender, EventArgs e) {
			// If the control's cursor is changed during a scroll, it is replaced at once with the
			// direction cursor for the current zone.
			if (state != State.None) {
				Cursor.Current = control.Cursor = GetCursorForQuadrant(GetQuadrant(Control.MousePosition));
			}
		}
	}
}
