using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MELMEREN.Win32 {
	/// <summary>
	/// The user32, gdi32, uxtheme and kernel32 calls of the library. On Windows every method
	/// calls the system DLL. Elsewhere (Mono on Linux has no user32, uxtheme or comctl32, and
	/// gdi32 only by name) each method takes a managed path that gives the same result through
	/// Windows Forms and GDI+, so that no DllNotFoundException or EntryPointNotFoundException
	/// reaches the callers.
	/// </summary>
	internal sealed class NativeMethods {
		// we do not want you to instantiate this class :)
		private NativeMethods() {}

		/// <summary>
		/// True where the Win32 DLLs exist; false selects the managed paths.
		/// </summary>
		internal static readonly bool IsWin32 =
			Environment.OSVersion.Platform == PlatformID.Win32NT ||
			Environment.OSVersion.Platform == PlatformID.Win32Windows;

		#region Constants
		public const int WM_PAINT = 0x000F;
		public const int WM_SHOWWINDOW = 0x0018;
		public const int WM_ACTIVATEAPP = 0x001C;
		public const int WM_SETCURSOR = 0x0020;
		public const int WM_ACTIVATE = 0x0006;
		public const int WM_NCCALCSIZE = 0x0083;
		public const int WM_NCPAINT = 0x0085;
		public const int WM_NCACTIVATE = 0x0086;
		public const int WM_HSCROLL = 0x0114;
		public const int WM_VSCROLL = 0x0115;

		public const int GWL_STYLE = -16;
		public const int GWL_EXSTYLE = -20;
		public const int GWL_HWNDPARENT = -8;

		public const int WS_VSCROLL = 0x00200000;
		public const int WS_HSCROLL = 0x00100000;

		public const int SB_HORZ = 0;
		public const int SB_VERT = 1;

		public const int SIF_RANGE = 0x0001;
		public const int SIF_PAGE = 0x0002;
		public const int SIF_POS = 0x0004;
		public const int SIF_DISABLENOSCROLL = 0x0008;
		public const int SIF_TRACKPOS = 0x0010;

		public const int SW_SCROLLCHILDREN = 0x0001;
		public const int SW_INVALIDATE = 0x0002;
		public const int SW_ERASE = 0x0004;

		public const int MK_CONTROL = 0x0008;

		private const int WS_CAPTION = 0x00C00000;
		private const int WS_BORDER = 0x00800000;
		private const int WS_DLGFRAME = 0x00400000;
		private const int WS_THICKFRAME = 0x00040000;
		private const int WS_EX_TOOLWINDOW = 0x00000080;
		private const int WS_EX_CLIENTEDGE = 0x00000200;
		private const int SIMPLEREGION = 2;
		private const uint DT_TABSTOP = 0x00000080;
		private const uint DT_CALCRECT = 0x00000400;
		private const uint DT_PATH_ELLIPSIS = 0x00004000;
		private const uint DT_END_ELLIPSIS = 0x00008000;
		private const uint DT_MODIFYSTRING = 0x00010000;
		private const uint DT_WORD_ELLIPSIS = 0x00040000;
		private const int FirstRegisteredMessage = 0xC000;
		#endregion

		#region Enums
		/// <summary>GWL_* indexes of Get/SetWindowLong.</summary>
		public enum GWL {
			HWNDPARENT = -8
		}

		/// <summary>
		/// SetWindowPos flags, served both with and without the SWP_ prefix.
		/// </summary>
		[Flags]
		public enum SWP {
			NOSIZE = 0x0001,
			NOMOVE = 0x0002,
			NOZORDER = 0x0004,
			NOACTIVATE = 0x0010,
			SHOWWINDOW = 0x0040,
			HIDEWINDOW = 0x0080,
			NOOWNERZORDER = 0x0200,
			ASYNCWINDOWPOS = 0x4000,
			SWP_NOSIZE = NOSIZE,
			SWP_NOMOVE = NOMOVE,
			SWP_NOZORDER = NOZORDER,
			SWP_NOACTIVATE = NOACTIVATE,
			SWP_SHOWWINDOW = SHOWWINDOW,
			SWP_HIDEWINDOW = HIDEWINDOW,
			SWP_ASYNCWINDOWPOS = ASYNCWINDOWPOS
		}

		/// <summary>Background modes of SetBkMode (two names of the same enum are in use).</summary>
		public enum BkMode {
			TRANSPARENT = 1,
			OPAQUE = 2
		}

		/// <summary>Background modes of SetBkMode.</summary>
		public enum BackgroundMode {
			TRANSPARENT = 1,
			OPAQUE = 2
		}

		public enum DIB {
			RGBColors = 0
		}

		public enum PenStyle {
			PS_SOLID = 0
		}

		public enum BrushStyles {
			BS_PATTERN = 3
		}

		public enum BinaryRasterOperation {
			R2_XORPEN = 7,
			R2_NOTXORPEN = 10
		}
		#endregion

		#region Structures
		/// <summary>The insert-after windows of SetWindowPos.</summary>
		public sealed class HWND {
			public static readonly IntPtr NULL = IntPtr.Zero;
			public static readonly IntPtr TOP = IntPtr.Zero;
			private HWND() {}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct RECT {
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;

			public static readonly RECT Zero = new RECT(0, 0, 0, 0);

			public RECT(int left, int top, int right, int bottom) {
				Left = left;
				Top = top;
				Right = right;
				Bottom = bottom;
			}

			public RECT(Rectangle rectangle) : this(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom) {
			}

			public int Width {
				get { return Right - Left; }
			}

			public int Height {
				get { return Bottom - Top; }
			}

			public Size Size {
				get { return new Size(Width, Height); }
			}

			public Rectangle ToRectangle() {
				return System.Drawing.Rectangle.FromLTRB(Left, Top, Right, Bottom);
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct POINT {
			public int X;
			public int Y;

			public POINT(int x, int y) {
				X = x;
				Y = y;
			}

			/// <summary>
			/// Unpacks a message LParam: x in the signed low word, y in the signed high word.
			/// </summary>
			public POINT(int lParam) : this((short)(lParam & 0xFFFF), (short)((lParam >> 16) & 0xFFFF)) {
			}
		}

		/// <summary>
		/// Splits a message parameter into its low and high words.
		/// </summary>
		public struct LoHiComposition {
			public int Lo;
			public int Hi;

			public LoHiComposition(int value) {
				Lo = value & 0xFFFF;
				Hi = (value >> 16) & 0xFFFF;
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SCROLLINFO {
			public int cbSize;
			public int fMask;
			public int nMin;
			public int nMax;
			public uint nPage;
			public int nPos;
			public int nTrackPos;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct tagDRAWTEXTPARAMS {
			public int cbSize;
			public int iTabLength;
			public int iLeftMargin;
			public int iRightMargin;
			public int uiLengthDrawn;

			public static readonly tagDRAWTEXTPARAMS Empty = new tagDRAWTEXTPARAMS(0, 0, 0);

			public tagDRAWTEXTPARAMS(int tabLength, int leftMargin, int rightMargin) {
				cbSize = Marshal.SizeOf(typeof(tagDRAWTEXTPARAMS));
				iTabLength = tabLength;
				iLeftMargin = leftMargin;
				iRightMargin = rightMargin;
				uiLengthDrawn = 0;
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct DTBGOPTS {
			public ulong dwSize;
			public ulong dwFlags;
			public RECT rcClip;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct _NCCALCSIZE_PARAMS {
			public RECT NewRect;
			public RECT OldRect;
			public RECT OldClientRect;
			public IntPtr lppos;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct HDITEM {
			public int mask;
			public int cxy;
			public string lpszText;
			public IntPtr hbm;
			public int cchTextMax;
			public int fmt;
			public IntPtr lParam;
			public int iImage;
			public int iOrder;
		}

		[StructLayout(LayoutKind.Sequential)]
		public class LOGBRUSH {
			public int lbStyle;
			public int lbColor;
			public IntPtr lbHatch;
		}

		/// <summary>
		/// A packed 8x8 monochrome DIB for CreateDIBPatternBrushPt: header, a palette that draws
		/// 0 bits white and 1 bits black, and 8 rows padded to 32 bits. The DIB is bottom-up:
		/// the first row given is the bottom row of the pattern.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct MonochromeDIB8x8 {
			public int biSize;
			public int biWidth;
			public int biHeight;
			public short biPlanes;
			public short biBitCount;
			public int biCompression;
			public int biSizeImage;
			public int biXPelsPerMeter;
			public int biYPelsPerMeter;
			public int biClrUsed;
			public int biClrImportant;
			public int Color0;
			public int Color1;
			public int Row0, Row1, Row2, Row3, Row4, Row5, Row6, Row7;

			public MonochromeDIB8x8(byte row0, byte row1, byte row2, byte row3, byte row4, byte row5, byte row6, byte row7) {
				biSize = 40;
				biWidth = 8;
				biHeight = 8;
				biPlanes = 1;
				biBitCount = 1;
				biCompression = 0;
				biSizeImage = 32;
				biXPelsPerMeter = 0;
				biYPelsPerMeter = 0;
				biClrUsed = 2;
				biClrImportant = 2;
				Color0 = 0x00FFFFFF;
				Color1 = 0x00000000;
				Row0 = row0;
				Row1 = row1;
				Row2 = row2;
				Row3 = row3;
				Row4 = row4;
				Row5 = row5;
				Row6 = row6;
				Row7 = row7;
			}
		}
		#endregion

		#region Managed state (paths without Win32)
		/// <summary>
		/// What a device context holds between calls: the selected font and the text colors.
		/// </summary>
		private sealed class DeviceContextState {
			public Font Font;
			public IntPtr FontHandle = StockFont;
			public Hashtable Fonts = new Hashtable();
			public int TextColor;
			public int BkColor = 0x00FFFFFF;
			public int BkMode = (int)BackgroundMode.OPAQUE;
		}

		/// <summary>
		/// The handle SelectObject returns for the font a device context starts with.
		/// </summary>
		private static readonly IntPtr StockFont = new IntPtr(1);

		private static readonly ConditionalWeakTable<object, DeviceContextState> deviceContexts =
			new ConditionalWeakTable<object, DeviceContextState>();
		private static readonly Hashtable registeredMessages = new Hashtable();
		private static readonly Hashtable windowStyles = new Hashtable();
		private static readonly Hashtable scrollInfos = new Hashtable();
		private static readonly Hashtable windowDCs = new Hashtable();
		private static IntPtr caretOwner = IntPtr.Zero;
		private static readonly Type xplatUI = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");

		/// <summary>
		/// The state of a device context taken from a Graphics (HandleRef wrapper); null for
		/// other handles.
		/// </summary>
		private static DeviceContextState GetState(HandleRef hdc) {
			Graphics graphics = hdc.Wrapper as Graphics;
			return graphics == null ? null : deviceContexts.GetValue(graphics, delegate(object key) { return new DeviceContextState(); });
		}

		/// <summary>
		/// What CallXplatUI returns when the driver has no such method.
		/// </summary>
		private static readonly object NoXplatUIMethod = new object();

		/// <summary>
		/// Calls an internal method of the Windows Forms driver (Mono's XplatUI) that does the
		/// work of a user32 function; returns NoXplatUIMethod when the driver has no such method.
		/// </summary>
		private static object CallXplatUI(string name, params object[] args) {
			if (xplatUI == null) {
				return NoXplatUIMethod;
			}
			foreach (MethodInfo method in xplatUI.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
				ParameterInfo[] parameters = method.GetParameters();
				if (method.Name != name || parameters.Length != args.Length) {
					continue;
				}
				bool match = true;
				for (int i = 0; i < args.Length && match; i++) {
					Type type = parameters[i].ParameterType;
					if (type.IsEnum && args[i] is int) {
						args[i] = Enum.ToObject(type, args[i]);
					}
					match = args[i] == null ? !type.IsValueType : type.IsInstanceOfType(args[i]);
				}
				if (match) {
					return method.Invoke(null, args);
				}
			}
			return NoXplatUIMethod;
		}

		private static CreateParams GetCreateParams(Control control) {
			PropertyInfo property = typeof(Control).GetProperty("CreateParams", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			return (CreateParams)property.GetValue(control, null);
		}

		private static Rectangle ScreenBounds(Control control) {
			return control.Parent == null ? control.Bounds : control.Parent.RectangleToScreen(control.Bounds);
		}
		#endregion

		#region Managed GDI objects (paths without Win32)
		/// <summary>
		/// A monochrome bitmap made by CreateBitmap: rows of bits, the leftmost pixel in the high
		/// bit, each row padded to 16 bits.
		/// </summary>
		private sealed class MonochromeBitmap {
			public int Width;
			public int Height;
			public int Stride;
			public byte[] Bits;

			public bool IsSet(int x, int y) {
				return (Bits[y * Stride + x / 8] & (0x80 >> (x % 8))) != 0;
			}
		}

		/// <summary>
		/// A memory device context made by CreateCompatibleDC and the bitmap selected into it.
		/// </summary>
		private sealed class MemoryDC {
			public IntPtr Bitmap;
		}

		private static readonly Hashtable gdiObjects = new Hashtable();
		private static int lastGdiObject = 0x10000;

		private static IntPtr AddGdiObject(object gdiObject) {
			lock (gdiObjects) {
				IntPtr handle = new IntPtr(++lastGdiObject);
				gdiObjects[handle] = gdiObject;
				return handle;
			}
		}

		private static object GetGdiObject(IntPtr handle) {
			lock (gdiObjects) {
				return gdiObjects[handle];
			}
		}

		private static bool RemoveGdiObject(IntPtr handle) {
			lock (gdiObjects) {
				bool known = gdiObjects.Contains(handle);
				gdiObjects.Remove(handle);
				return known;
			}
		}

		private static IntPtr CreateMonochromeBitmap(int width, int height, int planes, int bitsPerPixel, byte[] bits) {
			int stride = (width + 15) / 16 * 2;
			if (planes != 1 || bitsPerPixel != 1 || width <= 0 || height <= 0 || bits == null || bits.Length < stride * height) {
				return IntPtr.Zero;
			}
			MonochromeBitmap bitmap = new MonochromeBitmap();
			bitmap.Width = width;
			bitmap.Height = height;
			bitmap.Stride = stride;
			bitmap.Bits = (byte[])bits.Clone();
			return AddGdiObject(bitmap);
		}
		#endregion

		#region user32: messages
		[DllImport(DllImport.User32, EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
		private static extern IntPtr SendMessageWin32(HandleRef hWnd, int msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// Sends a message to a window and returns the result of its window procedure. Without
		/// Win32 the message goes through the Windows Forms driver to the window's NativeWindow,
		/// so subclassing windows see it as well.
		/// </summary>
		public static IntPtr SendMessage(HandleRef hWnd, int msg, IntPtr wParam, IntPtr lParam) {
			if (IsWin32) {
				return SendMessageWin32(hWnd, msg, wParam, lParam);
			}
			if (hWnd.Handle == IntPtr.Zero) {
				return IntPtr.Zero;
			}
			object result = CallXplatUI("SendMessage", hWnd.Handle, msg, wParam, lParam);
			if (result != NoXplatUIMethod) {
				return (IntPtr)result;
			}
			Control control = Control.FromHandle(hWnd.Handle);
			if (control == null) {
				return IntPtr.Zero;
			}
			object[] args = new object[] { Message.Create(hWnd.Handle, msg, wParam, lParam) };
			typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, args);
			return ((Message)args[0]).Result;
		}

		[CLSCompliant(false)]
		public static IntPtr SendMessage(HandleRef hWnd, uint msg, uint wParam, uint lParam) {
			return SendMessage(hWnd, unchecked((int)msg), new IntPtr(unchecked((int)wParam)), new IntPtr(unchecked((int)lParam)));
		}

		[DllImport(DllImport.User32, EntryPoint = "RegisterWindowMessage", CharSet = CharSet.Auto)]
		private static extern int RegisterWindowMessageWin32(string message);

		/// <summary>
		/// Returns the message number for a name, the same number for the same name for the whole
		/// session; numbers start at 0xC000.
		/// </summary>
		public static int RegisterWindowMessage(string message) {
			if (IsWin32) {
				return RegisterWindowMessageWin32(message);
			}
			lock (registeredMessages) {
				object number = registeredMessages[message];
				if (number == null) {
					number = FirstRegisteredMessage + registeredMessages.Count;
					registeredMessages[message] = number;
				}
				return (int)number;
			}
		}
		#endregion

		#region user32: windows
		[DllImport(DllImport.User32, EntryPoint = "GetWindowLong", CharSet = CharSet.Auto)]
		private static extern int GetWindowLongWin32(HandleRef hWnd, int index);

		[DllImport(DllImport.User32, EntryPoint = "SetWindowLong", CharSet = CharSet.Auto)]
		private static extern int SetWindowLongWin32(HandleRef hWnd, int index, int value);

		/// <summary>
		/// Reads the style, extended style or owner window of a window.
		/// </summary>
		public static int GetWindowLong(HandleRef hWnd, int index) {
			if (IsWin32) {
				return GetWindowLongWin32(hWnd, index);
			}
			Control control = Control.FromHandle(hWnd.Handle);
			if (control == null) {
				return 0;
			}
			switch (index) {
				case GWL_STYLE:
				case GWL_EXSTYLE:
					lock (windowStyles) {
						object stored = windowStyles[StyleKey(hWnd, index)];
						if (stored != null) {
							return (int)stored;
						}
					}
					CreateParams cp = GetCreateParams(control);
					return index == GWL_STYLE ? cp.Style : cp.ExStyle;
				case GWL_HWNDPARENT:
					Form form = control as Form;
					return form != null && form.Owner != null ? unchecked((int)form.Owner.Handle.ToInt64()) : 0;
			}
			return 0;
		}

		/// <summary>
		/// Changes the style or extended style of a window and returns the previous value.
		/// </summary>
		public static int SetWindowLong(HandleRef hWnd, int index, int value) {
			if (IsWin32) {
				return SetWindowLongWin32(hWnd, index, value);
			}
			int previous = GetWindowLong(hWnd, index);
			Control control = Control.FromHandle(hWnd.Handle);
			if (control == null || (index != GWL_STYLE && index != GWL_EXSTYLE)) {
				return previous;
			}
			lock (windowStyles) {
				windowStyles[StyleKey(hWnd, index)] = value;
			}
			CreateParams cp = GetCreateParams(control);
			if (index == GWL_STYLE) {
				cp.Style = value;
			} else {
				cp.ExStyle = value;
			}
			CallXplatUI("SetWindowStyle", hWnd.Handle, cp);
			return previous;
		}

		[DllImport(DllImport.User32, EntryPoint = "AdjustWindowRectEx")]
		private static extern bool AdjustWindowRectExWin32(ref RECT rect, int style, bool menu, int exStyle);

		/// <summary>
		/// Grows a client rectangle to the window rectangle that the given styles give it.
		/// </summary>
		public static bool AdjustWindowRectEx(ref RECT rect, int style, bool menu, int exStyle) {
			if (IsWin32) {
				return AdjustWindowRectExWin32(ref rect, style, menu, exStyle);
			}
			Size border = Size.Empty;
			if ((style & WS_THICKFRAME) != 0) {
				border = SystemInformation.FrameBorderSize;
			} else if ((style & WS_CAPTION) == WS_CAPTION || (style & WS_DLGFRAME) != 0) {
				border = SystemInformation.FixedFrameBorderSize;
			} else if ((style & WS_BORDER) != 0) {
				border = SystemInformation.BorderSize;
			}
			if ((exStyle & WS_EX_CLIENTEDGE) != 0) {
				border += SystemInformation.Border3DSize;
			}
			rect.Left -= border.Width;
			rect.Right += border.Width;
			rect.Top -= border.Height;
			rect.Bottom += border.Height;
			if ((style & WS_CAPTION) == WS_CAPTION) {
				rect.Top -= (exStyle & WS_EX_TOOLWINDOW) != 0 ? SystemInformation.ToolWindowCaptionHeight : SystemInformation.CaptionHeight;
			}
			if (menu) {
				rect.Top -= SystemInformation.MenuHeight;
			}
			return true;
		}

		[DllImport(DllImport.User32, EntryPoint = "GetForegroundWindow")]
		private static extern IntPtr GetForegroundWindowWin32();

		public static IntPtr GetForegroundWindow() {
			if (IsWin32) {
				return GetForegroundWindowWin32();
			}
			Form form = Form.ActiveForm;
			return form == null || !form.IsHandleCreated ? IntPtr.Zero : form.Handle;
		}

		[DllImport(DllImport.User32, EntryPoint = "SetForegroundWindow")]
		private static extern bool SetForegroundWindowWin32(HandleRef hWnd);

		public static bool SetForegroundWindow(HandleRef hWnd) {
			if (IsWin32) {
				return SetForegroundWindowWin32(hWnd);
			}
			Form form = Control.FromHandle(hWnd.Handle) as Form;
			if (form == null) {
				return false;
			}
			form.Activate();
			return true;
		}

		[DllImport(DllImport.User32, EntryPoint = "WindowFromPoint")]
		private static extern IntPtr WindowFromPointWin32(POINT point);

		/// <summary>
		/// The innermost visible window under a screen point, or zero.
		/// </summary>
		public static IntPtr WindowFromPoint(Point point) {
			if (IsWin32) {
				return WindowFromPointWin32(new POINT(point.X, point.Y));
			}
			// Top-most forms lie above the others, and of the rest the form opened last (an owned
			// form opens after its owner) is taken to lie above the earlier ones.
			Control found = null;
			for (int i = Application.OpenForms.Count - 1; i >= 0; i--) {
				Form form = Application.OpenForms[i];
				if (form.Visible && form.Bounds.Contains(point) && (found == null || form.TopMost && !((Form)found).TopMost)) {
					found = form;
				}
			}
			if (found == null) {
				return IntPtr.Zero;
			}
			for (Control child = found; child != null; ) {
				found = child;
				child = found.GetChildAtPoint(found.PointToClient(point), GetChildAtPointSkip.Invisible);
			}
			return found.Handle;
		}

		[DllImport(DllImport.User32, EntryPoint = "ClientToScreen")]
		private static extern int ClientToScreenWin32(HandleRef hWnd, ref POINT point);

		public static int ClientToScreen(HandleRef hWnd, ref POINT point) {
			if (IsWin32) {
				return ClientToScreenWin32(hWnd, ref point);
			}
			Control control = Control.FromHandle(hWnd.Handle);
			if (control == null) {
				return 0;
			}
			Point screen = control.PointToScreen(new Point(point.X, point.Y));
			point.X = screen.X;
			point.Y = screen.Y;
			return 1;
		}

		[DllImport(DllImport.User32, EntryPoint = "GetAncestor")]
		private static extern IntPtr GetAncestorWin32(IntPtr hWnd, GetAncestorFlags flags);

		public static IntPtr GetAncestor(IntPtr hWnd, GetAncestorFlags flags) {
			if (IsWin32) {
				return GetAncestorWin32(hWnd, flags);
			}
			Control control = Control.FromHandle(hWnd);
			if (control == null) {
				return IntPtr.Zero;
			}
			if (flags == GetAncestorFlags.GetParent) {
				return control.Parent == null ? IntPtr.Zero : control.Parent.Handle;
			}
			while (control.Parent != null) {
				control = control.Parent;
			}
			if (flags == GetAncestorFlags.GetRootOwner) {
				for (Form form = control as Form; form != null && form.Owner != null; form = form.Owner) {
					control = form.Owner;
				}
			}
			return control.Handle;
		}

		[DllImport(DllImport.User32, EntryPoint = "GetWindowRect")]
		private static extern bool GetWindowRectWin32(HandleRef hWnd, ref RECT rect);

		/// <summary>
		/// The bounds of a window in screen coordinates.
		/// </summary>
		public static bool GetWindowRect(HandleRef hWnd, ref RECT rect) {
			if (IsWin32) {
				return GetWindowRectWin32(hWnd, ref rect);
			}
			Control control = Control.FromHandle(hWnd.Handle);
			if (control == null) {
				return false;
			}
			rect = new RECT(ScreenBounds(control));
			return true;
		}

		[DllImport(DllImport.User32, EntryPoint = "GetClientRect")]
		private static extern bool GetClientRectWin32(HandleRef hWnd, ref RECT rect);

		public static bool GetClientRect(HandleRef hWnd, ref RECT rect) {
			if (IsWin32) {
				return GetClientRectWin32(hWnd, ref rect);
			}
			Control control = Control.FromHandle(hWnd.Handle);
			if (control == null) {
				return false;
			}
			rect = new RECT(0, 0, control.ClientSize.Width, control.ClientSize.Height);
			return true;
		}

		[DllImport(DllImport.User32, EntryPoint = "SetWindowPos")]
		private static extern bool SetWindowPosWin32(HandleRef hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, SWP flags);

		/// <summary>
		/// Moves, sizes, shows, hides or raises a window as the flags say.
		/// </summary>
		public static bool SetWindowPos(HandleRef hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, SWP flags) {
			if (IsWin32) {
				return SetWindowPosWin32(hWnd, hWndInsertAfter, x, y, cx, cy, flags);
			}
			Control control = Control.FromHandle(hWnd.Handle);
			if (control == null) {
				return false;
			}
			if ((flags & SWP.NOMOVE) == 0) {
				control.Location = control.Parent == null ? new Point(x, y) : control.Parent.PointToClient(new Point(x, y));
			}
			if ((flags & SWP.NOSIZE) == 0) {
				control.Size = new Size(cx, cy);
			}
			if ((flags & SWP.NOZORDER) == 0 && hWndInsertAfter == HWND.TOP) {
				control.BringToFront();
			}
			if ((flags & SWP.SHOWWINDOW) != 0) {
				// Mono gives the focus to every form it shows; without activation the control that
				// had the focus gets it back.
				Control focused = (flags & SWP.NOACTIVATE) != 0 ? Control.FromHandle(GetFocus()) : null;
				control.Visible = true;
				if (focused != null && !focused.Focused) {
					focused.Focus();
				}
			} else if ((flags & SWP.HIDEWINDOW) != 0) {
				control.Visible = false;
			}
			return true;
		}

		[DllImport(DllImport.User32, EntryPoint = "GetFocus")]
		private static extern IntPtr GetFocusWin32();

		public static IntPtr GetFocus() {
			if (IsWin32) {
				return GetFocusWin32();
			}
			object focus = CallXplatUI("GetFocus");
			return focus is IntPtr ? (IntPtr)focus : IntPtr.Zero;
		}

		[DllImport(DllImport.User32, EntryPoint = "IsChild")]
		private static extern bool IsChildWin32(HandleRef parent, HandleRef child);

		/// <summary>
		/// True when child is a descendant (not the window itself) of parent.
		/// </summary>
		public static bool IsChild(HandleRef parent, HandleRef child) {
			if (IsWin32) {
				return IsChildWin32(parent, child);
			}
			Control control = Control.FromHandle(child.Handle);
			for (control = control == null ? null : control.Parent; control != null; control = control.Parent) {
				if (control.IsHandleCreated && control.Handle == parent.Handle) {
					return true;
				}
			}
			return false;
		}

		[DllImport(DllImport.User32, EntryPoint = "GetDesktopWindow")]
		private static extern IntPtr GetDesktopWindowWin32();

		/// <summary>
		/// The desktop window; zero without Win32, where the desktop is no window of ours.
		/// </summary>
		public static IntPtr GetDesktopWindow() {
			return IsWin32 ? GetDesktopWindowWin32() : IntPtr.Zero;
		}

		[DllImport(DllImport.User32, EntryPoint = "GetWindowDC")]
		private static extern IntPtr GetWindowDCWin32(HandleRef hWnd);

		/// <summary>
		/// A device context of the window; release it with ReleaseDC.
		/// </summary>
		public static IntPtr GetWindowDC(HandleRef hWnd) {
			if (IsWin32) {
				return GetWindowDCWin32(hWnd);
			}
			Control control = Control.FromHandle(hWnd.Handle);
			if (control == null) {
				return IntPtr.Zero;
			}
			Graphics graphics = control.CreateGraphics();
			IntPtr hdc = graphics.GetHdc();
			lock (windowDCs) {
				windowDCs[hdc] = graphics;
			}
			return hdc;
		}

		[DllImport(DllImport.User32, EntryPoint = "ReleaseDC")]
		private static extern int ReleaseDCWin32(HandleRef hWnd, HandleRef hDC);

		public static int ReleaseDC(HandleRef hWnd, HandleRef hDC) {
			if (IsWin32) {
				return ReleaseDCWin32(hWnd, hDC);
			}
			Graphics graphics;
			lock (windowDCs) {
				graphics = windowDCs[hDC.Handle] as Graphics;
				windowDCs.Remove(hDC.Handle);
			}
			if (graphics == null) {
				return 0;
			}
			graphics.ReleaseHdc(hDC.Handle);
			graphics.Dispose();
			return 1;
		}
		#endregion

		#region user32: scrolling
		[DllImport(DllImport.User32, EntryPoint = "ScrollWindowEx")]
		private static extern int ScrollWindowExWin32(IntPtr hWnd, int dx, int dy, ref RECT scroll, ref RECT clip, IntPtr hrgnUpdate, out RECT update, int flags);

		[DllImport(DllImport.User32, EntryPoint = "ScrollWindowEx")]
		private static extern int ScrollWindowExWin32(IntPtr hWnd, int dx, int dy, IntPtr scroll, ref RECT clip, IntPtr hrgnUpdate, out RECT update, uint flags);

		[DllImport(DllImport.User32, EntryPoint = "ScrollWindowEx")]
		private static extern int ScrollWindowExWin32(IntPtr hWnd, int dx, int dy, IntPtr scroll, IntPtr clip, IntPtr hrgnUpdate, IntPtr update, uint flags);

		/// <summary>
		/// Without Win32: shifts the pixels of the scrolled area through the Windows Forms driver
		/// (or invalidates it where the driver cannot) and reports the whole area as to update.
		/// </summary>
		private static int ScrollWindowManaged(IntPtr hWnd, int dx, int dy, Rectangle? scroll, Rectangle? clip, int flags, out RECT update) {
			update = RECT.Zero;
			Control control = Control.FromHandle(hWnd);
			if (control == null) {
				return 0;
			}
			Rectangle area = scroll ?? clip ?? control.ClientRectangle;
			if (clip.HasValue) {
				area.Intersect(clip.Value);
			}
			bool children = (flags & SW_SCROLLCHILDREN) != 0;
			if (CallXplatUI("ScrollWindow", hWnd, area, dx, dy, children) == NoXplatUIMethod) {
				control.Invalidate(area, children);
			}
			if ((flags & SW_INVALIDATE) != 0) {
				control.Invalidate(area, children);
			}
			update = new RECT(area);
			return SIMPLEREGION;
		}

		public static int ScrollWindowEx(IntPtr hWnd, int dx, int dy, ref RECT scroll, ref RECT clip, IntPtr hrgnUpdate, out RECT update, int flags) {
			if (IsWin32) {
				return ScrollWindowExWin32(hWnd, dx, dy, ref scroll, ref clip, hrgnUpdate, out update, flags);
			}
			return ScrollWindowManaged(hWnd, dx, dy, scroll.ToRectangle(), clip.ToRectangle(), flags, out update);
		}

		[CLSCompliant(false)]
		public static int ScrollWindowEx(IntPtr hWnd, int dx, int dy, IntPtr scroll, ref RECT clip, IntPtr hrgnUpdate, out RECT update, uint flags) {
			if (IsWin32) {
				return ScrollWindowExWin32(hWnd, dx, dy, scroll, ref clip, hrgnUpdate, out update, flags);
			}
			return ScrollWindowManaged(hWnd, dx, dy, null, clip.ToRectangle(), (int)flags, out update);
		}

		[CLSCompliant(false)]
		public static int ScrollWindowEx(IntPtr hWnd, int dx, int dy, IntPtr scroll, IntPtr clip, IntPtr hrgnUpdate, IntPtr update, uint flags) {
			if (IsWin32) {
				return ScrollWindowExWin32(hWnd, dx, dy, scroll, clip, hrgnUpdate, update, flags);
			}
			RECT ignored;
			return ScrollWindowManaged(hWnd, dx, dy, null, null, (int)flags, out ignored);
		}

		[DllImport(DllImport.User32, EntryPoint = "GetScrollInfo")]
		private static extern bool GetScrollInfoWin32(HandleRef hWnd, int bar, ref SCROLLINFO info);

		[DllImport(DllImport.User32, EntryPoint = "SetScrollInfo")]
		private static extern int SetScrollInfoWin32(HandleRef hWnd, int bar, ref SCROLLINFO info, bool redraw);

		[DllImport(DllImport.User32, EntryPoint = "ShowScrollBar")]
		private static extern bool ShowScrollBarWin32(HandleRef hWnd, int bar, bool show);

		private static object StyleKey(HandleRef hWnd, int index) {
			return ((long)hWnd.Handle << 1) | (index == GWL_STYLE ? 0L : 1L);
		}

		private static object ScrollKey(HandleRef hWnd, int bar) {
			return ((long)hWnd.Handle << 1) | (long)(bar & 1);
		}

		/// <summary>
		/// Reads the parts of a window scroll bar that info.fMask asks for. Without Win32 the
		/// values are those last set through SetScrollInfo; false when none were set.
		/// </summary>
		public static bool GetScrollInfo(HandleRef hWnd, int bar, ref SCROLLINFO info) {
			if (IsWin32) {
				return GetScrollInfoWin32(hWnd, bar, ref info);
			}
			object stored;
			lock (scrollInfos) {
				stored = scrollInfos[ScrollKey(hWnd, bar)];
			}
			if (stored == null) {
				return false;
			}
			SCROLLINFO current = (SCROLLINFO)stored;
			if ((info.fMask & SIF_RANGE) != 0) {
				info.nMin = current.nMin;
				info.nMax = current.nMax;
			}
			if ((info.fMask & SIF_PAGE) != 0) {
				info.nPage = current.nPage;
			}
			if ((info.fMask & SIF_POS) != 0) {
				info.nPos = current.nPos;
			}
			if ((info.fMask & SIF_TRACKPOS) != 0) {
				info.nTrackPos = current.nPos;
			}
			return true;
		}

		/// <summary>
		/// Sets the parts of a window scroll bar that info.fMask names and returns the new
		/// position, kept within nMin..nMax - nPage + 1 as Windows does.
		/// </summary>
		public static int SetScrollInfo(HandleRef hWnd, int bar, ref SCROLLINFO info, bool redraw) {
			if (IsWin32) {
				return SetScrollInfoWin32(hWnd, bar, ref info, redraw);
			}
			lock (scrollInfos) {
				object key = ScrollKey(hWnd, bar);
				SCROLLINFO current = scrollInfos[key] == null ? new SCROLLINFO() : (SCROLLINFO)scrollInfos[key];
				if ((info.fMask & SIF_RANGE) != 0) {
					current.nMin = info.nMin;
					current.nMax = info.nMax;
				}
				if ((info.fMask & SIF_PAGE) != 0) {
					current.nPage = info.nPage;
				}
				if ((info.fMask & SIF_POS) != 0) {
					current.nPos = info.nPos;
				}
				int maxPos = current.nMax - Math.Max((int)current.nPage - 1, 0);
				current.nPos = Math.Max(current.nMin, Math.Min(current.nPos, maxPos));
				scrollInfos[key] = current;
				return current.nPos;
			}
		}

		public static bool ShowScrollBar(HandleRef hWnd, int bar, bool show) {
			if (IsWin32) {
				return ShowScrollBarWin32(hWnd, bar, show);
			}
			return Control.FromHandle(hWnd.Handle) != null;
		}
		#endregion

		#region user32: caret
		[DllImport(DllImport.User32, EntryPoint = "CreateCaret")]
		private static extern bool CreateCaretWin32(HandleRef hWnd, IntPtr hBitmap, int width, int height);

		[DllImport(DllImport.User32, EntryPoint = "ShowCaret")]
		private static extern bool ShowCaretWin32(HandleRef hWnd);

		[DllImport(DllImport.User32, EntryPoint = "HideCaret")]
		private static extern bool HideCaretWin32(HandleRef hWnd);

		[DllImport(DllImport.User32, EntryPoint = "DestroyCaret")]
		private static extern bool DestroyCaretWin32();

		[DllImport(DllImport.User32, EntryPoint = "SetCaretPos")]
		private static extern bool SetCaretPosWin32(int x, int y);

		/// <summary>
		/// Gives the window the one caret of the thread, hidden. Without Win32 the Windows Forms
		/// driver draws it.
		/// </summary>
		public static bool CreateCaret(HandleRef hWnd, IntPtr hBitmap, int width, int height) {
			if (IsWin32) {
				return CreateCaretWin32(hWnd, hBitmap, width, height);
			}
			if (Control.FromHandle(hWnd.Handle) == null) {
				return false;
			}
			if (caretOwner != IntPtr.Zero) {
				DestroyCaret();
			}
			CallXplatUI("CreateCaret", hWnd.Handle, width, height);
			caretOwner = hWnd.Handle;
			return true;
		}

		public static bool ShowCaret(HandleRef hWnd) {
			if (IsWin32) {
				return ShowCaretWin32(hWnd);
			}
			if (caretOwner == IntPtr.Zero || hWnd.Handle != caretOwner) {
				return false;
			}
			CallXplatUI("CaretVisible", caretOwner, true);
			return true;
		}

		public static bool HideCaret(HandleRef hWnd) {
			if (IsWin32) {
				return HideCaretWin32(hWnd);
			}
			if (caretOwner == IntPtr.Zero || hWnd.Handle != caretOwner) {
				return false;
			}
			CallXplatUI("CaretVisible", caretOwner, false);
			return true;
		}

		public static bool DestroyCaret() {
			if (IsWin32) {
				return DestroyCaretWin32();
			}
			if (caretOwner == IntPtr.Zero) {
				return false;
			}
			CallXplatUI("DestroyCaret", caretOwner);
			caretOwner = IntPtr.Zero;
			return true;
		}

		public static bool SetCaretPos(int x, int y) {
			if (IsWin32) {
				return SetCaretPosWin32(x, y);
			}
			if (caretOwner == IntPtr.Zero) {
				return false;
			}
			CallXplatUI("SetCaretPos", caretOwner, x, y);
			return true;
		}
		#endregion

		#region user32 and gdi32: text
		[DllImport(DllImport.User32, EntryPoint = "DrawTextEx", CharSet = CharSet.Auto)]
		private static extern int DrawTextExWin32(HandleRef hdc, string text, int length, ref RECT rect, uint format, ref tagDRAWTEXTPARAMS parameters);

		/// <summary>
		/// Draws or (with DT_CALCRECT) measures text in the font selected into the device
		/// context. Without Win32 the text goes through TextRenderer on the Graphics that the
		/// HandleRef wraps; the DT_* flags are the TextFormatFlags values.
		/// </summary>
		[CLSCompliant(false)]
		public static int DrawTextEx(HandleRef hdc, string text, int length, ref RECT rect, uint format, ref tagDRAWTEXTPARAMS parameters) {
			if (IsWin32) {
				return DrawTextExWin32(hdc, text, length, ref rect, format, ref parameters);
			}
			DeviceContextState state = GetState(hdc);
			if (state == null || hdc.Handle == IntPtr.Zero) {
				return 0;
			}
			// The Graphics that gave the HDC is busy until ReleaseHdc, so the text goes onto the
			// device context through a Graphics of its own, as GDI would draw it.
			using (Graphics graphics = Graphics.FromHdc(hdc.Handle)) {
				return DrawTextManaged(graphics, state, text, length, ref rect, format, parameters);
			}
		}

		private static int DrawTextManaged(Graphics graphics, DeviceContextState state, string buffer, int length, ref RECT rect, uint format, tagDRAWTEXTPARAMS parameters) {
			Font font = state.Font ?? Control.DefaultFont;
			TextFormatFlags textFlags = (TextFormatFlags)(format & ~(DT_CALCRECT | DT_MODIFYSTRING | DT_TABSTOP));
			int margins = parameters.iLeftMargin + parameters.iRightMargin;
			// A terminating NUL (left by an earlier DT_MODIFYSTRING) ends the text.
			string text = buffer.Substring(0, Math.Min(length, buffer.Length));
			if (text.IndexOf('\0') >= 0) {
				text = text.Substring(0, text.IndexOf('\0'));
			}
			if ((format & DT_MODIFYSTRING) != 0 && (format & (DT_END_ELLIPSIS | DT_PATH_ELLIPSIS | DT_WORD_ELLIPSIS)) != 0) {
				string fitted = Ellipsize(graphics, font, text, rect.Width - margins, textFlags & ~(TextFormatFlags.EndEllipsis | TextFormatFlags.PathEllipsis | TextFormatFlags.WordEllipsis), (format & DT_PATH_ELLIPSIS) != 0);
				if (fitted != text) {
					WriteInPlace(buffer, fitted);
					text = fitted;
				}
			}
			if ((format & DT_CALCRECT) != 0) {
				Size proposed = new Size(Math.Max(rect.Width - margins, 0), rect.Height);
				Size size = TextRenderer.MeasureText(graphics, text, font, proposed, textFlags);
				rect.Right = rect.Left + size.Width + margins;
				rect.Bottom = rect.Top + size.Height;
				return size.Height;
			}
			System.Drawing.Rectangle bounds = System.Drawing.Rectangle.FromLTRB(rect.Left + parameters.iLeftMargin, rect.Top, rect.Right - parameters.iRightMargin, rect.Bottom);
			Size extent = TextRenderer.MeasureText(graphics, text, font, bounds.Size, textFlags);
			if (state.BkMode == (int)BackgroundMode.OPAQUE) {
				// OPAQUE fills the cells of the text (not the whole rectangle) with the back color.
				int x = bounds.Left, y = bounds.Top;
				if ((textFlags & TextFormatFlags.HorizontalCenter) != 0) {
					x += (bounds.Width - extent.Width) / 2;
				} else if ((textFlags & TextFormatFlags.Right) != 0) {
					x = bounds.Right - extent.Width;
				}
				if ((textFlags & TextFormatFlags.SingleLine) != 0 && (textFlags & TextFormatFlags.VerticalCenter) != 0) {
					y += (bounds.Height - extent.Height) / 2;
				} else if ((textFlags & TextFormatFlags.SingleLine) != 0 && (textFlags & TextFormatFlags.Bottom) != 0) {
					y = bounds.Bottom - extent.Height;
				}
				System.Drawing.Rectangle cells = new System.Drawing.Rectangle(x, y, extent.Width, extent.Height);
				if ((textFlags & TextFormatFlags.NoClipping) == 0) {
					cells.Intersect(bounds);
				}
				using (SolidBrush brush = new SolidBrush(ColorTranslator.FromWin32(state.BkColor))) {
					graphics.FillRectangle(brush, cells);
				}
			}
			TextRenderer.DrawText(graphics, text, font, bounds, ColorTranslator.FromWin32(state.TextColor), textFlags);
			return extent.Height;
		}

		/// <summary>
		/// The text shortened with "..." to fit width as DrawText does it: at the end, or, for a
		/// path, in the middle so that the last part of the path stays.
		/// </summary>
		private static string Ellipsize(Graphics graphics, Font font, string text, int width, TextFormatFlags flags, bool path) {
			if (TextRenderer.MeasureText(graphics, text, font, Size.Empty, flags).Width <= width) {
				return text;
			}
			int separator = Math.Max(text.LastIndexOf('\\'), text.LastIndexOf('/'));
			if (path && separator > 0) {
				string last = text.Substring(separator);
				for (int keep = separator - 1; keep > 0; keep--) {
					string candidate = text.Substring(0, keep) + "..." + last;
					if (TextRenderer.MeasureText(graphics, candidate, font, Size.Empty, flags).Width <= width) {
						return candidate;
					}
				}
				return "..." + last;
			}
			for (int keep = text.Length - 1; keep > 0; keep--) {
				string candidate = text.Substring(0, keep) + "...";
				if (TextRenderer.MeasureText(graphics, candidate, font, Size.Empty, flags).Width <= width) {
					return candidate;
				}
			}
			return "...";
		}

		/// <summary>
		/// Writes value into the characters of buffer, as DrawText with DT_MODIFYSTRING writes
		/// into the string it was given: at most its length, ended by a NUL when shorter.
		/// </summary>
		private static void WriteInPlace(string buffer, string value) {
			GCHandle pin = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try {
				IntPtr chars = pin.AddrOfPinnedObject();
				int count = Math.Min(value.Length, buffer.Length);
				Marshal.Copy(value.ToCharArray(0, count), 0, chars, count);
				if (count < buffer.Length) {
					Marshal.WriteInt16(chars, count * 2, 0);
				}
			} finally {
				pin.Free();
			}
		}

		[DllImport(DllImport.Gdi32, EntryPoint = "SelectObject")]
		private static extern IntPtr SelectObjectWin32(HandleRef hdc, HandleRef obj);

		/// <summary>
		/// Selects a GDI object into a device context and returns the one it replaces. Without
		/// Win32 fonts (HandleRef wrapping a Font) are remembered for DrawTextEx; selecting a
		/// handle returned earlier puts that font back, the first one returned being the
		/// context's own font.
		/// </summary>
		public static IntPtr SelectObject(HandleRef hdc, HandleRef obj) {
			if (IsWin32) {
				return SelectObjectWin32(hdc, obj);
			}
			MemoryDC memory = GetGdiObject(hdc.Handle) as MemoryDC;
			if (memory != null) {
				if (!(GetGdiObject(obj.Handle) is MonochromeBitmap)) {
					return IntPtr.Zero;
				}
				IntPtr previousBitmap = memory.Bitmap;
				memory.Bitmap = obj.Handle;
				return previousBitmap;
			}
			DeviceContextState state = GetState(hdc);
			if (state == null || obj.Handle == IntPtr.Zero) {
				return IntPtr.Zero;
			}
			Font font = obj.Wrapper as Font ?? state.Fonts[obj.Handle] as Font;
			if (font == null && obj.Handle != StockFont) {
				// not a font: bitmaps, brushes and pens are no objects on this path
				return IntPtr.Zero;
			}
			IntPtr previous = state.FontHandle;
			if (font != null) {
				state.Fonts[obj.Handle] = font;
			}
			state.Font = font;
			state.FontHandle = obj.Handle;
			return previous;
		}

		[DllImport(DllImport.Gdi32, EntryPoint = "SetTextColor")]
		private static extern int SetTextColorWin32(HandleRef hdc, int color);

		public static int SetTextColor(HandleRef hdc, int color) {
			if (IsWin32) {
				return SetTextColorWin32(hdc, color);
			}
			DeviceContextState state = GetState(hdc);
			if (state == null) {
				return -1;
			}
			int previous = state.TextColor;
			state.TextColor = color;
			return previous;
		}

		[DllImport(DllImport.Gdi32, EntryPoint = "SetBkColor")]
		private static extern int SetBkColorWin32(HandleRef hdc, int color);

		public static int SetBkColor(HandleRef hdc, int color) {
			if (IsWin32) {
				return SetBkColorWin32(hdc, color);
			}
			DeviceContextState state = GetState(hdc);
			if (state == null) {
				return -1;
			}
			int previous = state.BkColor;
			state.BkColor = color;
			return previous;
		}

		[DllImport(DllImport.Gdi32, EntryPoint = "GetBkColor")]
		private static extern int GetBkColorWin32(HandleRef hdc);

		public static int GetBkColor(HandleRef hdc) {
			if (IsWin32) {
				return GetBkColorWin32(hdc);
			}
			DeviceContextState state = GetState(hdc);
			return state == null ? -1 : state.BkColor;
		}

		[DllImport(DllImport.Gdi32, EntryPoint = "SetBkMode")]
		private static extern int SetBkModeWin32(HandleRef hdc, int mode);

		public static int SetBkMode(HandleRef hdc, int mode) {
			if (IsWin32) {
				return SetBkModeWin32(hdc, mode);
			}
			DeviceContextState state = GetState(hdc);
			if (state == null) {
				return 0;
			}
			int previous = state.BkMode;
			state.BkMode = mode;
			return previous;
		}
		#endregion

		#region gdi32: objects and bitmaps
		[DllImport(DllImport.Gdi32, EntryPoint = "DeleteObject")]
		private static extern bool DeleteObjectWin32(HandleRef obj);

		/// <summary>
		/// Frees a GDI object. Without Win32 only the bitmaps made by CreateBitmap are freed
		/// (font handles belong to GDI+).
		/// </summary>
		public static bool DeleteObject(HandleRef obj) {
			return IsWin32 ? DeleteObjectWin32(obj) : RemoveGdiObject(obj.Handle) || obj.Handle != IntPtr.Zero;
		}

		// Without Win32 monochrome bitmaps and memory device contexts are kept as managed
		// objects, which BitBlt draws from. Brushes and pens are not made: those calls return
		// zero, which GDI itself returns when it cannot create an object, and the raster calls
		// that would use them draw nothing.

		[DllImport(DllImport.Gdi32, EntryPoint = "CreateBitmap")]
		private static extern IntPtr CreateBitmapWin32(int width, int height, int planes, int bitsPerPixel, byte[] bits);

		[DllImport(DllImport.Gdi32, EntryPoint = "CreateBitmap")]
		private static extern IntPtr CreateBitmapWin32(int width, int height, int planes, int bitsPerPixel, short[] bits);

		public static IntPtr CreateBitmap(int width, int height, int planes, int bitsPerPixel, byte[] bits) {
			return IsWin32 ? CreateBitmapWin32(width, height, planes, bitsPerPixel, bits) : CreateMonochromeBitmap(width, height, planes, bitsPerPixel, bits);
		}

		public static IntPtr CreateBitmap(int width, int height, int planes, int bitsPerPixel, short[] bits) {
			if (IsWin32) {
				return CreateBitmapWin32(width, height, planes, bitsPerPixel, bits);
			}
			byte[] bytes = null;
			if (bits != null) {
				bytes = new byte[bits.Length * 2];
				Buffer.BlockCopy(bits, 0, bytes, 0, bytes.Length);
			}
			return CreateMonochromeBitmap(width, height, planes, bitsPerPixel, bytes);
		}

		[DllImport(DllImport.Gdi32, EntryPoint = "CreateDIBPatternBrushPt")]
		private static extern IntPtr CreateDIBPatternBrushPtWin32(ref MonochromeDIB8x8 dib, uint usage);

		[CLSCompliant(false)]
		public static IntPtr CreateDIBPatternBrushPt(ref MonochromeDIB8x8 dib, uint usage) {
			return IsWin32 ? CreateDIBPatternBrushPtWin32(ref dib, usage) : IntPtr.Zero;
		}

		[DllImport(DllImport.Gdi32, EntryPoint = "CreateBrushIndirect")]
		private static extern IntPtr CreateBrushIndirectWin32(LOGBRUSH brush);

		public static IntPtr CreateBrushIndirect(LOGBRUSH brush) {
			return IsWin32 ? CreateBrushIndirectWin32(brush) : IntPtr.Zero;
		}

		[DllImport(DllImport.Gdi32, EntryPoint = "CreatePen")]
		private static extern IntPtr CreatePenWin32(PenStyle style, int width, int color);

		public static IntPtr CreatePen(PenStyle style, int width, int color) {
			return IsWin32 ? CreatePenWin32(style, width, color) : IntPtr.Zero;
		}

		[DllImport(DllImport.Gdi32, EntryPoint = "CreateCompatibleDC")]
		private static extern IntPtr CreateCompatibleDCWin32(HandleRef hdc);

		public static IntPtr CreateCompatibleDC(HandleRef hdc) {
			return IsWin32 ? CreateCompatibleDCWin32(hdc) : AddGdiObject(new MemoryDC());
		}

		[DllImport(DllImport.Gdi32, EntryPoint = "DeleteDC")]
		private static extern bool DeleteDCWin32(HandleRef hdc);

		public static bool DeleteDC(HandleRef hdc) {
			return IsWin32 ? DeleteDCWin32(hdc) : RemoveGdiObject(hdc.Handle);
		}

		[DllImport(DllImport.Gdi32, EntryPoint = "SetBrushOrgEx")]
		private static extern bool SetBrushOrgExWin32(HandleRef hdc, int x, int y, IntPtr previous);

		public static bool SetBrushOrgEx(HandleRef hdc, int x, int y, IntPtr previous) {
			return IsWin32 ? SetBrushOrgExWin32(hdc, x, y, previous) : false;
		}

		[DllImport(DllImport.Gdi32, EntryPoint = "BitBlt")]
		private static extern bool BitBltWin32(HandleRef hdcDest, int x, int y, int width, int height, HandleRef hdcSource, int xSource, int ySource, int rop);

		/// <summary>
		/// Copies a block of a device context onto another with a raster operation. Without
		/// Win32 the blit the library makes is done: from a memory device context holding a
		/// monochrome bitmap, whose set bits are painted in the background color of the
		/// destination while the other pixels are left alone (the operation S | (P &amp; D) with a
		/// pattern that is black under the set bits, as ImageUtility uses it).
		/// </summary>
		public static bool BitBlt(HandleRef hdcDest, int x, int y, int width, int height, HandleRef hdcSource, int xSource, int ySource, int rop) {
			if (IsWin32) {
				return BitBltWin32(hdcDest, x, y, width, height, hdcSource, xSource, ySource, rop);
			}
			DeviceContextState state = GetState(hdcDest);
			MemoryDC source = GetGdiObject(hdcSource.Handle) as MemoryDC;
			MonochromeBitmap bitmap = source == null ? null : GetGdiObject(source.Bitmap) as MonochromeBitmap;
			if (state == null || bitmap == null || hdcDest.Handle == IntPtr.Zero) {
				return false;
			}
			using (Graphics graphics = Graphics.FromHdc(hdcDest.Handle))
			using (SolidBrush brush = new SolidBrush(ColorTranslator.FromWin32(state.BkColor))) {
				for (int row = 0; row < height; row++) {
					for (int column = 0; column < width; column++) {
						int sourceX = xSource + column;
						int sourceY = ySource + row;
						if (sourceX >= 0 && sourceY >= 0 && sourceX < bitmap.Width && sourceY < bitmap.Height && bitmap.IsSet(sourceX, sourceY)) {
							graphics.FillRectangle(brush, x + column, y + row, 1, 1);
						}
					}
				}
			}
			return true;
		}

		[DllImport(DllImport.Gdi32, EntryPoint = "SetROP2")]
		private static extern int SetROP2Win32(HandleRef hdc, int mode);

		public static int SetROP2(HandleRef hdc, int mode) {
			return IsWin32 ? SetROP2Win32(hdc, mode) : 0;
		}

		[DllImport(DllImport.Gdi32, EntryPoint = "Rectangle")]
		private static extern int RectangleWin32(HandleRef hdc, int left, int top, int right, int bottom);

		public static int Rectangle(HandleRef hdc, int left, int top, int right, int bottom) {
			return IsWin32 ? RectangleWin32(hdc, left, top, right, bottom) : 0;
		}
		#endregion

		#region kernel32
		[DllImport(DllImport.Kernel32, EntryPoint = "LoadLibrary", CharSet = CharSet.Auto)]
		private static extern IntPtr LoadLibraryWin32(string fileName);

		[DllImport(DllImport.Kernel32, EntryPoint = "FreeLibrary")]
		private static extern bool FreeLibraryWin32(IntPtr module);

		/// <summary>
		/// Loads a Windows DLL; zero without Win32, where no Windows DLL can be loaded.
		/// </summary>
		public static IntPtr LoadLibrary(string fileName) {
			return IsWin32 ? LoadLibraryWin32(fileName) : IntPtr.Zero;
		}

		public static bool FreeLibrary(IntPtr module) {
			return IsWin32 && module != IntPtr.Zero ? FreeLibraryWin32(module) : false;
		}
		#endregion

		#region uxtheme (bound only after LoadLibrary("UxTheme.dll") succeeded)
		[DllImport(DllImport.Uxtheme, EntryPoint = "OpenThemeData", CharSet = CharSet.Unicode)]
		public static extern IntPtr UxTheme_OpenThemeData(IntPtr hWnd, string classList);

		[DllImport(DllImport.Uxtheme, EntryPoint = "CloseThemeData")]
		public static extern IntPtr UxTheme_CloseThemeData(IntPtr hTheme);

		[DllImport(DllImport.Uxtheme, EntryPoint = "IsAppThemed")]
		public static extern bool UxTheme_IsAppThemed();

		[DllImport(DllImport.Uxtheme, EntryPoint = "IsThemeActive")]
		public static extern bool UxTheme_IsThemeActive();

		[DllImport(DllImport.Uxtheme, EntryPoint = "DrawThemeBackground")]
		public static extern IntPtr UxTheme_DrawThemeBackground(IntPtr hTheme, IntPtr hdc, int partId, int stateId, ref RECT rect, ref RECT clipRect);

		[DllImport(DllImport.Uxtheme, EntryPoint = "DrawThemeBackgroundEx")]
		public static extern IntPtr UxTheme_DrawThemeBackgroundEx(IntPtr hTheme, IntPtr hdc, int partId, int stateId, ref RECT rect, ref DTBGOPTS options);

		[DllImport(DllImport.Uxtheme, EntryPoint = "DrawThemeEdge")]
		[CLSCompliant(false)]
		public static extern IntPtr UxTheme_DrawThemeEdge(IntPtr hTheme, IntPtr hdc, int partId, int stateId, ref RECT destRect, uint edge, uint flags, ref RECT contentRect);

		[DllImport(DllImport.Uxtheme, EntryPoint = "DrawThemeParentBackground")]
		public static extern IntPtr UxTheme_DrawThemeParentBackground(IntPtr hWnd, IntPtr hdc, ref RECT rect);

		[DllImport(DllImport.Uxtheme, EntryPoint = "DrawThemeText", CharSet = CharSet.Unicode)]
		private static extern IntPtr DrawThemeTextWin32(IntPtr hTheme, IntPtr hdc, int partId, int stateId, string text, int length, uint textFlags, uint textFlags2, ref RECT rect);

		[CLSCompliant(false)]
		public static IntPtr UxTheme_DrawThemeText(IntPtr hTheme, IntPtr hdc, int partId, int stateId, string text, int length, Utilities.DrawTextFlags textFlags, uint textFlags2, Rectangle rectangle) {
			RECT rect = new RECT(rectangle);
			return DrawThemeTextWin32(hTheme, hdc, partId, stateId, text, length, (uint)textFlags, textFlags2, ref rect);
		}
		#endregion
	}
}
