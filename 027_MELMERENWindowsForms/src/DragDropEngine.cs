/*
 * Runs an in-process drag-and-drop between controls: DoDragDrop records the data and resets the
 * state, then installs the engine as an application message filter that intercepts mouse and
 * keyboard messages until the drag ends. Each intercepted mouse message first re-resolves the
 * control under the cursor, then messages become enter, over, leave, query-continue, drop and
 * feedback events, raised on the target control's own engine with the source engine as sender.
 * Every ending goes through PerformFinalOperations, which closes the drag and reports the outcome
 * through the callback and the source engine's DragCancel and DragFinished events. A timer scrolls
 * the target while the cursor rests near its edges, marshalled back to the UI thread through a
 * hidden control.
 */
namespace MELMEREN.Windows.Forms {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
    using MELMEREN.Win32;
	using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;
	using AxHost = System.Windows.Forms.AxHost;
    using System.Threading;
	using Timer=System.Timers.Timer;

	public delegate void DragDropFinishedHandler(object sender, DragDropFinishedArgs e);
	public delegate void DragDropFinishedCallback(DragDropFinishedArgs e);

    public class DragDropEngine : IMessageFilter {
		/// <summary>
		/// Pixel step for edge, arrow-key and timer scrolling, and also the width of the edge bands
		/// that start auto-scrolling.
		/// </summary>
		public const int ScrollIndex = 29;
		public const int ScrollDuration = 100;
		/// <summary>
		/// Delay before the first auto-scroll step after the cursor enters an edge band; later
		/// steps use ScrollDuration.
		/// </summary>
		public const int ScrollDurationFirstTime = 250;
		private const int MouseLastMessage = 0x20F;
		private const int KeyLastMessage = 0x10F;
		/// <summary>
		/// System.Timers.Timer raises Elapsed on a thread-pool thread, so scrollTimer_Elapsed hops
		/// back through invoker before touching controls.
		/// </summary>
		private Timer scrollTimer = new Timer();

        public DragDropEngine(IDragDropControl owner) {
			// A null owner and an owner that is not a Control both raise the same
			// ArgumentNullException.
			if (owner == null || !(owner is Control)) {
				throw new ArgumentNullException();
			}
			this.owner = owner;
			// A hidden control whose handle is created here, on the constructing thread, so
			// BeginInvoke can post work to that thread; the engine should therefore be built on
			// the UI thread.
			invoker = new Control();
			invoker.CreateControl();
			scrollTimer.Interval = ScrollDuration;
			scrollTimer.AutoReset = true;
			scrollTimer.Elapsed += new System.Timers.ElapsedEventHandler(scrollTimer_Elapsed);
			KeyboardController = new DefaultKeyboardController(this);
		}

		/// <summary>
		/// Guards inAction and the state reset at drag start, since CloseDragDrop may be reached
		/// from handlers while DoDragDrop is setting up.
		/// </summary>
		private object inActionSync = new object();
		DragEventHandler dragDrop;
		DragEventHandler dragEnter;
		QueryContinueDragEventHandler queryContinueDrag;
		GiveFeedbackEventHandler giveFeedback;
		EventHandler dragLeave;
		DragEventHandler dragOver;
		DragDropFinishedHandler dragCancel;
		DragDropFinishedHandler dragFinished;
		EventHandler dragStarted;
		
		IDragDropControl targetControl;
		IDragDropControl targetControlGiveFeedback;
		bool allowRightMouseButtonDragDrop;

