/*
 * A WinForms panel that receives mouse and keyboard input, hands it to an attached mouse
 * controller, lets another thread block until a key or mouse button arrives, manages the system
 * cursor, and reads a line of text through a temporary text box. Each mouse handler first records
 * the pointer position and the leaved flag, then stops if input is disabled. While the default
 * screen reports DeviceReseted, the controller sees events before the base handlers. WaitForKeyMs
 * blocks on waitKeyLock, and OnKeyDown and OnMouseDown store waitKeyKeyCode and pulse that lock to
 * release it. ReadString marshals to the UI thread with Invoke and pumps messages until Enter is
 * pressed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using MELMEREN.XUtility;
using Point = System.Drawing.Point;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// 实现了<see cref="XViewportPanel"/>类的输入端口
	/// </summary>
	public class XViewportInputPanel : XViewportPanel, IXMouseControllerPort
	{
		#region fields
		/// <summary>
		/// Created in the constructor with this panel as its argument; read once after each key
		/// wait that ends with a pulse.
		/// </summary>
		private XInputQueue inputQueue;
		/// <summary>
		/// Cursor built by the three-argument SetCursor from a bitmap; it is destroyed before each
		/// replacement and in Dispose.
		/// </summary>
		private Cursor bitmapCursor;
		/// <summary>
		/// Result slot for waits: written under waitKeyLock by OnKeyDown and OnMouseDown and read
		/// by WaitForKeyMs after a pulse.
		/// </summary>
		private Keys waitKeyKeyCode;
		/// <summary>
		/// True only while WaitForKeyMs is inside Monitor.Wait; OnKeyDown stores a key only when
		/// this is set, but OnMouseDown does not check it.
		/// </summary>
		private bool isWaitingForKey;
		private IXMouseController mouseController;
		private bool allowMousePositionTransformation = true;
		/// <summary>
		/// When false, the key and mouse overrides return before reaching the controller or the
		/// base handlers.
		/// </summary>
		private bool inputEnabled = true;
		private bool cursorVisible = true;
		/// <summary>
		/// Tracks whether this panel's own Cursor.Hide call is in effect, so Show and Hide calls
		/// stay paired.
		/// </summary>
		private bool internalCursorShowed = true;
		/// <summary>
		/// Monitor shared by WaitForKeyMs and the key and mouse handlers; it guards isWaitingForKey
		/// and waitKeyKeyCode.
		/// </summary>
		private object waitKeyLock = new object();
		/// <summary>
		/// Starts true and is set again by OnMouseLeave; any mouse event over the panel clears it.
		/// While true, positions come from the live screen position instead of lastMousePosition.
		/// </summary>
		private bool leaved = true;
		/// <summary>
		/// Client coordinates of the last mouse event, used while the pointer is over the panel.
		/// </summary>
		private Point lastMousePosition = Point.Empty;
		/// <summary>
		/// Maintained by the focus overrides; IsKeyPressed with whenFocused returns false while
		/// this is clear.
		/// </summary>
		private bool focused = false;
		#endregion

		/// <summary>
		/// 初始化<see cref="XViewportInputPanel"/>类
		/// </summary>
		public XViewportInputPanel()
			: base()
		{
			inputQueue = new XInputQueue(this);
		}

		/// <summary>
		/// 获取输入队列
		/// </summary>
		public XInputQueue InputQueue
		{
			get { return inputQueue; }
		}

		/// <summary>
		/// 获取鼠标相对于窗口客户区的坐标
		/// </summary>
		public Point MousePositionInClient
		{
			get
			{
				// With no live handle, no client mapping is attempted and (0,0) is returned.
				if (IsDisposed || !IsHandleCreated) return Point.Empty;

				if (allowMousePositionTransformation)
				{
					// No mouse events arrive outside the panel, so the screen position is
					// converted; inside it, the last event position is reused.
					if (leaved) return TransformMouseCoordinate(PointToClient(MousePosition));
                    else return TransformMouseCoordinate(lastMousePosition);
				}
				else
				{
					if (leaved) return PointToClient(MousePosition);
                    else return lastMousePosition;
				}
			}
		}

		/// <summary>
		/// 获取窗口的坐标
		/// </summary>
		public Point MousePositionInWindow
		{
			get
			{
				if (IsDisposed || !IsHandleCreated) return XInputQueue.MouseLeavedPosition;

				Point point = MousePositionInClient;
				// The bounds are inclusive. With Width 200, (200, 10) is returned and (201, 10)
				// becomes XInputQueue.MouseLeavedPosition.
				if (point.X >= 0 && point.X <= Width &&
					point.Y >= 0 && point.Y <= Height)
				{
					return point;
				}
				return XInputQueue.MouseLeavedPosition;
			}
		}

		/// <summary>
		/// 设置鼠标指针相对于客户区的位置
		/// </summary>
		/// <param name="point"></param>
		public void SetMousePositionInClient(Point point)
		{
			SetMousePositionInClient(point.X, point.Y);
		}

		/// <summary>
		/// 设置鼠标指针相对于客户区的位置
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public void SetMousePositionInClient(int x, int y)
		{
			if (IsDisposed || !IsHandleCreated) return;

			// The inverse transform is applied whatever AllowMousePositionTransformation says, and
			// the result is then mapped from client to screen coordinates.
			Point point = TransformMouseCoordinateInverse(new Point(x, y));
			point = PointToScreen(point);
			Cursor.Position = point;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced), DefaultValue(true)]
		public bool AllowMousePositionTransformation
		{
			get { return allowMousePositionTransformation; }
			set { allowMousePositionTransformation = value; }
		}

		/// <summary>
		/// 变换控制面板上的坐标
		/// </summary>
		/// <param name="coordinateInPanel">坐标</param>
		/// <returns></returns>
		protected virtual Point TransformMouseCoordinateInverse(Point coordinateInPanel)
		{
			// Identity by default; a subclass overriding one transform needs the matching inverse
			// here.
			return coordinateInPanel;
		}

		/// <summary>
		/// 变换鼠标坐标
		/// </summary>
		/// <param name="mouseCoordinate">未经变换的坐标</param>
		/// <returns>变换后的坐标</returns>
		protected internal virtual Point TransformMouseCoordinate(Point mouseCoordinate)
		{
			return mouseCoordinate;
		}

		private XScreen CurrentScreen
		{
			get
			{
				// The DeviceReseted flag of this screen decides whether the controller sees mouse
				// and key events.
				return XSpace.DefaultScreen;
			}
		}

		/// <summary>
		/// 获取或设置是否接受DirectInput的输入
		/// </summary>
		public bool InputEnabled
		{
			get { return inputEnabled; }
			set { inputEnabled = value; }
		}

		/// <summary>
		/// 表示使用<see cref="Bitmap"/>对象设置的鼠标指针。
		/// </summary>
		public Bitmap CursorBitmap
		{
			get
			{
				Size size = Cursor.Size;
				// Each get allocates a new Bitmap the size of the cursor and draws the current
				// cursor into it; the caller owns the result.
				Bitmap image = new Bitmap(size.Width, Cursor.Size.Height);
				using (Graphics graphic = Graphics.FromImage(image))
				{
					Cursor.Draw(graphic, new Rectangle(0, 0, image.Width, image.Height));
				}
				return image;
			}
			set
			{
				// Null hides the cursor through CursorVisible; any other bitmap gets its hotspot
				// at its centre.
				SetCursor(value);
			}
		}

		/// <summary>
		/// 表示鼠标是否在面板上可用
		/// </summary>
		public bool CursorVisible
		{
			get { return cursorVisible; }
			set
			{
				lock (SyncRoot)
				{
					// Repeating the current value returns early, so Show or Hide is not called
					// twice.
					if (value == cursorVisible) return;
					
					cursorVisible = value;
					// From another thread the update is posted only if the handle exists.
					// Otherwise only the field changes, and OnMouseEnter or OnMouseLeave apply it
					// later.
					if (InvokeRequired)
					{
						if (IsHandleCreated)
						{
							BeginInvoke(new MethodInvoker(UpdateCursor));
						}
					}
					else
					{
						UpdateCursor();
					}
				}
			}
		}

		/// <summary>
		/// Applies cursorVisible to the system cursor. internalCursorShowed makes sure a second
		/// Hide or Show is never issued for the same state.
		/// </summary>
		private void UpdateCursor()
		{
			if (cursorVisible)
			{
				if (!internalCursorShowed)
				{
					Cursor.Show();
				}
				internalCursorShowed = true;
			}
			else
			{
				if (internalCursorShowed) Cursor.Hide();
				internalCursorShowed = false;
			}
		}

		protected virtual void OnCursorChanged()
		{
		}

		/// <summary>
		/// 表示鼠标指针。
		/// </summary>
		public override Cursor Cursor
		{
			get
			{
				return base.Cursor;
			}
			set
			{
				// Cross-thread sets are re-posted through SetCursor, where a null value hides the
				// cursor instead of being assigned. OnCursorChanged runs here at once and runs
				// again when the posted SetCursor assigns a cursor.
				if (IsHandleCreated && InvokeRequired)
				{
					if (!IsDisposed) BeginInvoke(new SetCursorDelegate(SetCursor), value);
				}
				else
				{
					base.Cursor = value;
				}
				OnCursorChanged();
			}
		}

		private delegate void SetCursorDelegate(Cursor cursor);

		/// <summary>
		/// 设置使用Cursor对象表示的鼠标指针，并更新CursorVisible属性
		/// </summary>
		/// <param name="cursor">鼠标指针对象，如果为null则隐藏</param>
		public void SetCursor(Cursor cursor)
		{
			lock (SyncRoot)
			{
				// Null leaves base.Cursor unchanged and only hides the pointer.
				if (cursor == null)
				{
					CursorVisible = false;
				}
				else
				{
					// Re-posts itself to the UI thread; the lock is held only while posting.
					if (IsHandleCreated && InvokeRequired)
					{
						BeginInvoke(new SetCursorDelegate(SetCursor), cursor);
					}
					else
					{
						base.Cursor = cursor;
						OnCursorChanged();
					}
				}
			}
		}

		/// <summary>
		/// 设置使用Bitmap对象表示的鼠标指针，鼠标指针的中心位于图像中央
		/// </summary>
		/// <param name="bitmap">表现鼠标指针的Bitmap对象，不能为null</param>
		public void SetCursor(Bitmap bitmap)
		{
			if (bitmap == null) throw new ArgumentNullException("bitmap");
			// Integer halves: a 32x32 bitmap gives hotspot (16,16), and a 31x31 bitmap gives
			// (15,15).
			SetCursor(bitmap, bitmap.Width / 2, bitmap.Height / 2);
		}

		/// <summary>
		/// 设置使用Bitmap对象表示的鼠标指针，并设置鼠标指针的中心，更新CursorVisible属性
		/// </summary>
		/// <param name="bitmap">表现鼠标指针的Bitmap对象，如果为空则隐藏</param>
		/// <param name="hotSpotX">鼠标指针中心的X坐标</param>
		/// <param name="hotSpotY">鼠标的指针中心的Y坐标</param>
		public void SetCursor(Bitmap bitmap, int hotSpotX, int hotSpotY)
		{
			lock (SyncRoot)
			{
				if (bitmap == null)
				{
					CursorVisible = false;
				}
				else
				{
					// The previous bitmap cursor is destroyed before the new one is created and
					// assigned through SetCursor(Cursor).
					if (bitmapCursor != null)
					{
						XCursorUtility.DestroyCursor(bitmapCursor);
						bitmapCursor = null;
					}
					SetCursor(bitmapCursor = MELMEREN.XUtility.XCursorUtility.CreateCursorFromBitmap(
						bitmap, (uint)hotSpotX, (uint)hotSpotY));
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only the cursor this class built from a bitmap is destroyed; Cursor objects
				// passed in by callers are left alone.
				if (bitmapCursor != null)
				{
					XCursorUtility.DestroyCursor(bitmapCursor);
					bitmapCursor = null;
				}
			}
			base.Dispose(disposing);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual bool OnHomeKey(KeyEventArgs e)
		{
			// Returning false lets OnKeyDown deliver Home to a waiting caller; an override
			// returning true keeps it back.
			return false;
		}

		#region 消息处理

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override bool IsInputKey(Keys keyData)
		{
			// Every key, arrows and Tab included, counts as input, so it reaches OnKeyDown instead
			// of moving focus.
			return true;
		}

		/// <summary>
		/// 由包容这个控制面板的<see cref="XViewport"/>对象通知当前鼠标控制对象给端口
		/// </summary>
		/// <param name="controller"></param>
		public virtual void Attach(IXMouseController controller)
		{
			// Replaces any earlier controller.
			mouseController = controller;
		}

		public virtual void Detach(IXMouseController controller)
		{
			// Clears the controller whatever argument is passed.
			mouseController = null;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// The position is stored before the inputEnabled check, so MousePositionInClient stays
			// current while input is disabled.
			leaved = false;
			lastMousePosition = new Point(e.X, e.Y);
			if (!inputEnabled) return;

			XScreen screen = CurrentScreen;
			// Unlike OnMouseMove, when DeviceReseted is false the press reaches neither the base
			// handler nor a waiter.
			if (screen.DeviceReseted)
			{
				// A controller returning true consumes the press: no MouseDown event is raised and
				// no waiter is woken.
				if (mouseController != null &&
					mouseController.OnMouseDown(this, e)) return;

				lock (waitKeyLock)
				{
					base.OnMouseDown(e);
					// Left, Right, Middle and both X buttons map to the matching Keys value; any
					// other button keeps the previous code. The pulse fires even when nobody is
					// waiting, in which case it only overwrites waitKeyKeyCode.
					if (mouseController == null ||
						!mouseController.LastMouseEventHandled)
					{
						switch (e.Button)
						{
							case MouseButtons.Left:
								waitKeyKeyCode = Keys.LButton;
								break;
							case MouseButtons.Right:
								waitKeyKeyCode = Keys.RButton;
								break;
							case MouseButtons.Middle:
								waitKeyKeyCode = Keys.MButton;
								break;
							case MouseButtons.XButton1:
								waitKeyKeyCode = Keys.XButton1;
								break;
							case MouseButtons.XButton2:
								waitKeyKeyCode = Keys.XButton2;
								break;
						}
						Monitor.PulseAll(waitKeyLock);
					}
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnMouseEnter(EventArgs e)
		{
			leaved = false;
			// The pointer is hidden only while it is over the panel, and OnMouseLeave shows it
			// again; both steps run even when input is disabled.
			if (!cursorVisible && internalCursorShowed)
			{
				internalCursorShowed = false;
				Cursor.Hide();
			}
			if (!inputEnabled) return;
			base.OnMouseEnter(e);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnMouseHover(EventArgs e)
		{
			leaved = false;
			if (!inputEnabled) return;
			base.OnMouseHover(e);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnMouseLeave(EventArgs e)
		{
			leaved = true;
			if (!cursorVisible && !internalCursorShowed)
			{
				internalCursorShowed = true;
				Cursor.Show();
			}
			if (!inputEnabled) return;
			base.OnMouseLeave(e);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnMouseMove(MouseEventArgs e)
		{
			leaved = false;
			lastMousePosition = new Point(e.X, e.Y);
			if (!inputEnabled) return;

			XScreen screen = CurrentScreen;
			if (screen.DeviceReseted)
			{
				// A controller returning true suppresses the MouseMove event. Without
				// DeviceReseted, the base handler still runs.
				if (mouseController != null &&
					mouseController.OnMouseMove(this, e)) return;
			}
			base.OnMouseMove(e);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnMouseUp(MouseEventArgs e)
		{
			leaved = false;
			lastMousePosition = new Point(e.X, e.Y);
			if (!inputEnabled) return;
			XScreen screen = CurrentScreen;
			if (screen.DeviceReseted)
			{
				// The controller's result is ignored here and the base handler always runs.
				if (mouseController != null)
					mouseController.OnMouseUp(this, e);
			}
			base.OnMouseUp(e);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			leaved = false;
			lastMousePosition = new Point(e.X, e.Y);
			if (!inputEnabled) return;
			XScreen screen = CurrentScreen;
			if (screen.DeviceReseted)
			{
				if (mouseController != null)
					mouseController.OnMouseWheel(this, e);
			}
			base.OnMouseWheel(e);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (!inputEnabled) return;
			base.OnKeyPress(e);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (!inputEnabled) return;
			base.OnKeyUp(e);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (!inputEnabled) return;

			XScreen screen = CurrentScreen;
			if (screen.DeviceReseted)
			{
				// Escape never satisfies a wait. Any other unhandled key is stored and marked
				// handled when a caller is waiting.
				if (!e.Handled && e.KeyCode != Keys.Escape)
					lock (waitKeyLock)
					{
						if (isWaitingForKey)
						{
							waitKeyKeyCode = e.KeyCode;
							e.Handled = true;
							Monitor.PulseAll(waitKeyLock);
						}
					}
				// Home reaches this only when the block above left it unhandled. OnHomeKey sees it
				// first, and a false result lets a waiting caller receive it.
				if (!e.Handled && e.KeyCode == Keys.Home &&
					!OnHomeKey(e))
					lock (waitKeyLock)
					{
						if (isWaitingForKey)
						{
							waitKeyKeyCode = e.KeyCode;
							e.Handled = true;
							Monitor.PulseAll(waitKeyLock);
						}
					}
			}
			// Runs even when e.Handled was set above, so KeyDown subscribers still see the key.
			base.OnKeyDown(e);
		}
		#endregion

		#region 鼠标和键盘输入
		/// <summary>
		/// 等待按键
		/// </summary>
		/// <param name="millisTimeout">超时时间，单位为毫秒</param>
		/// <param name="key">如果为true则等待按键，否则只等待超时</param>
		/// <returns>按下的键</returns>
		public Keys WaitForKeyMs(int millisTimeout, bool key)
		{
			// With key true the call blocks on the monitor; a timeout of -1 waits without limit. A
			// pulse leads to a read of the input queue and returns the stored key, while a timeout
			// returns Keys.None. On the UI thread the pulsing handlers could not run, so only the
			// timeout would end the wait.
			if (key)
			{
				lock (waitKeyLock)
				{
					isWaitingForKey = true;
					if (Monitor.Wait(waitKeyLock, millisTimeout))
					{
						inputQueue.ReadInput();
						isWaitingForKey = false;
						XSpace.CheckAbort();
						return waitKeyKeyCode;
					}
					else
					{
						isWaitingForKey = false;
						XSpace.CheckAbort();
						return Keys.None;
					}
				}
			}
			else
			{
				// 处理系统超时
				if (millisTimeout < 0)
				{
					// A negative timeout without key loops in 150 ms steps and leaves only through
					// XSpace.CheckAbort.
					while (true)
					{
						Thread.Sleep(150);
						XSpace.CheckAbort();
					}
				}

				// Sleeps at most 100 ms per step. For 250 the steps are 100, 100 and 50, then the
				// count reaches -50 and the loop ends. For 0 it makes one Sleep(0).
				while (millisTimeout >= 0)
				{
					Thread.Sleep(Math.Min(millisTimeout, 100));
					millisTimeout -= 100;
					XSpace.CheckAbort();
				}

				return Keys.None;
			}
		}

		/// <summary>
		/// 等待按键
		/// </summary>
		/// <param name="secondTimeout">超时时间，单位为秒</param>
		/// <param name="key">如果为true则等待按键，否则只等待超时</param>
		/// <returns>按下的键</returns>
		public Keys WaitForKey(double secondTimeout, bool key)
		{
			// Negative values are cast without scaling, so -1 stays -1 and means an unlimited
			// wait. Other values become milliseconds: 1.5 becomes 1500.
			if (Double.IsPositiveInfinity(secondTimeout) ||
				Double.IsNegativeInfinity(secondTimeout) ||
				secondTimeout < 0)
			{
				return WaitForKeyMs((int)secondTimeout, key);
			}
			else
			{
				return WaitForKeyMs((int)(secondTimeout * 1000), key);
			}
		}

		/// <summary>
		/// 等待按键
		/// </summary>
		/// <param name="secondTimeout">超时时间，单位为秒</param>
		/// <returns>按下的键</returns>
		public Keys WaitForKey(double secondTimeout)
		{
			if (Double.IsPositiveInfinity(secondTimeout) ||
				Double.IsNegativeInfinity(secondTimeout) ||
				secondTimeout < 0)
			{
				return WaitForKeyMs((int)secondTimeout);
			}
			else
			{
				return WaitForKeyMs((int)(secondTimeout * 1000));
			}
		}

		/// <summary>
		/// 等待按键
		/// </summary>
		/// <param name="millisTimeout">超时时间，单位为毫秒</param>
		/// <returns>按下的键</returns>
		public Keys WaitForKeyMs(int millisTimeout)
		{
			return WaitForKeyMs(millisTimeout, true);
		}

		/// <summary>
		/// 等待按键
		/// </summary>
		/// <returns>按下的键</returns>
		public Keys WaitForKey()
		{
			// -1 seconds becomes an unlimited key wait.
			return WaitForKey(-1);
		}

		/// <summary>
		/// 检查鼠标是否被按下
		/// </summary>
		/// <param name="button">鼠标键</param>
		/// <param name="whenFocused">是否在窗体处于焦点时才检查</param>
		/// <returns>返回是否被按下</returns>
		public bool IsKeyPressed(MouseButtons button, bool whenFocused)
		{
			if (whenFocused && !focused) return false;
			// Reads the live button state. Flags combine, so Left | Right returns true if either
			// button is down.
			return (Control.MouseButtons & button) != 0;
		}

		/// <summary>
		/// 检查鼠标是否被按下
		/// </summary>
		/// <param name="button">鼠标键</param>
		/// <returns>返回是否被按下</returns>
		public bool IsKeyPressed(MouseButtons button)
		{
			return IsKeyPressed(button, true);
		}

		/// <summary>
		/// 发出很高的声音
		/// </summary>
		[DefaultMethod]
		public void Beep()
		{
			XApplicationUtility.Beep();
		}

		/// <summary>
		/// 发出单调的声音
		/// </summary>
		/// <param name="frequency">频率</param>
		/// <param name="duration">持续时间，单位为秒</param>
		public void Beep([DefaultValue(1000)]int frequency, [DefaultValue(1.0f)]float duration)
		{
			XApplicationUtility.Beep(frequency, duration);
		}

		/// <summary>
		/// 发出指定音阶的声音
		/// </summary>
		/// <param name="toneName">音阶名称，取值范围从C1到B9</param>
		/// <param name="duration">持续时间，单位为秒</param>
		public void Beep([DefaultValue("A4")]string toneName, [DefaultValue(1.0f)]float duration)
		{
			XApplicationUtility.Beep(toneName, duration);
		}

		/// <summary>
		/// 检查按键是否被按下
		/// </summary>
		/// <param name="key">虚拟键值</param>
		/// <returns>表示按键是否被按下的布尔值</returns>
		[DefaultMethod]
		public bool IsKeyPressed(Keys key)
		{
			return IsKeyPressed(key, true);
		}

		/// <summary>
		/// 检查按键是否被按下
		/// </summary>
		/// <param name="key">虚拟键值</param>
		/// <param name="whenFocused">是否在窗体处于焦点时才检查</param>
		/// <returns>表示按键是否被按下的布尔值</returns>
		public bool IsKeyPressed(Keys key, bool whenFocused)
		{
			// Checks focus first, then asks XKeyboardUtility for the key state at call time.
			if (whenFocused && !focused) return false;
			return XKeyboardUtility.IsKeyPressedAsync(key);
		}
		#endregion

		#region Focus

		protected override void OnGotFocus(EventArgs e)
		{
			focused = true;
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			focused = false;
			base.OnLostFocus(e);
		}
		#endregion

		#region ReadString
		internal bool InDesignMode
		{
			get { return DesignMode; }
		}

		private delegate string ReadStringDelegate(string initialText, int selStart, int selLength,
			Font font, Color textColor, Color backColor, int x, int y, int width);

		private void ReadStringKeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter disables and hides the box, returns focus to the panel and sets Tag, which
			// ends ReadStringInternal's loop; Handled keeps the carriage return out of the text.
			if (!e.Handled && e.KeyChar == '\r')
			{
				e.Handled = true;
				TextBox textBox = (TextBox)sender;
				textBox.Enabled = false;
				textBox.Hide();
				Focus();
				textBox.Tag = true;
			}
		}

		/// <summary>
		/// Runs on the UI thread through Invoke. The box is added as a child and is disposed when
		/// the using block ends.
		/// </summary>
		private string ReadStringInternal(string initialText, int selStart, int selLength,
			Font font, Color textColor, Color backColor, int x, int y, int width)
		{
			using (TextBox textBox = new TextBox())
			{
				// Layout is suspended while the properties are set, and ResumeLayout sits in
				// finally so an exception cannot leave it suspended.
				SuspendLayout();
				try
				{
                    textBox.Tag = null;
					textBox.KeyPress += ReadStringKeyPress;
					if (initialText != null) textBox.Text = initialText;
					textBox.Location = new Point(x, y);
					if (font != null) textBox.Font = font;
					// Color.Empty, a null font and a width of 0 or less keep the text box
					// defaults.
					if (textColor != Color.Empty) textBox.ForeColor = textColor;
					if (backColor != Color.Empty) textBox.BackColor = backColor;
					if (width > 0) textBox.Width = width;
					Controls.Add(textBox);
					textBox.BringToFront();
				}
				finally
				{
					ResumeLayout();
				}
				textBox.Show();
				textBox.Focus();
				// 默认起点为-1,也就是末尾
				if (selStart < 0) selStart = textBox.Text.Length;
				// 默认长度为-1,也就是从起点到末尾
				if (selLength < 0) selLength = textBox.Text.Length - selStart;
				// For text "abc", selStart -1 becomes 3 and selLength 0 leaves the caret at the
				// end; selStart 1 with selLength -1 gives 2 and selects "bc".
				textBox.Select(selStart, selLength);
				// DoEvents lets the box receive keystrokes while this call holds the UI thread.
				// The loop ends on Enter through Tag, or on the box being destroyed, which yields
				// an empty string.
				while (textBox.Created && textBox.Tag == null)
				{
					Application.DoEvents();
					Thread.Sleep(100); // 防止一直检查BUG产生
				}
				if (!textBox.Created) return string.Empty;
				return textBox.Text;
			}
		}

		public string ReadString(string initialText, int selStart, int selLength,
			Font font, Color textColor, Color backColor, int x, int y, int width)
		{
			// Invoke blocks the calling thread until the text is entered, marshalling the work to
			// the UI thread.
			return (string)Invoke(new ReadStringDelegate(ReadStringInternal),
				initialText, selStart, selLength, font,
				textColor, backColor, x, y, width
				);
		}

		public string ReadString(string initialText, int selStart, int selLength,
			Font font, Color textColor, Color backColor, Point position, int width)
		{
			return (string)Invoke(new ReadStringDelegate(ReadStringInternal),
				initialText, selStart, selLength, font,
				textColor, backColor, position.X, position.Y, width
				);
		}

		public string ReadString(Font font, Color textColor, Color backColor, int x, int y, int width)
		{
			// The shorter overloads pass no initial text, caret at the end, position (0,0) unless
			// given, and width -1 for the default width.
			return ReadString(null, -1, 0, font, textColor, backColor, x, y, width);
		}

		public string ReadString(Font font, Color textColor, Color backColor, Point position, int width)
		{
			return ReadString(null, -1, 0, font, textColor, backColor, position.X, position.Y, width);
		}

		public string ReadString(Color textColor, Color backColor, int x, int y, int width)
		{
			return ReadString(null, -1, 0, null, textColor, backColor, x, y, width);
		}

		public string ReadString(Color textColor, Color backColor, Point position, int width)
		{
			return ReadString(null, -1, 0, null, textColor, backColor, position.X, position.Y, width);
		}

		public string ReadString(Color textColor, int x, int y, int width)
		{
			return ReadString(null, -1, 0, null, textColor, Color.Empty, x, y, width);
		}

		public string ReadString(Color textColor, Point position, int width)
		{
			return ReadString(null, -1, 0, null, textColor, Color.Empty, position.X, position.Y, width);
		}

		public string ReadString(Font font, int x, int y, int width)
		{
			return ReadString(null, -1, 0, font, Color.Empty, Color.Empty, x, y, width);
		}

		public string ReadString(Font font, Point position, int width)
		{
			return ReadString(null, -1, 0, font, Color.Empty, Color.Empty, position.X, position.Y, width);
		}

		public string ReadString(Font font, Color textColor, Color backColor, int x, int y)
		{
			return ReadString(null, -1, 0, font, textColor, backColor, x, y, -1);
		}

		public string ReadString(Font font, Color textColor, Color backColor, Point position)
		{
			return ReadString(null, -1, 0, font, textColor, backColor, position.X, position.Y, -1);
		}

		public string ReadString(Color textColor, Color backColor, int x, int y)
		{
			return ReadString(null, -1, 0, null, textColor, backColor, x, y, -1);
		}

		public string ReadString(Color textColor, Color backColor, Point position)
		{
			return ReadString(null, -1, 0, null, textColor, backColor, position.X, position.Y, -1);
		}

		public string ReadString(Color textColor, int x, int y)
		{
			return ReadString(null, -1, 0, null, textColor, Color.Empty, x, y, -1);
		}

		public string ReadString(Color textColor, Point position)
		{
			return ReadString(null, -1, 0, null, textColor, Color.Empty, position.X, position.Y, -1);
		}

		public string ReadString(Font font, int x, int y)
		{
			return ReadString(null, -1, 0, font, Color.Empty, Color.Empty, x, y, -1);
		}

		public string ReadString(Font font, Point position)
		{
			return ReadString(null, -1, 0, font, Color.Empty, Color.Empty, position.X, position.Y, -1);
		}

		public virtual string ReadString()
		{
			return ReadString(null, -1, 0, null, Color.Empty, Color.Empty, 0, 0, -1);
		}

		public string ReadString(string initialText)
		{
			return ReadString(initialText, -1, 0, null, Color.Empty, Color.Empty, 0, 0, -1);
		}

		public string ReadString(int x, int y, int width)
		{
			return ReadString(null, -1, 0, null, Color.Empty, Color.Empty, x, y, width);
		}

		public string ReadString(Point position, int width)
		{
			return ReadString(null, -1, 0, null, Color.Empty, Color.Empty, position.X, position.Y, width);
		}

		public string ReadString(int x, int y)
		{
			return ReadString(x, y, -1);
		}

		public string ReadString(Point position)
		{
			return ReadString(position.X, position.Y, -1);
		}

		public string ReadString(string initialText, int selStart, int selLength)
		{
			return ReadString(initialText, selStart, selLength, null, Color.Empty, Color.Empty, 0, 0, -1);
		}

		public string ReadString(string initialText, int selStart)
		{
			// selLength 0 places the caret at selStart without selecting anything.
			return ReadString(initialText, selStart, 0);
		}

		public string ReadString(string initialText, int selStart, int selLength, int x, int y, int width)
		{
			return ReadString(initialText, selStart, selLength, null, Color.Empty, Color.Empty, x, y, width);
		}
		#endregion

	}

}
