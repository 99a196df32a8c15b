/*
 * Base control that owns the window's built-in scroll bars and turns scroll messages into
 * overridable callbacks. Scroll-bar settings go into a nested BuiltinScrollBars object, which only
 * stores them until the window handle exists. After that, it batches every change into one posted
 * refresh that calls SetScrollInfo or hides the bar. WndProc reads the current and tracking
 * positions for WM_HSCROLL and WM_VSCROLL and passes them to OnHScroll or OnVScroll, and
 * WM_SETCURSOR goes to OnSetCursor. The ScrollWindow helpers move already-painted pixels through
 * ScrollWindowEx, which invalidates and erases only the uncovered area.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.Win32;

using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Permissions;


#endregion

namespace MELMEREN.Windows.Forms {
	[ToolboxItem(false)]
	public class ScrollableControl : ControlBase {
		private readonly BuiltinScrollBars scrollBars;

		public ScrollableControl() {
			this.scrollBars = new BuiltinScrollBars(this);
		}

		/// <summary>
		/// Default for whether ScrollWindow also moves child windows; subclasses can override it to
		/// scroll only painted content.
		/// </summary>
		protected virtual bool AutoScrollChildrenControls {
			get {
				return true;
			}
		}

		/// <summary>
		/// The area that the shorter ScrollWindow overloads scroll: the whole client area unless a
		/// subclass narrows it.
		/// </summary>
		[Browsable(false)]
		protected internal virtual System.Drawing.Rectangle AutoScrollClientRectangle {
			get {
				return this.ClientRectangle;
			}
		}


		/// <summary>
		/// Scrolls clientRect by the deltas, using it as both the scroll rectangle and the clip
		/// rectangle; the uncovered area is invalidated and erased. Nothing is called when both
		/// deltas are 0.
		/// </summary>
		protected void ScrollWindow(System.Drawing.Rectangle clientRect, int deltaX, int deltaY, bool scrollChildrenControls) {
			if(deltaX != 0 || deltaY != 0) {
				NativeMethods.RECT _clientRect = new NativeMethods.RECT(clientRect);
				NativeMethods.RECT updateRect;
				NativeMethods.ScrollWindowEx(this.Handle, deltaX, deltaY, ref _clientRect, ref _clientRect, IntPtr.Zero, out updateRect, (scrollChildrenControls ? NativeMethods.SW_SCROLLCHILDREN : 0  ) | NativeMethods.SW_INVALIDATE | NativeMethods.SW_ERASE);
			}
		}


		/// <summary>
		/// Moves only the pixels inside scrollRect while clipping output to clientRect; nothing is
		/// called when both deltas are 0.
		/// </summary>
		protected void ScrollWindow(System.Drawing.Rectangle clientRect, System.Drawing.Rectangle scrollRect, int deltaX, int deltaY, bool scrollChildrenControls) {
			if(deltaX != 0 || deltaY != 0) {
				NativeMethods.RECT _clientRect = new NativeMethods.RECT(clientRect);
				NativeMethods.RECT _scrollRect = new NativeMethods.RECT(scrollRect);
				NativeMethods.RECT updateRect;
				NativeMethods.ScrollWindowEx(this.Handle, deltaX, deltaY, ref _scrollRect, ref _clientRect, IntPtr.Zero, out updateRect, (scrollChildrenControls ? NativeMethods.SW_SCROLLCHILDREN : 0  ) | NativeMethods.SW_INVALIDATE | NativeMethods.SW_ERASE);
			}
		}

		protected void ScrollWindow(System.Drawing.Rectangle clientRect, int deltaX, int deltaY) {
			this.ScrollWindow(clientRect, deltaX, deltaY, this.AutoScrollChildrenControls);
		}

		protected void ScrollWindow(int deltaX, int deltaY) {
			this.ScrollWindow(this.AutoScrollClientRectangle, deltaX, deltaY, this.AutoScrollChildrenControls);
		}

		protected override void Dispose(bool disposing) {

			if(disposing) {
				// Detaching the scroll-bar helper means any refresh still queued finds no window
				// and does nothing.
				this.ScrollBars.Dispose();
			}
			base.Dispose (disposing);
		}

		[Category("Appearance")][DefaultValue(false)] public bool AutoHideScrollBars {
			get {	return this.ScrollBars.AutoHide; }
			set {
				this.ScrollBars.AutoHide	= value;
			}
		}

		protected override CreateParams CreateParams {
			get {
				// The null check covers any read made before the constructor has assigned
				// scrollBars. After that, the helper adds the scroll-bar styles it wants at window
				// creation.
				CreateParams ret = base.CreateParams;
				if(this.scrollBars != null)
					this.scrollBars.OnCreateParams(ret);
				return ret;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.UnmanagedCode)]
		protected override void WndProc(ref Message m) {
			NativeMethods.SCROLLINFO si;
			switch(m.Msg) {
				case NativeMethods.WM_HSCROLL: {
					si		= new NativeMethods.SCROLLINFO();
					si.fMask= NativeMethods.SIF_POS | NativeMethods.SIF_TRACKPOS;
					si.cbSize = Marshal.SizeOf(si);
					if(NativeMethods.GetScrollInfo(new HandleRef(this, this.Handle), NativeMethods.SB_HORZ, ref si)) {
						// Only the low byte of wParam is kept as the command. The position comes
						// from GetScrollInfo instead of wParam, whose high word holds only 16
						// bits. No callback is made if GetScrollInfo fails.
						this.OnHScroll((BuiltinScrollBars.ScrollBarCommand)(byte)(int)m.WParam, si.nPos, si.nTrackPos);
					}
				} break;
				case NativeMethods.WM_VSCROLL: {
					si		= new NativeMethods.SCROLLINFO();
					si.fMask= NativeMethods.SIF_POS | NativeMethods.SIF_TRACKPOS;
					si.cbSize = Marshal.SizeOf(si);
					if(NativeMethods.GetScrollInfo(new HandleRef(this, this.Handle), NativeMethods.SB_VERT, ref si)) {
						this.OnVScroll((BuiltinScrollBars.ScrollBarCommand)(byte)(int)m.WParam, si.nPos, si.nTrackPos);
					}
				} break;
				case NativeMethods.WM_SETCURSOR: {
					// lParam carries the hit-test code in its low word and the mouse message in
					// its high word.
					NativeMethods.LoHiComposition c	= new NativeMethods.LoHiComposition(m.LParam.ToInt32());
					if(OnSetCursor(c.Lo, c.Hi)) {
						// Returning 1 tells Windows that the cursor has been set, and skips the
						// base handling.
						m.Result = new IntPtr(1);
						return;
					}
				} break;
			}
			base.WndProc (ref m);
		}

		protected override void OnHandleCreated(EventArgs e) {
			base.OnHandleCreated (e);
			// Now that a handle exists, the helper can push the settings it has stored to the
			// window.
			this.scrollBars.OnControlHandleCreated();
		}

		protected virtual bool OnSetCursor(int hitTest, int message) {
			return false;
		}

		protected virtual void OnHScroll(BuiltinScrollBars.ScrollBarCommand cmd, int pos, int track_pos) {
		}

		protected virtual void OnVScroll(BuiltinScrollBars.ScrollBarCommand cmd, int pos, int track_pos) {
		}

		protected BuiltinScrollBars ScrollBars { get { return this.scrollBars; } }

		/// <summary>
		/// Holds scroll-bar range, page, position and visibility for the owner window. Setters
		/// store the values and, once the window handle exists, queue one refresh that applies
		/// them.
		/// </summary>
		protected sealed class BuiltinScrollBars : IDisposable {
			public enum ScrollBarCommand {
				LineInc = 0,
				LineDec = 1,
				PageInc = 2,
				PageDec = 3,
				ThumbPosition = 4,
				ThumbTrack = 5,
				Min = 6,
				Max = 7,
				EndScroll = 8
			}

			[
				Flags()
			]
			private enum VisibilityOptions {
				HorzVisible = 0x00000001,
				VertVisible = 0x00000002,
				AutoHide =	  0x00000004
			}
			/// <summary>
			/// Requested visibility: both bars are on and AutoHide is off by default.
			/// </summary>
			private VisibilityOptions visOpts = VisibilityOptions.HorzVisible | VisibilityOptions.VertVisible;

			[
				Flags()
			]
			private enum InvalidateFlags {
				None =		0x00000000,
				Scheduled  = 0x00000001,
				HorzParams = 0x00000002,
				VertParams = 0x00000004
			}
			/// <summary>
			/// Whether each bar was actually shown by the last refresh, as opposed to the requested
			/// flags.
			/// </summary>
			private bool vertVisible = false;
			private bool horzVisible = false;

			private Control win32_window;	
			/// <summary>
			/// Scheduled means a refresh is already posted; HorzParams and VertParams say which
			/// bars that refresh must update.
			/// </summary>
			private InvalidateFlags invalidateFlags = InvalidateFlags.None;
			private int h_max = 0;
			private int h_pos = 0;
			private int v_max = 0;
			private int v_pos = 0;
			private uint h_page = 0;
			private uint v_page = 0;

			public BuiltinScrollBars(Control i_win32_window) {
				if(i_win32_window == null) {
					throw new ArgumentNullException("i_win32_window");
				}
				this.win32_window = i_win32_window;
				this.visOpts = VisibilityOptions.HorzVisible | VisibilityOptions.VertVisible;
			}

			internal void OnCreateParams(CreateParams pars) {
				// A bar gets its window style only when it is requested and AutoHide is off.
				// HorzVisible|AutoHide masks to a value other than HorzVisible, so the bar is left
				// off at creation and is set up later by a refresh.
				if((this.visOpts & (VisibilityOptions.HorzVisible | VisibilityOptions.AutoHide  )) == VisibilityOptions.HorzVisible)
					pars.Style |=  NativeMethods.WS_HSCROLL;
				if((this.visOpts & (VisibilityOptions.VertVisible | VisibilityOptions.AutoHide  )) == VisibilityOptions.VertVisible) 
					pars.Style |=  NativeMethods.WS_VSCROLL;
			}

			internal void OnControlHandleCreated() {
				// Re-applies the current AutoHide value so both bars are queued for update; before
				// the handle exists, Update calls do nothing.
				this._SetAutoHide(this.AutoHide);
			}

			public bool HorzVisible {
				get {
					return ((this.visOpts & VisibilityOptions.HorzVisible) != 0);
				}
				set {
					// Only a real change of the flag queues an update.
					if(value != ((this.visOpts & VisibilityOptions.HorzVisible) != 0)) {
						if(value == true) {
							this.visOpts |= VisibilityOptions.HorzVisible;
						}
						else {
							this.visOpts &= ~VisibilityOptions.HorzVisible;
						}
						this.UpdateH();
					}
				}
			}

			public int HorzMaximum {
				get {
					return this.h_max;
				}
				set {
					this.h_max = value;
					this.UpdateH();
				}
			}

			[CLSCompliant(false)]
			public uint HorzPage {
				get {
					return this.h_page;
				}
				set {
					this.h_page = value;
					this.UpdateH();
				}
			}

			public int HorzPosition {
				get {
					return this.h_pos;
				}
				set {
					// Clamps the value to 0..h_max: with h_max 100, 150 becomes 100 and -5 becomes
					// 0.
					this.h_pos = (value > 0 ? (value < this.h_max ? value : this.h_max) : 0);
					this.UpdateH();
				}
			}

			public bool CurrentVertVisible {
				get { return this.vertVisible; }
			}

			public bool CurrentHorzVisible {
				get { return this.horzVisible; }
			}

			public bool VertVisible {
				get {
					return ((this.visOpts & VisibilityOptions.VertVisible) != 0);
				}
				set {
					if(value != ((this.visOpts & VisibilityOptions.VertVisible) != 0)) {
						if(value == true) {
							this.visOpts |= VisibilityOptions.VertVisible;
						}
						else {
							this.visOpts &= ~VisibilityOptions.VertVisible;
						}
						this.UpdateV();
					}
				}
			}

			public int VertMaximum {
				get {
					return this.v_max;
				}
				set {
					this.v_max = value;
					this.UpdateV();
				}
			}

			[CLSCompliant(false)]
			public uint VertPage {
				get {
					return this.v_page;
				}
				set {
					this.v_page = value;
					this.UpdateV();
				}
			}

			public int VertPosition {
				get {
					return this.v_pos;
				}
				set {
					// Clamped to 0..v_max in the same way as HorzPosition.
					this.v_pos = (value > 0 ? (value < this.v_max ? value : this.v_max) : 0);
					this.UpdateV();
				}
			}

			public bool AutoHide {
				get {
					return ((this.visOpts & VisibilityOptions.AutoHide) != 0);
				}
				set {
					if(value != ((this.visOpts & VisibilityOptions.AutoHide) != 0)) {
						this._SetAutoHide(value);
					}
				}
			}

			private void _SetAutoHide(bool value) {
				if(value == true) {
					this.visOpts |= VisibilityOptions.AutoHide;
				}
				else {
					this.visOpts &= ~VisibilityOptions.AutoHide;
				}
				this.UpdateH();
				this.UpdateV();
			}

			/// <summary>
			/// Stores all three values as given, without clamping, and queues a single update.
			/// </summary>
			[CLSCompliant(false)]
			public void SetHorz(int new_max, uint new_page, int new_pos) {
				this.h_max	= new_max;
				this.h_page	= new_page;
				this.h_pos	= new_pos;
				this.UpdateH();
			}

			[CLSCompliant(false)]
			public void SetVert(int new_max, uint new_page, int new_pos) {
				this.v_max	= new_max;
				this.v_page = new_page;
				this.v_pos	= new_pos;
				this.UpdateV();
			}

			/// <summary>
			/// True once Dispose has cleared the window reference.
			/// </summary>
			public bool IsDisposed {
				get { return (this.win32_window == null); }
			}

			public void Dispose() {
				// Clearing the window stops Update calls from scheduling, and makes any pending
				// refresh return without touching the window.
				this.invalidateFlags	= InvalidateFlags.None;
				this.win32_window		= null;
				System.GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Marks the horizontal settings dirty and posts RefreshInvalidated through BeginInvoke
			/// only when no refresh is pending, so several setter calls in a row cost one refresh.
			/// Setting HorzMaximum then VertPage posts once and updates both bars.
			/// </summary>
			private void UpdateH() {
				if(this.win32_window != null && this.win32_window.IsHandleCreated) {
					this.invalidateFlags	|= InvalidateFlags.HorzParams;
					if((this.invalidateFlags & InvalidateFlags.Scheduled) == 0) {
						this.invalidateFlags |= InvalidateFlags.Scheduled;
						this.win32_window.BeginInvoke(new MethodInvoker(RefreshInvalidated));
					}
				}
			}
		
			private void UpdateV() {
				if(this.win32_window != null && this.win32_window.IsHandleCreated) {
					this.invalidateFlags	|= InvalidateFlags.VertParams;
					if((this.invalidateFlags & InvalidateFlags.Scheduled) == 0) {
						this.invalidateFlags |= InvalidateFlags.Scheduled;
						this.win32_window.BeginInvoke(new MethodInvoker(RefreshInvalidated));
					}
				}
			}	

			/// <summary>
			/// Applies the dirty bars on the UI thread: a wanted bar gets its range, page and
			/// position through SetScrollInfo, and an unwanted one is hidden with ShowScrollBar.
			/// The flags are cleared at the end whether or not anything ran, so the next change
			/// posts again.
			/// </summary>
			private void RefreshInvalidated() {

				if((this.invalidateFlags & ~InvalidateFlags.Scheduled) != 0 && this.win32_window != null && this.win32_window.IsHandleCreated) {
					HandleRef hwnd = new HandleRef(this.win32_window, this.win32_window.Handle);
					NativeMethods.SCROLLINFO si;
					
					if((this.invalidateFlags & InvalidateFlags.HorzParams) != 0) {
						if((this.visOpts & VisibilityOptions.HorzVisible) != 0) {
							si.cbSize = 0;
							si.nMin = si.nTrackPos = 0;
							// Without SIF_DISABLENOSCROLL, Windows hides the bar when the page
							// covers the range; with it, the bar stays shown but disabled.
							if((this.visOpts & VisibilityOptions.AutoHide) != 0)
								si.fMask = NativeMethods.SIF_RANGE | NativeMethods.SIF_PAGE | NativeMethods.SIF_POS;
							else
								si.fMask = NativeMethods.SIF_RANGE | NativeMethods.SIF_PAGE | NativeMethods.SIF_POS | NativeMethods.SIF_DISABLENOSCROLL;
							si.nMax = this.h_max;
							si.nPage = this.h_page;
							si.nPos = this.h_pos;
							// Records what the window now shows. With AutoHide, the bar is visible
							// only when the maximum exceeds the page: 500 over 200 is visible, 150
							// over 200 is not.
							if(this.AutoHide) 
								this.horzVisible = ((this.h_max) > this.h_page);
							else 
								this.horzVisible = true;
		
							si.cbSize = Marshal.SizeOf(typeof(NativeMethods.SCROLLINFO));
							NativeMethods.SetScrollInfo(hwnd, NativeMethods.SB_HORZ, ref si, true);
						}
						else {
							this.horzVisible = false;
							// A failed ShowScrollBar throws an exception built from the last Win32
							// error.
							if(!NativeMethods.ShowScrollBar(hwnd, NativeMethods.SB_HORZ, false))
								throw new Win32Exception();
						}
					}
		
					// The vertical bar goes through the same steps, using its own fields and
					// SB_VERT.
					if((this.invalidateFlags & InvalidateFlags.VertParams) != 0) {
						if((this.visOpts & VisibilityOptions.VertVisible) != 0) {
							si.cbSize = 0;
							si.nMin = si.nTrackPos = 0;
							if((this.visOpts & VisibilityOptions.AutoHide) != 0)
								si.fMask = NativeMethods.SIF_RANGE | NativeMethods.SIF_PAGE | NativeMethods.SIF_POS;
							else
								si.fMask = NativeMethods.SIF_RANGE | NativeMethods.SIF_PAGE | NativeMethods.SIF_POS | NativeMethods.SIF_DISABLENOSCROLL;
							si.nMax = this.v_max;
							si.nPage = this.v_page;
							si.nPos = this.v_pos;
							if(this.AutoHide) 
								this.vertVisible = ((this.v_max) > this.v_page);
							else this.vertVisible = true;

							si.cbSize = Marshal.SizeOf(typeof(NativeMethods.SCROLLINFO));
							NativeMethods.SetScrollInfo(hwnd, NativeMethods.SB_VERT, ref si, true);
						}
						else {
							vertVisible = false;
							if(!NativeMethods.ShowScrollBar(hwnd, NativeMethods.SB_VERT, false))
								throw new Win32Exception();
						}
					}
				}
				this.invalidateFlags = InvalidateFlags.None;

			}



		}
	}
}