		/// <summary>
		/// Synchronized accessors lock on the engine instance while handlers are added or removed.
		/// </summary>
		public event DragEventHandler DragDrop { [MethodImpl(MethodImplOptions.Synchronized)] add { dragDrop += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { dragDrop -= value; } }
		public event DragEventHandler DragEnter { [MethodImpl(MethodImplOptions.Synchronized)] add { dragEnter += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { dragEnter -= value; } }
		public event QueryContinueDragEventHandler QueryContinueDrag { [MethodImpl(MethodImplOptions.Synchronized)] add { queryContinueDrag += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { queryContinueDrag -= value; } }
		public event GiveFeedbackEventHandler GiveFeedback { [MethodImpl(MethodImplOptions.Synchronized)] add { giveFeedback += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { giveFeedback -= value; } }
		public event EventHandler DragLeave { [MethodImpl(MethodImplOptions.Synchronized)] add { dragLeave += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { dragLeave -= value; } }
		public event DragEventHandler DragOver { [MethodImpl(MethodImplOptions.Synchronized)] add { dragOver += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { dragOver -= value; } }
		public event DragDropFinishedHandler DragCancel { [MethodImpl(MethodImplOptions.Synchronized)] add { dragCancel += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { dragCancel -= value; } }
		public event DragDropFinishedHandler DragFinished { [MethodImpl(MethodImplOptions.Synchronized)] add { dragFinished += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { dragFinished -= value; } }
		public event EventHandler DragStarted { [MethodImpl(MethodImplOptions.Synchronized)] add { dragStarted += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { dragStarted -= value; } }

		public bool AllowRightMouseButtonDragDrop {
			get { return allowRightMouseButtonDragDrop; }
			set { allowRightMouseButtonDragDrop = value; }
		}
		public IDragDropControl TargetControl { get { return targetControl; } }
		public void SetCursor(Cursor cursor) {
			Cursor.Current = cursor;
			if (Control != null && cursor != Control.Cursor) {
				Control.Cursor = cursor;
			}
		}

		Cursor cursorOld;
		Control control;
		private Control Control {
			get { return control; }
			set { control = value; }
		}

		/// <summary>
		/// Finds the window under the cursor; a drag-drop control whose DragDropClientRectangle
		/// does not contain the point counts as no target, but other controls are still tracked for
		/// cursor handling.
		/// </summary>
		private void SetTargetWindow() {
			Point pt = Control.MousePosition;
			Control newControl = Control.FromHandle(NativeMethods.WindowFromPoint(pt));
			if (newControl is IDragDropControl) {
				Rectangle rect = ((IDragDropControl) newControl).DragDropClientRectangle;
				Point ptNewControl = newControl.PointToClient(pt);
				// The rectangle is half-open: with rect (0,0,100,50), the point (100,10) fails
				// Right > X and is treated as outside.
				if (rect.X <= ptNewControl.X && rect.Y <= ptNewControl.Y && rect.Right > ptNewControl.X && rect.Bottom > ptNewControl.Y) {
					// Nothing to do.
				} else {
					newControl = null;
				}
			}
			SetTargetWindow(newControl);
		}
		private void SetTargetWindow(Control newControl) {
			IDragDropControl newDragDropControl = newControl as IDragDropControl;
			// Nothing happens while the cursor stays over the same control, so enter, leave and
			// cursor swaps fire only on a change.
			if (newControl != Control) {
				if (newDragDropControl != targetControl && targetControl != null) {
					FireDragLeave();
				}
				if (Control != null) {
					// Gives the control being left back the cursor it had when the pointer
					// arrived.
					Control.Cursor = cursorOld;
				}
				bool fireDragEnter = (newDragDropControl != targetControl);
				targetControl = newDragDropControl;
				// Feedback keeps going to the last valid target, so moving over empty space still
				// reports effects of None to that target's GiveFeedback handlers.
				if (IsTargetValid()) {
					targetControlGiveFeedback = targetControl;
				}
				Control = newControl;
				if (Control != null) {
					cursorOld = Control.Cursor;
				}
				// A change of window that keeps the same target only refreshes feedback instead of
				// firing DragEnter again.
				if (fireDragEnter && targetControl != null) {
					FireDragEnter();
				} else {
					FireGiveFeedback();
				}
			}
		}
		bool IMessageFilter.PreFilterMessage(ref Message m) {
			// The filter leaves only when its posted removal runs; messages queued before that (the
			// button-up of the click that dropped) belong to no drag and pass on untouched.
			if (!inAction) {
				return false;
			}
			// ignore is true when a handler already acted on or ended the drag; such a message
			// then passes on to normal dispatch instead of being swallowed.
			bool ignore = false;
			if (m.Msg >= (int) Win32.WM.MOUSEFIRST && m.Msg <= MouseLastMessage) {
				SetTargetWindow();
				switch (m.Msg) {
					case (int) Win32.WM.MOUSEMOVE:
						ignore = WmMouseMove(ref m);
						break;
					case (int) Win32.WM.MOUSEWHEEL:
						ignore = WmMouseWheel(ref m);
						break;
					case (int) Win32.WM.LBUTTONDBLCLK:
						ignore = WmLButtonDblclk();
						break;
					case (int) Win32.WM.RBUTTONUP:
						if (AllowRightMouseButtonDragDrop) {
							ignore = WmLButtonUp();
						} else {
							ignore = WmRButtonUp();
						}
						break;
					case (int) Win32.WM.RBUTTONDOWN:
						if (AllowRightMouseButtonDragDrop) {
							ignore = WmLButtonDown();
						} else {
							ignore = WmRButtonDown();
						}
						break;
					case (int) Win32.WM.LBUTTONDOWN:
						ignore = WmLButtonDown();
						break;
					case (int) Win32.WM.LBUTTONUP:
						ignore = WmLButtonUp();
						break;
					// Any other message in the mouse range, such as a middle-button click, cancels
					// the drag and passes on.
					default:
						PerformFinalOperations(SpecialDragDropEffects.Cancel);
						ignore = true;
						break;
				}
			}
			if (m.Msg >= (int) Win32.WM.KEYFIRST && m.Msg <= KeyLastMessage) {
				bool escapePressed = false;
				bool continueLoop = true;
				if (m.Msg == (int) Win32.WM.KEYDOWN) {
					if (keyboardController != null) {
						keyboardController.OnKeyDown(new KeyEventArgs(((Keys) m.WParam.ToInt32())), ref escapePressed, ref continueLoop);
					}
				}
				// A controller that clears continueLoop (Delete, Enter, Space) has already ended
				// or dropped the drag, so no query follows.
				if (continueLoop) {
					if (escapePressed) {
						ignore = FireQueryContinueDrag(DragAction.Cancel, escapePressed);
					} else {
						// suppress keeps a key press over an invalid target from ending the drag;
						// the query then only refreshes DragOver.
						suppress = true;
						ignore = FireQueryContinueDrag(DragAction.Continue);
						suppress = false;
					}
				}
			}
			if (ignore) {
				return false;
			}
			// While the drag is active, every mouse and keyboard message that was not handed back
			// is swallowed so the controls under the cursor never see it.
			if (m.Msg >= (int) Win32.WM.KEYFIRST && m.Msg <= KeyLastMessage
				|| m.Msg >= (int) Win32.WM.MOUSEFIRST && m.Msg <= MouseLastMessage) {
				return true;
			}
			return false;
		}
		private IKeyboardController keyboardController;
		public IKeyboardController KeyboardController {
			get { return keyboardController; }
			set { keyboardController = value; }
		}
		/// <summary>
		/// Marks the drag as really moving once the cursor leaves a 16-pixel box around the start
		/// point; e.g. start (100,100), moving to (117,100) exceeds 116 and sets mouseMoved.
		/// </summary>
		private bool WmMouseMove(ref Message m) {
			if (!mouseMoved) {
				NativeMethods.POINT point = new NativeMethods.POINT(m.LParam.ToInt32());
				if (NativeMethods.ClientToScreen(new HandleRef(null, m.HWnd), ref point) != 0) {
					Size drag = new Size(16, 16);
					if (point.X < mousePt.X - drag.Width ||
						point.Y < mousePt.Y - drag.Height ||
						point.X > mousePt.X + drag.Width ||
						point.Y > mousePt.Y + drag.Height) {
						mouseMoved = true;
					}
				} else {
					mouseMoved = true;
				}
			}
			if (mouseMoved) {
				TestAutoScrolling();
			}
			FireDragOver();
			return false;
		}
		private enum AutoScrollDirection {
			Top, Left, Bottom, Right, Client
		}
		/// <summary>
		/// Chosen by TestAutoScrolling and read by Scroll on every timer tick; Client means no
		/// scrolling.
		/// </summary>
		private AutoScrollDirection scrollDirection = new AutoScrollDirection();
		/// <summary>
		/// Reads the position and writes it back negated plus one step; e.g. reading (0,-58) with
		/// direction Top writes (0,29), one ScrollIndex nearer the top.
		/// </summary>
		private void Scroll() {
			if (IsTargetValid()) {
				if (TargetControl != null) {
					Point pt = TargetControl.AutoScrollPosition;
					switch (scrollDirection) {
						case AutoScrollDirection.Top:
							TargetControl.AutoScrollPosition = new Point(-pt.X, -pt.Y - ScrollIndex);
							break;
						case AutoScrollDirection.Left:
							TargetControl.AutoScrollPosition = new Point(-pt.X - ScrollIndex, -pt.Y);
							break;
						case AutoScrollDirection.Right:
							TargetControl.AutoScrollPosition = new Point(-pt.X + ScrollIndex, -pt.Y);
							break;
						case AutoScrollDirection.Bottom:
							TargetControl.AutoScrollPosition = new Point(-pt.X, -pt.Y + ScrollIndex);
							break;
					}
				}
			}
		}
		/// <summary>
		/// Edges are tested in the order top, left, bottom, right, so a corner takes the first band
		/// that matches; the top and left bands are measured from client coordinate 0, the bottom
		/// and right bands inward from rect.Bottom and rect.Right.
		/// </summary>
		private void TestAutoScrolling() {
			if (IsTargetValid()) {
				Point pt = ((Control)TargetControl).PointToClient(Control.MousePosition);
				Rectangle rect = TargetControl.DragDropClientRectangle;
				if (pt.X >= rect.Left && pt.X < rect.Right &&
					pt.Y >= rect.Top && pt.Y < ScrollIndex) {
					scrollDirection = AutoScrollDirection.Top;
				} else if (pt.X >= rect.Left && pt.X < ScrollIndex &&
					pt.Y >= rect.Top && pt.Y < rect.Bottom) {
					scrollDirection = AutoScrollDirection.Left;
				} else if (pt.X >= rect.Left && pt.X < rect.Right &&
					pt.Y >= rect.Bottom - ScrollIndex && pt.Y < rect.Bottom) {
					scrollDirection = AutoScrollDirection.Bottom;
				} else if (pt.X >= rect.Right - ScrollIndex && pt.X < rect.Right &&
					pt.Y >= rect.Top && pt.Y < rect.Bottom) {
					scrollDirection = AutoScrollDirection.Right;
				} else {
					scrollDirection = AutoScrollDirection.Client;
				}
				// Leaving every band stops the timer; entering one starts it at 250 ms, while
				// later moves inside a band set the 100 ms interval.
				if (scrollDirection == AutoScrollDirection.Client) {
					scrollTimer.Enabled = false;
				} else {
					if (scrollTimer.Enabled) {
						scrollTimer.Interval = ScrollDuration;
					} else {
						scrollTimer.Interval = ScrollDurationFirstTime;
					}
					scrollTimer.Enabled = true;
				}
			}
		}
		private bool WmMouseWheel(ref Message msg) {
			IDragDropControl control = this.TargetControl;
			if (control != null) {
				// The wheel delta sits in the high word of WParam; the arithmetic shift keeps its
				// sign, so 120 gives 120 and -120 gives -120.
				int distance = ((int)(long) msg.WParam) >> 16; // >> Delta Key State;
				// With 3 scroll lines a delta of 120 moves the view 360 pixels up, and a negative
				// delta moves it down.
				control.AutoScrollPosition = new Point(-control.AutoScrollPosition.X, -control.AutoScrollPosition.Y - distance * SystemInformation.MouseWheelScrollLines);
				FireDragOver();
			}
			return false;
		}
		/// <summary>
		/// A double click before the cursor leaves the start box ends the drag as SelectObject and
		/// lets the message through.
		/// </summary>
		private bool WmLButtonDblclk() {
			if (!mouseMoved) {
				PerformFinalOperations(SpecialDragDropEffects.SelectObject);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Releasing the right button without moving ends the drag as ContextMenu; after moving it
		/// asks the target to drop.
		/// </summary>
		private bool WmRButtonUp() {
			if (mouseMoved) {
				return FireQueryContinueDrag(DragAction.Drop);
			} else {
				PerformFinalOperations(SpecialDragDropEffects.ContextMenu);
				return true;
			}
		}
		private bool WmRButtonDown() {
			return false;
		}
		/// <summary>
		/// A press with only the drag button down is a drop in click-move-click style, and the
		/// press itself is swallowed; any other button mix asks to cancel.
		/// </summary>
		private bool WmLButtonDown() {
			if (Control.MouseButtons == MouseButtons.Left
				|| (AllowRightMouseButtonDragDrop && Control.MouseButtons == MouseButtons.Right)) {
				FireQueryContinueDrag(DragAction.Drop);
				return false;
			} else {
				return FireQueryContinueDrag(DragAction.Cancel);
			}
		}
		/// <summary>
		/// Releasing before the cursor leaves the start box does not drop, so the drag continues
		/// until a later click; the release is swallowed either way.
		/// </summary>
		private bool WmLButtonUp() {
			return (mouseMoved && FireQueryContinueDrag(DragAction.Drop));
		}

		public bool IsActive { get { return inAction; } }
		/// <summary>
		/// Sets the effect that the next feedback or drop reports, as handlers do through
		/// DragEventArgs.Effect.
		/// </summary>
		public  void InternalSetEffects(DragDropEffects effects) { this.effects = effects; }
		/// <summary>
		/// Maps the effect a drop ended with onto the final outcome: Copy and Move keep their
		/// meaning, anything else, including combined flags, counts as Cancel.
		/// </summary>
		public void PerformFinalOperations(DragDropEffects effects) {
		    switch(effects){
	        case DragDropEffects.Copy:
	            PerformFinalOperations(SpecialDragDropEffects.Copy);
	            break;
	        case DragDropEffects.Move:
	            PerformFinalOperations(SpecialDragDropEffects.Move);
	            break;
	        case DragDropEffects.None:
	        default:
	            PerformFinalOperations(SpecialDragDropEffects.Cancel);
	            break;
		    }
		}
		public void PerformFinalOperations(SpecialDragDropEffects effects) {
			// Closing first means IsActive is false inside the handlers below, so a callback can
			// start a new drag.
			CloseDragDrop();
			try {
				if (callBackFunction != null) {
					callBackFunction(new DragDropFinishedArgs(data, effects));
				}
				// DragCancel fires only when the outcome contains every bit of Cancel; the
				// callback and DragFinished fire for every outcome.
				if (dragCancel != null && (effects & SpecialDragDropEffects.Cancel) == SpecialDragDropEffects.Cancel) {
					dragCancel(this, new DragDropFinishedArgs(data, effects));
				}
				if (dragFinished != null) {
					dragFinished(this, new DragDropFinishedArgs(data, effects));
				}
		    } catch (ThreadAbortException) {
		        throw;
			} catch (ThreadInterruptedException) {
		        throw;
			} catch (MELMEREN.XUtility.XThreadAbortException) {
		        throw;
			} catch (Exception ex) {
                CloseDragDrop();
                System.Windows.Forms.Application.OnThreadException(ex);
			}
		}
		Control invoker;
		/// <summary>
		/// Running it a second time does nothing, because inAction is checked and cleared under the
		/// lock; filter removal is posted rather than done here, as this can run from inside
		/// PreFilterMessage.
		/// </summary>
		private void CloseDragDrop() {
			lock (inActionSync) {
				if (inAction) {
					scrollTimer.Enabled = false;
					inAction = false;
					if (!invoker.IsDisposed) {
						invoker.BeginInvoke(new MethodInvoker(RemoveFilter));
					}
					// The cursor is restored only while the owner is alive and a control is still
					// tracked.
					if (!((Control) owner).IsDisposed && (Control != null)) {
						Control.Cursor = cursorOld;
					}
				}
			}
		}
		private void _RemoveFilter() {
			Application.RemoveMessageFilter(this);
		}
		private void RemoveFilter() {
			invoker.BeginInvoke(new MethodInvoker(_RemoveFilter));
		}
		private void FireDragDrop() {
			if (!IsTargetValid()) {
				effects = DragDropEffects.None;
			} else if (TargetControl.DragDropEngine.dragDrop != null) {
				// The drag is closed before the target's DragDrop handler runs, so that handler
				// works with the filter inactive and can start a new drag.
				CloseDragDrop();
				DragEventArgs de = new DragEventArgs(data, GetKeyState(), Control.MousePosition.X, Control.MousePosition.Y, allowedEffects, effects);
				try {
					TargetControl.Focus();
					TargetControl.DragDropEngine.dragDrop(this, de);
				} catch (ThreadAbortException) {
					throw;
				} catch (ThreadInterruptedException) {
					throw;
				} catch (MELMEREN.XUtility.XThreadAbortException) {
					throw;
				} catch (Exception ex) {
					CloseDragDrop();
					Application.OnThreadException(ex);
					return;
				}
				// The handler's chosen effect becomes the outcome passed to PerformFinalOperations
				// by the caller.
				effects = de.Effect;
			}
		}
		private void FireDragOver() {
			if (!IsTargetValid()) {
				effects = DragDropEffects.None;
			} else if (TargetControl.DragDropEngine.dragOver != null) {
				// The effect from the previous DragOver is passed in, and the handler's reply
				// replaces it.
				DragEventArgs de = new DragEventArgs(data, GetKeyState(), Control.MousePosition.X, Control.MousePosition.Y, allowedEffects, effects);
				try {
					TargetControl.DragDropEngine.dragOver(this, de);
					effects = de.Effect;
				} catch (ThreadAbortException) {
					throw;
				} catch (ThreadInterruptedException) {
					throw;
				} catch (MELMEREN.XUtility.XThreadAbortException) {
					throw;
				} catch (Exception ex) {
					CloseDragDrop();
					Application.OnThreadException(ex);
					return;
				}
			}
			FireGiveFeedback();
		}
		private void FireGiveFeedback() {
			try {
				if (targetControlGiveFeedback != null && targetControlGiveFeedback.DragDropEngine.giveFeedback != null) {
					targetControlGiveFeedback.DragDropEngine.giveFeedback(this, new GiveFeedbackEventArgs(effects, false));
				}
			} catch (ThreadAbortException) {
				throw;
			} catch (ThreadInterruptedException) {
				throw;
			} catch (MELMEREN.XUtility.XThreadAbortException) {
				throw;
			} catch (Exception ex) {
				CloseDragDrop();
				Application.OnThreadException(ex);
			}
		}
		/// <summary>
		/// A target counts only when one exists and its AllowDrop is set; every event helper checks
		/// this first.
		/// </summary>
		private bool IsTargetValid() {
			return (TargetControl != null && TargetControl.AllowDrop);
		}
		private int GetKeyState() {
			// Only Ctrl pressed alone yields MK_CONTROL; Ctrl+Shift is a different Keys value and
			// yields 0.
			switch (Control.ModifierKeys) {
				case Keys.Control:
					return NativeMethods.MK_CONTROL;
				default:
					return 0;
			}
		}
		private bool FireQueryContinueDrag(DragAction action) {
			return FireQueryContinueDrag(action, false);
		}
		private bool FireQueryContinueDrag(DragAction action, bool escapePressed) {
			return FireQueryContinueDrag(new QueryContinueDragEventArgs(GetKeyState(), escapePressed, action));
		}
		/// <summary>
		/// Returns true when the drag ended here; the caller then lets the triggering message pass
		/// on.
		/// </summary>
		private bool FireQueryContinueDrag(QueryContinueDragEventArgs e) {
			if (!IsTargetValid()) {
				// During DoDragDrop setup and non-Escape key presses, an invalid target leaves the
				// drag running and returns false.
				if (suppress) {
					// Ignore the whole event.
				} else {
					if (e.EscapePressed) {
						PerformFinalOperations(SpecialDragDropEffects.Cancel);
						return true;
					} else {
						// Releasing or clicking with no valid target under the cursor ends the
						// drag as Remove.
						effects = DragDropEffects.None;
						PerformFinalOperations(SpecialDragDropEffects.Remove);
						return true;
					}
				}
			} else {
				try {
					if (TargetControl.DragDropEngine != null && TargetControl.DragDropEngine.queryContinueDrag != null) {
						// The handler may rewrite e.Action, and the branches below follow the
						// rewritten value.
						TargetControl.DragDropEngine.queryContinueDrag(this, e);
					}
				} catch (ThreadAbortException) {
					throw;
				} catch (ThreadInterruptedException) {
					throw;
				} catch (MELMEREN.XUtility.XThreadAbortException) {
					throw;
				} catch (Exception ex) {
					CloseDragDrop();
					System.Windows.Forms.Application.OnThreadException(ex);
					return true;
				}
				if (e.Action == DragAction.Drop) {
					FireDragDrop();
					PerformFinalOperations(effects);
					return true;
				} else if (e.Action == DragAction.Cancel) {
					PerformFinalOperations(SpecialDragDropEffects.Cancel);
					return true;
				} else if (e.Action == DragAction.Continue) {
					FireDragOver();
				}
			}
			return false;
		}
		/// <summary>
		/// Whether or not a handler runs, effects ends as None and the last valid target is told so
		/// through feedback.
		/// </summary>
		private void FireDragLeave() {
			if (!IsTargetValid()) {
				effects = DragDropEffects.None;
			} else if (TargetControl.DragDropEngine.dragLeave != null) {
				try {
					TargetControl.DragDropEngine.dragLeave(this, EventArgs.Empty);
				} catch (ThreadAbortException) {
					throw;
				} catch (ThreadInterruptedException) {
					throw;
				} catch (MELMEREN.XUtility.XThreadAbortException) {
					throw;
				} catch (Exception ex) {
					CloseDragDrop();
					Application.OnThreadException(ex);
					return;
				}
			}
			effects = DragDropEffects.None;
			FireGiveFeedback();
		}
		private void FireDragEnter() {
			if (!IsTargetValid()) {
				effects = DragDropEffects.None;
			} else {
				// Enter and over share one argument object, so DragOver sees the effect DragEnter
				// chose.
				DragEventArgs e = new DragEventArgs(data, GetKeyState(), Control.MousePosition.X, Control.MousePosition.Y, allowedEffects, effects);
				try {
					if (TargetControl.DragDropEngine.dragEnter != null) {
						TargetControl.DragDropEngine.dragEnter(this, e);
					}
					if (TargetControl.DragDropEngine.dragOver != null) {
						TargetControl.DragDropEngine.dragOver(this, e);
					}
				} catch (ThreadAbortException) {
					throw;
				} catch (ThreadInterruptedException) {
					throw;
				} catch (MELMEREN.XUtility.XThreadAbortException) {
					throw;
				} catch (Exception ex) {
					CloseDragDrop();
					Application.OnThreadException(ex);
					return;
				}
				effects = e.Effect;
			}
			FireGiveFeedback();
		}

		bool inAction = false;
		IDragDropControl owner;
		/// <summary>
		/// Starts the drag and returns at once; the outcome arrives later through callBackFunction
		/// and the events. Returns false when a drag is already active or setup failed.
		/// </summary>
		public bool DoDragDrop(object data, DragDropEffects allowedEffects, DragDropFinishedCallback callBackFunction) {
			this.startButton = Control.MouseButtons;

			lock (inActionSync) {
				if (inAction) {
					return false;
				}
				// Plain objects are wrapped in a DataObject so handlers always receive an
				// IDataObject.
				if (!(data is IDataObject)) {
					data = new DataObject(data);
				}
				mousePt = Control.MousePosition;
				mouseMoved = false;
				Control = null;
				cursorOld = null;
				this.callBackFunction = callBackFunction;
				this.data = data as IDataObject;
				this.effects = DragDropEffects.None;
				this.allowedEffects = allowedEffects;
				this.inAction = true;
				// Kept on during setup so the first query cannot end the drag when the start point
				// has no valid target.
				this.suppress = true;
				targetControl = null;
				targetControlGiveFeedback = null;
				// DragStarted runs while the lock is held.
				if (dragStarted != null) {
					dragStarted(this, EventArgs.Empty);
				}
			}
			try {
				// Passing the owner first makes it the current control and target, then the second
				// call moves to whatever is really under the cursor.
				SetTargetWindow((Control) owner);
				SetTargetWindow();
				FireQueryContinueDrag(DragAction.Continue);
				this.suppress = false;
				lock (inActionSync) {
					// A handler fired during setup may already have ended the drag; the filter is
					// installed only if it is still running.
					if (inAction) {
						Application.AddMessageFilter(this);
					}
				}
			} catch (Exception ex) {
				RemoveFilter();
				CloseDragDrop();
				Application.OnThreadException(ex);
				return false;
			}
			return true;
		}

		Point mousePt;
		bool mouseMoved;
		DragDropEffects effects;
		DragDropEffects allowedEffects;
		IDataObject data;
		DragDropFinishedCallback callBackFunction;
		bool suppress;
		MouseButtons startButton = MouseButtons.None;
		/// <summary>
		/// Each tick scrolls one step and then reports the new position through DragOver.
		/// </summary>
		private void OnScrollTimerElapsed() {
			Scroll();
			FireDragOver();
		}
		private void scrollTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
			if ((invoker != null) && (invoker.InvokeRequired)) {
				if (!invoker.IsDisposed) {
					invoker.BeginInvoke(new MethodInvoker(OnScrollTimerElapsed));
				}
			} else {
				OnScrollTimerElapsed();
			}
		}

		/// <summary>
		/// Arrow, Home, End and Page keys scroll a valid target; Delete, Enter, Space and Escape
		/// apply whatever the target. Keys are matched on the exact KeyData, so a key held with a
		/// modifier matches none of them.
		/// </summary>
		public class DefaultKeyboardController: IKeyboardController {
			protected readonly DragDropEngine dragDropEngine;
			public DefaultKeyboardController(DragDropEngine dragDropEngine) {
				this.dragDropEngine = dragDropEngine;
			}
			public virtual void OnKeyDown(KeyEventArgs e, ref bool escapePressed, ref bool continueLoop) {
				if (dragDropEngine.IsTargetValid()) {
					if (!e.Handled) {
						Point pt = dragDropEngine.TargetControl.AutoScrollPosition;
						switch (e.KeyData) {
							case Keys.End:
								// End jumps to the maximum height, Home to the top, each keeping
								// the horizontal position.
								dragDropEngine.TargetControl.AutoScrollPosition = new Point(-pt.X, dragDropEngine.TargetControl.AutoScrollMaximum.Height);
								break;
							case Keys.Home:
								dragDropEngine.TargetControl.AutoScrollPosition = new Point(-pt.X, 0);
								break;
							case Keys.PageUp:
								dragDropEngine.TargetControl.AutoScrollPosition = new Point(-pt.X, -pt.Y - dragDropEngine.TargetControl.AutoScrollPage.Height);
								break;
							case Keys.PageDown:
								dragDropEngine.TargetControl.AutoScrollPosition = new Point(-pt.X, -pt.Y + dragDropEngine.TargetControl.AutoScrollPage.Height);
								break;
							case Keys.Down:
								dragDropEngine.TargetControl.AutoScrollPosition = new Point(-pt.X, -pt.Y + DragDropEngine.ScrollIndex);
								break;
							case Keys.Up:
								dragDropEngine.TargetControl.AutoScrollPosition = new Point(-pt.X, -pt.Y - DragDropEngine.ScrollIndex);
								break;
							case Keys.Left:
								dragDropEngine.TargetControl.AutoScrollPosition = new Point(-pt.X - DragDropEngine.ScrollIndex, -pt.Y);
								break;
							case Keys.Right:
								dragDropEngine.TargetControl.AutoScrollPosition = new Point(-pt.X + DragDropEngine.ScrollIndex, -pt.Y);
								break;
						}
					}
				}
				switch (e.KeyData) {
					case Keys.Delete:
						continueLoop = false;
						// Delete ends the drag as Remove with effects of None, and clears
						// continueLoop so PreFilterMessage asks nothing more.
						dragDropEngine.effects = DragDropEffects.None;
						dragDropEngine.PerformFinalOperations(SpecialDragDropEffects.Remove);
						break;
					case Keys.Enter:
					case Keys.Space:
						continueLoop = false;
						dragDropEngine.FireQueryContinueDrag(DragAction.Drop);
						break;
					case Keys.Escape:
						// Escape only flags the press; PreFilterMessage then sends a Cancel query
						// to the target.
						escapePressed = true;
						break;
				}
			}
		}
		public interface IKeyboardController {
			void OnKeyDown(KeyEventArgs e, ref bool escapePressed, ref bool continueLoop);
		}
	}
	/// <summary>
	/// Carries the dragged data and the final outcome to the callback and to DragCancel and
	/// DragFinished handlers.
	/// </summary>
	public class DragDropFinishedArgs : EventArgs {
		private SpecialDragDropEffects effects;
		private IDataObject data;
		
		public IDataObject DataObject { get { return data; } }
		public SpecialDragDropEffects Effects { get { return effects; } }

		public DragDropFinishedArgs(IDataObject data, SpecialDragDropEffects effects) {
			this.effects = effects;
			this.data = data;
		}
	}
}
