/*
 * Wraps the UxTheme visual-styles API in a disposable object that holds one theme handle. The
 * static constructor checks whether UxTheme.dll can be loaded. It then fills a set of static
 * delegate fields either with the NativeMethods entry points or with local fallbacks that report
 * failure, and every call goes through those fields. OpenTheme is the only way to get an instance:
 * it opens theme data for a control and class list, and returns null when no handle comes back.
 * Each drawing method borrows the Graphics device context, converts rectangles, calls a delegate
 * with the stored handle and releases the context before returning the native result. Dispose or
 * the finalizer closes the handle once, and the nested enums and ThemeClasses supply the class
 * names and the part and state ids those calls take.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;
using System.Security.Permissions;

namespace MELMEREN.Win32
{
	/// <summary>
	/// Sealed, with a private constructor, so OpenTheme creates every instance; each instance owns
	/// one theme handle and may remember the control it was opened for.
	/// </summary>
	public sealed class VisualStyles : IDisposable
	{
		#region Constructors & Destructors

		/// <summary>
		/// Runs only when Dispose was not called, because Dispose suppresses finalization; it
		/// closes the handle through the same Dispose(bool) path with disposing set to false, under
		/// the same lock as Dispose.
		/// </summary>
		~VisualStyles()
		{
			lock (this)
			{
				Dispose(false);
			}
		}
		#endregion

		#region Methods & Properties
		/// <summary>
		/// Closes the handle and suppresses finalization inside one lock; a second call does
		/// nothing, because Dispose(bool) returns early once IsDisposed is true.
		/// </summary>
		public void Dispose()
		{
			lock(this)
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// Becomes true after the first Dispose or finalization, even when closing the handle
		/// threw.
		/// </summary>
		public bool IsDisposed
		{
			get { return this.disposed; }
		}

		bool disposed;

		/// <summary>
		/// Both paths do the same work, and the disposing flag is not consulted because the only
		/// resource is the unmanaged theme handle. The flag is set in finally, so a close that
		/// throws still marks the object disposed and the close is not retried.
		/// </summary>
		void Dispose(bool disposing)
		{
			if(!IsDisposed)
			{
				try
				{
					if(handle != IntPtr.Zero)
					{
						closeThemeData(handle);
						// Cleared right after closing, so the closed value is not passed to
						// closeThemeData again; Handle reports Zero from here on, and the drawing
						// methods pass Zero as their theme handle.
						handle = IntPtr.Zero;
					}
				}
				finally
				{
					disposed = true;
				}
			}
		}
		#endregion

		#region Delegate definitions

		/// <summary>
		/// Fallbacks bound by the static constructor when UxTheme cannot be used. Opening returns
		/// Zero, so OpenTheme yields null. The HRESULT-style calls return the COM failure code
		/// E_FAIL (0x80004005), and the two boolean queries return false.
		/// </summary>
		static IntPtr OpenThemeDataFail(IntPtr ptr, string str)
		{
			return IntPtr.Zero;
		}

		/// <summary>
		/// With the fallbacks bound no instance can exist, because opening always fails; Dispose
		/// therefore never reaches this through a live object.
		/// </summary>
		static IntPtr CloseThemeDataFail(IntPtr theme)
		{
			return new IntPtr(0x80004005L);
		}

		static IntPtr DrawThemeBackgroundExFail(IntPtr hTheme, IntPtr hdc, int iPartId, int iStateId, ref NativeMethods.RECT pRect, ref NativeMethods.DTBGOPTS pOptions)
		{
			return new IntPtr(0x80004005L);
		}

		static IntPtr DrawThemeBackgroundFail(IntPtr hTheme, IntPtr hdc, int iPartId, int iStateId, ref NativeMethods.RECT pRect, ref NativeMethods.RECT pClipRect)
		{
			return new IntPtr(0x80004005L);
		}

		static IntPtr DrawThemeTextFail(IntPtr theme, IntPtr hdc, int partId, int stateId, string text, int length, Utilities.DrawTextFlags textFlags, uint textFlags2, Rectangle rectangle)
		{
			return new IntPtr(0x80004005L);
		}

		static IntPtr DrawThemeEdgeFail(IntPtr hTheme, IntPtr hdc, int iPartId, int iStateId, ref NativeMethods.RECT pDestRect, uint uEdge, uint uFlags, ref NativeMethods.RECT pContentRect)
		{
			return new IntPtr(0x80004005L);
		}

		static IntPtr DrawThemeEdgeFail(IntPtr hTheme, IntPtr hdc, int iPartId, int iStateId, ref NativeMethods.RECT pDestRect, uint uEdge, uint uFlags)
		{
			return new IntPtr(0x80004005L);
		}

		static IntPtr DrawThemeParentBackgroundFailed(IntPtr hWnd, IntPtr hdc, ref NativeMethods.RECT pRect)
		{
			return new IntPtr(0x80004005L);
		}

		/// <summary>
		/// These back the static IsAppThemed and IsThemeActive properties, so both report false
		/// when UxTheme is absent.
		/// </summary>
		static bool IsAppThemedFail()
		{
			return false;
		}

		static bool IsThemeActiveFail()
		{
			return false;
		}
		#endregion


		/// <summary>
		/// Runs once before the type is first used. LoadLibrary only tests that UxTheme.dll can be
		/// loaded, and the module is freed once binding succeeds, so the calls go through the
		/// NativeMethods methods rather than through hModule. All nine fields are assigned in both
		/// branches, and the fallback branch overwrites every one. After this runs, the fields are
		/// therefore either all native or all fallbacks, even when the try threw partway through.
		/// </summary>
		static VisualStyles()
		{
			IntPtr hModule = NativeMethods.LoadLibrary("UxTheme.dll");
			bool loaded = false;
			if(hModule != IntPtr.Zero)
			{
				// Any exception while binding or freeing leaves loaded false, so control falls
				// through to the fallback branch below.
				try
				{
					openThemeData = new OpenThemeDataDelegate(NativeMethods.UxTheme_OpenThemeData);
					closeThemeData = new CloseThemeDataDelegate(NativeMethods.UxTheme_CloseThemeData);
					isAppThemed = new IsAppThemedDelegate(NativeMethods.UxTheme_IsAppThemed);
					isThemeActive = new IsThemeActiveDelegate(NativeMethods.UxTheme_IsThemeActive);
					drawThemeBackgroundEx = new DrawThemeBackgroundExDelegate(NativeMethods.UxTheme_DrawThemeBackgroundEx);
					drawThemeEdge = new DrawThemeEdgeDelegate(NativeMethods.UxTheme_DrawThemeEdge);
					drawThemeBackground = new DrawThemeBackgroundDelegate(NativeMethods.UxTheme_DrawThemeBackground);
					drawThemeText = new DrawThemeTextDelegate(NativeMethods.UxTheme_DrawThemeText);
					drawThemeParentBackground = new DrawThemeParentBackgroundDelegate(NativeMethods.UxTheme_DrawThemeParentBackground);

					// Reached only after all nine delegates are bound; only this path sets loaded.
					NativeMethods.FreeLibrary(hModule);
					loaded = true;
				}
				catch
				{
				}
			}
			// Also taken when LoadLibrary returned Zero, so a missing DLL and a failed binding end
			// in the same state.
			if(!loaded)
			{
				openThemeData = new OpenThemeDataDelegate(OpenThemeDataFail);
				closeThemeData = new CloseThemeDataDelegate(CloseThemeDataFail);
				isAppThemed = new IsAppThemedDelegate(IsAppThemedFail);
				isThemeActive = new IsThemeActiveDelegate(IsThemeActiveFail);
				drawThemeEdge = new DrawThemeEdgeDelegate(DrawThemeEdgeFail);
				drawThemeBackground = new DrawThemeBackgroundDelegate(DrawThemeBackgroundFail);
				drawThemeBackgroundEx = new DrawThemeBackgroundExDelegate(DrawThemeBackgroundExFail);
				drawThemeText = new DrawThemeTextDelegate(DrawThemeTextFail);
				drawThemeParentBackground = new DrawThemeParentBackgroundDelegate(DrawThemeParentBackgroundFailed);

				NativeMethods.FreeLibrary(hModule);
			}
		}

		#region Delegates

		/// <summary>
		/// Static and shared by every instance, and written only by the static constructor; the
		/// instance methods and the two static properties call through these fields, never
		/// NativeMethods directly.
		/// </summary>
		static DrawThemeEdgeDelegate drawThemeEdge;
		static CloseThemeDataDelegate closeThemeData;
		static OpenThemeDataDelegate openThemeData;
		static IsAppThemedDelegate isAppThemed;
		static IsThemeActiveDelegate isThemeActive;
		static DrawThemeBackgroundDelegate drawThemeBackground;
		static DrawThemeBackgroundExDelegate drawThemeBackgroundEx;
		static DrawThemeTextDelegate drawThemeText;
		static DrawThemeParentBackgroundDelegate drawThemeParentBackground;
		#endregion

		#region Methods

		/// <summary>
		/// Clips to the Graphics clip region, rounded up by Rectangle.Ceiling: a clip of X 0.5, Y
		/// 0.5, width 10.2, height 10.2 becomes 1, 1, 11, 11. The null check is needed here because
		/// ClipBounds is read before the five-argument overload gets to check.
		/// </summary>
		public IntPtr DrawThemeBackground(Graphics graphics, int iPartId, int iStateId, Rectangle rectangle)
		{
			if(graphics == null)
			{
				throw new ArgumentNullException("graphics");
			}
			return DrawThemeBackground(graphics, iPartId,iStateId, rectangle, Rectangle.Ceiling(graphics.ClipBounds));
		}


		/// <summary>
		/// Uses the control remembered by OpenTheme rather than the theme handle, and passes Zero
		/// as the window when no control was given. Reading Control.Handle makes WinForms create
		/// the window handle if it does not exist yet.
		/// </summary>
		public IntPtr DrawThemeParentBackground(Graphics graphics, Rectangle rectangle)
		{
			if(graphics == null)
			{
				throw new ArgumentNullException("graphics");
			}
			// GetHdc locks the Graphics until ReleaseHdc, so no Graphics drawing may happen in
			// between; the result is stored first so the release comes before the return.
			IntPtr hdc = graphics.GetHdc();
			NativeMethods.RECT rect = new NativeMethods.RECT(rectangle);
			IntPtr result = drawThemeParentBackground(this.control == null ? IntPtr.Zero : this.control.Handle,hdc,ref rect);
			graphics.ReleaseHdc(hdc);
			return result;
		}

		/// <summary>
		/// The options structure carries its own marshaled size in dwSize and the option bits in
		/// dwFlags, cast straight from the enum: ClipRectangle | OmitBorder gives 5. rcClip is the
		/// drawn rectangle itself, so with ClipRectangle set, drawing is confined to rectangle;
		/// there is no separate clip parameter.
		/// </summary>
		[CLSCompliant(false)]
		public IntPtr DrawThemeBackgroundEx(Graphics graphics, int iPartId, int iStateId, Rectangle rectangle, DrawThemeBackgroundOptions options)
		{
			if(graphics == null)
			{
				throw new ArgumentNullException("graphics");
			}
			IntPtr hdc = graphics.GetHdc();
			NativeMethods.RECT rect = new NativeMethods.RECT(rectangle);

			NativeMethods.DTBGOPTS opts = new NativeMethods.DTBGOPTS();
			opts.dwSize = (ulong)Marshal.SizeOf(typeof(NativeMethods.DTBGOPTS));
			opts.dwFlags = (ulong)options;
			opts.rcClip = rect;
			IntPtr result = drawThemeBackgroundEx(handle,hdc,iPartId,iStateId,ref rect,ref opts);
			graphics.ReleaseHdc(hdc);
			return result;
		}

		/// <summary>
		/// Draws with a fixed flag set instead of caller flags, and passes rect as both the
		/// destination and the content rectangle. Anything the call writes back into the content
		/// rectangle lands in the local copy and is discarded.
		/// </summary>
		[CLSCompliant(false)]
		public IntPtr DrawThemeEdge(Graphics graphics, int iPartId, int iStateId, Rectangle rectangle, Border3DStyles uEdge)
		{
			if(graphics == null)
			{
				throw new ArgumentNullException("graphics");
			}
			IntPtr hdc = graphics.GetHdc();
			NativeMethods.RECT rect = new NativeMethods.RECT(rectangle);

			// Fixed at 8192 | 15 = 8207; callers who need other flags use the overload that takes
			// BorderFlags.
			const uint flags = 8192 | 15;
			IntPtr result = drawThemeEdge(handle, hdc, iPartId, iStateId, 
				ref rect, (uint)uEdge, flags, ref rect);
			graphics.ReleaseHdc(hdc);
			return result;
		}

		/// <summary>
		/// The caller picks the flags, and uEdge and uFlags are cast to uint unchanged.
		/// clipRectangle goes to the content-rectangle parameter, and because it is a local copy,
		/// any value returned in it does not reach the caller.
		/// </summary>
		[CLSCompliant(false)]
		public IntPtr DrawThemeEdge(Graphics graphics, int iPartId, int iStateId, Rectangle rectangle, Border3DStyles uEdge, BorderFlags uFlags, Rectangle clipRectangle)
		{
			if(graphics == null)
			{
				throw new ArgumentNullException("graphics");
			}
			IntPtr hdc = graphics.GetHdc();
			NativeMethods.RECT rect = new NativeMethods.RECT(rectangle);
			NativeMethods.RECT clipRect = new NativeMethods.RECT(clipRectangle);
			IntPtr result = drawThemeEdge(handle, hdc, iPartId, iStateId, ref rect, (uint)uEdge, (uint)uFlags, ref clipRect);
			graphics.ReleaseHdc(hdc);
			return result;
		}

		/// <summary>
		/// Converts both rectangles to NativeMethods.RECT and returns whatever drawThemeBackground
		/// returns, which is E_FAIL when the fallbacks are bound.
		/// </summary>
		public IntPtr DrawThemeBackground(Graphics graphics, int iPartId, int iStateId, Rectangle rectangle, Rectangle clipRectangle)
		{
			if(graphics == null)
			{
				throw new ArgumentNullException("graphics");
			}
			IntPtr hdc = graphics.GetHdc();
			NativeMethods.RECT rect = new NativeMethods.RECT(rectangle);
			NativeMethods.RECT clipRect = new NativeMethods.RECT(clipRectangle);
			IntPtr result = drawThemeBackground(handle, hdc, iPartId, iStateId, ref rect, ref clipRect);
			graphics.ReleaseHdc(hdc);
			return result;
		}

		/// <summary>
		/// Forwards with textFlags2 set to 0.
		/// </summary>
		[CLSCompliant(false)]
		public IntPtr DrawThemeText(Graphics graphics, int iPartId, int iStateId, string text, Utilities.DrawTextFlags textFlags, Rectangle rectangle)
		{
			if(graphics == null)
			{
				throw new ArgumentNullException("graphics");
			}
			return DrawThemeText(graphics, iPartId, iStateId, text, textFlags, 0, rectangle);
		}


		/// <summary>
		/// The whole string is drawn, since its length is passed as text.Length. Unlike the other
		/// methods, the Rectangle is handed over as it is rather than converted to
		/// NativeMethods.RECT, matching the DrawThemeTextDelegate signature.
		/// </summary>
		[CLSCompliant(false)]
		public IntPtr DrawThemeText(Graphics graphics, int iPartId, int iStateId, string text, Utilities.DrawTextFlags textFlags, uint textFlags2, Rectangle rectangle)
		{
			if(graphics == null)
			{
				throw new ArgumentNullException("graphics");
			}
			IntPtr hdc = graphics.GetHdc();
			IntPtr result = drawThemeText(handle, hdc, iPartId, iStateId, text, text.Length, textFlags, textFlags2, rectangle);
			graphics.ReleaseHdc(hdc);
			return result;
		}

		#endregion

		#region Properties
		/// <summary>
		/// Static, so it works without opening a theme; returns false when the fallbacks are bound.
		/// </summary>
		public static bool IsAppThemed
		{
			get
			{
				return isAppThemed();
			}
		}

		public static bool IsThemeActive
		{
			get
			{
				return isThemeActive();
			}
		}

		/// <summary>
		/// Zero after Dispose; otherwise the non-zero handle that OpenTheme received.
		/// </summary>
		public IntPtr Handle
		{
			get
			{
				return this.handle;
			}
		}

		/// <summary>
		/// handle is owned by this instance and closed in Dispose(bool); control is only read by
		/// DrawThemeParentBackground and may be null.
		/// </summary>
		IntPtr handle;
		Control control;

		#endregion

		#region Static methods
		/// <summary>
		/// A null control opens theme data without a window. When no handle comes back the method
		/// returns null instead of throwing, and it always does so when the fallbacks are bound, so
		/// callers must check for null before drawing.
		/// </summary>
		public static VisualStyles OpenTheme(Control control, string classList)
		{
			IntPtr handle = openThemeData(control == null ? IntPtr.Zero : control.Handle, classList);
			if(handle == IntPtr.Zero)
				return null;
			return new VisualStyles(control, handle);
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Rejects Zero so every live instance holds a non-zero handle; OpenTheme has already
		/// filtered out Zero, so this throw is not reached from there.
		/// </summary>
		VisualStyles(Control control, IntPtr handle)
		{
			this.control = control;
			if(handle == IntPtr.Zero)
			{
				throw new ArgumentOutOfRangeException();
			}
			this.handle = handle;
		}
		#endregion

		#region Nested delegates
		/// <summary>
		/// The types of the static fields; the NativeMethods entry points and the fallback methods
		/// above must match these signatures exactly to be bound.
		/// </summary>
		delegate IntPtr CloseThemeDataDelegate(IntPtr handle);
		delegate IntPtr DrawThemeBackgroundDelegate(IntPtr hTheme, IntPtr hdc, int iPartId, int iStateId, ref NativeMethods.RECT pRect, ref NativeMethods.RECT pClipRect);
		delegate IntPtr DrawThemeBackgroundExDelegate(IntPtr hTheme, IntPtr hdc, int iPartId, int iStateId, ref NativeMethods.RECT pRect, ref NativeMethods.DTBGOPTS pOptions);
		delegate IntPtr DrawThemeEdgeDelegate(IntPtr hTheme, IntPtr hdc, int iPartId, int iStateId, ref NativeMethods.RECT pDestRect, uint uEdge, uint uFlags, ref NativeMethods.RECT pContentRect);
		delegate IntPtr DrawThemeParentBackgroundDelegate(IntPtr hWnd, IntPtr hdc, ref NativeMethods.RECT pRect);
		delegate IntPtr DrawThemeTextDelegate(IntPtr theme, IntPtr hdc, int partId, int stateId, string text, int length, Utilities.DrawTextFlags textFlags, uint textFlags2, Rectangle rectangle);
		delegate bool IsAppThemedDelegate();
		delegate bool IsThemeActiveDelegate();
		delegate IntPtr OpenThemeDataDelegate(IntPtr handle, string classList);
		#endregion

		#region Public constants
		/// <summary>
		/// Theme class names
		/// </summary>
		public class ThemeClasses
		{
			/// <summary>
			/// Values for the classList argument of OpenTheme; the summaries of the part enums
			/// below name the class each one belongs to.
			/// </summary>
			public const string ClassButton = "BUTTON";
			public const string ClassClock = "CLOCK";
			public const string ClassComboBox = "COMBOBOX";
			public const string ClassEdit = "EDIT";
			public const string ClassExplorerBar = "EXPLORERBAR";
			public const string ClassGlobals = "GLOBALS";
			public const string ClassHeader = "HEADER";
			public const string ClassListView = "LISTVIEW";
			public const string ClassMenu = "MENU";
			public const string ClassMenuBand = "MENUBAND";
			public const string ClassPage = "PAGE";
			public const string ClassProgress = "PROGRESS";
			public const string ClassRebar = "REBAR";
			public const string ClassScrollBar = "SCROLLBAR";
			public const string ClassSpin = "SPIN";
			public const string ClassStartPanel = "STARTPANEL";
			public const string ClassStatus = "STATUS";
			public const string ClassTab = "TAB";
			public const string ClassTaskBand = "TASKBAND";
			public const string ClassTaskBar = "TASKBAR";
			public const string ClassToolBar = "TOOLBAR";
			public const string ClassToolTip = "TOOLTIP";
			public const string ClassTrackBar = "TRACKBAR";
			public const string ClassTrayNotify = "TRAYNOTIFY";
			public const string ClassTreeView = "TREEVIEW";
			public const string ClassWindow = "WINDOW";

			/// <summary>
			/// The private constructor leaves ThemeClasses as a holder of constants that cannot be
			/// instantiated.
			/// </summary>
			ThemeClasses()
			{
			}
		}

		/// <summary>
		/// Common states
		/// </summary>
		public enum CaptionStates
		{
			Active = 1,
			Inactive = 2,
			Disabled = 3
		}

		/// <summary>
		/// Common states
		/// </summary>
		public enum StandardStates
		{
			Normal = 1,
			Link = 2
		}

		/// <summary>
		/// Common states
		/// </summary>
		public enum TrackBarStates
		{
			Normal = 1
		}

		/// <summary>
		/// Common states
		/// </summary>
		public enum TicsStates
		{
			Normal = 1
		}

		/// <summary>
		/// Common states
		/// </summary>
		public enum TicsVertStates
		{
			Normal = 1
		}

		/// <summary>
		/// Common states
		/// </summary>
		public enum TrackVertStates
		{
			Normal = 1
		}

		/// <summary>
		/// Common states
		/// </summary>
		public enum TrackStates
		{
			Normal = 1
		}

		/// <summary>
		/// BALLOONTITLE states
		/// </summary>
		public enum BalloonStates
		{
			Normal = 1,
			Link = 2
		}

		/// <summary>
		/// BUTTON parts
		/// </summary>
		public enum ButtonParts
		{
			/// <summary>
			/// Part ids are cast to int and passed as iPartId; the state id comes from a separate
			/// enum, and the value 1 means a different part in each class.
			/// </summary>
			PushButton = 1,
			RadioButton = 2,
			CheckBox = 3,
			GroupBox = 4,
			UserButton = 5
		}

		/// <summary>
		/// PUSHBUTTON states
		/// </summary>
		public enum PushButtonStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3,
			Disabled = 4,
			Defaulted = 5
		}

		/// <summary>
		/// GROUPBOX states
		/// </summary>
		public enum GroupBoxStates
		{
			Normal = 1,
			Disabled = 2
		}

		/// <summary>
		/// RADIOBUTTON states
		/// </summary>
		public enum RadioButtonStates
		{
			/// <summary>
			/// Two blocks of four, unchecked 1 to 4 and checked 5 to 8, each in the order normal,
			/// hot, pressed, disabled, so CheckedHot = 4 + 2 = 6.
			/// </summary>
			UncheckedNormal = 1,
			UncheckedHot = 2,
			UncheckedPressed = 3,
			UncheckedDisabled = 4,
			CheckedNormal = 5,
			CheckedHot = 6,
			CheckedPressed = 7,
			CheckedDisabled = 8
		}

		/// <summary>
		/// CHECKBOX states
		/// </summary>
		public enum CheckBoxStates
		{
			/// <summary>
			/// Adds a third block for the mixed state at 9 to 12, so MixedPressed = 8 + 3 = 11.
			/// </summary>
			UncheckedNormal = 1,
			UncheckedHot = 2,
			UncheckedPressed = 3,
			UncheckedDisabled = 4,
			CheckedNormal = 5,
			CheckedHot = 6,
			CheckedPressed = 7,
			CheckedDisabled = 8,
			MixedNormal = 9,
			MixedHot = 10,
			MixedPressed = 11,
			MixedDisabled = 12
		}

		/// <summary>
		/// GLOBALS parts
		/// </summary>
		public enum GlobalsParts
		{
			Border = 1,
			LineHorz = 2,
			LineVert = 3
		}

		/// <summary>
		/// BORDER states
		/// </summary>
		public enum GlobalsBorderStates
		{
			Flat = 1,
			Raised = 2,
			Sunken = 3
		}

		/// <summary>
		/// LINEHORZ states
		/// </summary>
		public enum GlobalsLineHorzStates
		{
			Flat = 1,
			Raised = 2,
			Sunken = 3
		}

		/// <summary>
		/// LINEVERT states
		/// </summary>
		public enum GlobalsLineVertStates
		{
			Flat = 1,
			Raised = 2,
			Sunken = 3
		}

		/// <summary>
		/// CHEVRON states
		/// </summary>
		public enum ChevronStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3
		}

		/// <summary>
		/// CLOCK parts
		/// </summary>
		public enum ClockParts
		{
			Time = 1
		}

		/// <summary>
		/// CLOCK states
		/// </summary>
		public enum ClockStates
		{
			Normal = 1
		}

		/// <summary>
		/// SYSTEMCLOSEBUTTON states
		/// </summary>
		public enum CloseButtonStates
		{
			Normal = 1,
			Hot = 2,
			Pushed = 3,
			Disabled = 4
		}

		/// <summary>
		/// COMBOBOX parts
		/// </summary>
		public enum ComboBoxParts
		{
			DropDownButton = 1
		}

		/// <summary>
		/// COMBOBOX states
		/// </summary>
		public enum ComboBoxStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3,
			Disabled = 4
		}

		/// <summary>
		/// DOWNHORZ states
		/// </summary>
		public enum DownHorzStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3,
			Disabled = 4
		}

		/// <summary>
		/// DOWN states
		/// </summary>
		public enum DownStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3,
			Disabled = 4
		}

		/// <summary>
		/// Specifies the drawing options
		/// </summary>
		[CLSCompliant(false)]
		public enum DrawThemeBackgroundOptions : ulong
		{
			/// <summary>
			/// Bit flags combined with | and copied unchanged into DTBGOPTS.dwFlags. The ulong base
			/// matches that cast and makes this enum, and every method taking it,
			/// non-CLS-compliant.
			/// </summary>
			ClipRectangle = 1,
			DrawSolid = 2,
			OmitBorder = 4,
			OmitContent = 8,
			MirrorDC = 32
		}

		/// <summary>
		/// EDIT parts
		/// </summary>
		public enum EditParts
		{
			EditText = 1,
			Caret = 2
		}


		/// <summary>
		/// EDITTEXT states
		/// </summary>
		public enum EditTextStates
		{
			Normal = 1,
			Hot = 2,
			Selected = 3,
			Disabled = 4,
			Focused = 5,
			ReadOnly = 6,
			Assist = 7
		}

		/// <summary>
		/// EXPLORERBAR parts
		/// </summary>
		public enum ExplorerBarParts
		{
			HeaderBackGround = 1,
			HeaderClose = 2,
			HeaderPin = 3,
			BarMenu = 4,
			NormalGroupBackGround = 5,
			NormalGroupCollapse = 6,
			NormalGroupExpand = 7,
			NormalGroupHead = 8,
			SpecialGroupBackGround = 9,
			SpecialGroupCollapse = 10,
			SpecialGroupExpand = 11,
			SpecialGroupHead = 12
		}

		/// <summary>
		/// CLOSE states
		/// </summary>
		public enum CloseStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3
		}

		/// <summary>
		/// GLYPH states
		/// </summary>
		public enum GlyphStates
		{
			Closed = 1,
			Opened = 2
		}

		/// <summary>
		/// IEBARMENU states
		/// </summary>
		public enum IEBarMenuStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3
		}

		/// <summary>
		/// FRAMELEFT states
		/// </summary>
		public enum FrameStates
		{
			Active = 1,
			Inactive = 2
		}

		/// <summary>
		/// HEADER parts
		/// </summary>
		public enum HeaderParts
		{
			HeaderItem = 1,
			HeaderItemLeft = 2,
			HeaderItemRight = 3,
			HeaderSortArrow = 4
		}

		/// <summary>
		/// HEADERITEM states
		/// </summary>
		public enum HeaderItemStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3
		}

		/// <summary>
		/// HEADERITEMLEFT states
		/// </summary>
		public enum HeaderItemLeftStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3
		}
		/// <summary>
		/// HEADERITEMRIGHT states
		/// </summary>
		public enum HeaderItemRightStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3
		}

		/// <summary>
		/// HEADERSORTARROW states
		/// </summary>
		public enum HeaderSortArrowStates
		{
			SortedUp = 1,
			SortedDown = 2
		}

		/// <summary>
		/// HEADERCLOSE states
		/// </summary>
		public enum HeaderCloseStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3
		}

		/// <summary>
		/// SYSTEMHELPBUTTON states
		/// </summary>
		public enum HelpButtonStates
		{
			Normal = 1,
			Hot = 2,
			Pushed = 3,
			Disabled = 4
		}

		/// <summary>
		/// HEADERPIN states
		/// </summary>
		public enum HeaderPinStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3,
			SelectedNormal = 4,
			SelectedHot = 5,
			SelectedPressed = 6
		}

		/// <summary>
		/// SYSTEMHORZSCROLL states
		/// </summary>
		public enum HorzScrollStates
		{
			Normal = 1,
			Hot = 2,
			Pushed = 3,
			Disabled = 4
		}

		/// <summary>
		/// THUMBHORZ states
		/// </summary>
		public enum HorzThumbStates
		{
			Normal = 1,
			Hot = 2,
			Pushed = 3,
			Disabled = 4
		}

		/// <summary>
		/// SYSTEMMAXBUTTON states
		/// </summary>
		public enum MaxButtonStates
		{
			MaxButtonNormal = 1,
			MaxButtonHot = 2,
			MaxButtonPushed = 3,
			MaxButtonDisabled = 4
		}

		/// <summary>
		/// SYSTEMMDIMAXCAPTION states
		/// </summary>
		public enum MaxCaptionStates
		{
			Active = 1,
			Inactive = 2,
			Disabled = 3
		}

		/// <summary>
		/// MENUBAND parts
		/// </summary>
		public enum MenuBandParts
		{
			NewAppButton = 1,
			Separator = 2
		}

		/// <summary>
		/// NEWAPPBUTTON states
		/// </summary>
		public enum MenuBandStates
		{
			/// <summary>
			/// Same six values in the same order as ToolBarStates, with the checked states at 5 and
			/// 6.
			/// </summary>
			Normal = 1,
			Hot = 2,
			Pressed = 3,
			Disabled = 4,
			Checked = 5,
			HotChecked = 6
		}

		/// <summary>
		/// MENU parts
		/// </summary>
		public enum MenuParts
		{
			MenuItem = 1,
			MenuDropDown = 2,
			MenuBarItem = 3,
			MenuBarDropDown = 4,
			Chevron = 5,
			Separator = 6
		}

		/// <summary>
		/// MENUITEM states
		/// </summary>
		public enum MenuStates
		{
			Normal = 1,
			Selected = 2,
			Demoted = 3
		}

		/// <summary>
		/// SYSTEMMINBUTTON states 
		/// </summary>
		public enum MinButtonStates
		{
			MinButtonNormal = 1,
			MinButtonHot = 2,
			MinButtonPushed = 3,
			MinButtonDisabled = 4
		}


		/// <summary>
		/// SYSTEMMDIMINCAPTION states
		/// </summary>
		public enum MinCaptionStates
		{
			Active = 1,
			Inactive = 2,
			Disabled = 3
		}

		/// <summary>
		/// MOREPROGRAMSARROW states
		/// </summary>
		public enum MoreProgramSArrowStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3
		}

		/// <summary>
		/// NORMALGROUPCOLLAPSE states
		/// </summary>
		public enum NormalGroupCollapseStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3
		}

		/// <summary>
		/// NORMALGROUPEXPAND states
		/// </summary>
		public enum NormalGroupExpandStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3
		}

		/// <summary>
		/// PAGE parts
		/// </summary>
		public enum PageParts
		{
			Up = 1,
			Down = 2,
			UpHorz = 3,
			DownHorz = 4
		}

		/// <summary>
		/// PROGRESS parts
		/// </summary>
		public enum ProgressParts
		{
			Bar = 1,
			BarVert = 2,
			Chunk = 3,
			ChunkVert = 4
		}

		/// <summary>
		/// REBAR parts
		/// </summary>
		public enum RebarParts
		{
			Gripper = 1,
			GripperVert = 2,
			Band = 3,
			Chevron = 4,
			ChevronVert = 5
		}

		/// <summary>
		/// SYSTEMRESTOREBUTTON states
		/// </summary>
		public enum RestoreButtonStates
		{
			Normal = 1,
			Hot = 2,
			Pushed = 3,
			Disabled = 4
		}

		/// <summary>
		/// SCROLLBAR parts
		/// </summary>
		public enum ScrollBarParts
		{
			/// <summary>
			/// Horizontal and vertical variants are separate part ids, so orientation is chosen
			/// through the part, not the state.
			/// </summary>
			ArrowButton = 1,
			ThumbButtonHorz = 2,
			ThumbButtonVert = 3,
			LowerTrackHorz = 4,
			UpperTrackHorz = 5,
			LowerTrackVert = 6,
			UpperTrackVert = 7,
			GripperHorz = 8,
			GripperVert = 9,
			SizeBox = 10
		}

		/// <summary>
		/// SCROLLBAR states
		/// </summary>
		public enum ScrollBarStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3,
			Disabled = 4
		}

		/// <summary>
		/// ARROWBTN states
		/// </summary>
		public enum ArrowButtonStates
		{
			/// <summary>
			/// Four directions of four states each, in the order up, down, left, right. The value
			/// is direction index × 4 + state index + 1, so LeftHot = 2 × 4 + 1 + 1 = 10.
			/// </summary>
			UpNormal = 1,
			UpHot = 2,
			UpPressed = 3,
			UpDisabled = 4,
			DownNormal = 5,
			DownHot = 6,
			DownPressed = 7,
			DownDisabled = 8,
			LeftNormal = 9,
			LeftHot = 10,
			LeftPressed = 11,
			LeftDisabled = 12,
			RightNormal = 13,
			RightHot = 14,
			RightPressed = 15,
			RightDisabled = 16
		}

		/// <summary>
		/// SIZEBOX states
		/// </summary>
		public enum SizeBoxStates
		{
			RightAlign = 1,
			LeftAlign = 2
		}

		/// <summary>
		/// SPECIALGROUPCOLLAPSE states
		/// </summary>
		public enum SpecialGroupCollapseStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3
		}

		/// <summary>
		/// SPECIALGROUPEXPAND states
		/// </summary>
		public enum SpecialGroupExpandStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3
		}

		/// <summary>
		/// SPIN states
		/// </summary>
		public enum SpinStates
		{
			Up = 1,
			Down = 2,
			UpHorz = 3,
			DownHorz = 4
		}

		/// <summary>
		/// STARTPANEL parts
		/// </summary>
		public enum StartPanelParts
		{
			UserPane = 1,
			MorePrograms = 2,
			MoreProgramsArrow = 3,
			ProgList = 4,
			ProgListSeparator = 5,
			PlacesList = 6,
			PlacesListSeparator = 7,
			LogOff = 8,
			LogOffButtons = 9,
			UserPicture = 10,
			Preview = 11
		}

		/// <summary>
		/// LOGOFFBUTTONS states
		/// </summary>
		public enum LogOffButtonSStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3
		}

		/// <summary>
		/// STATUS parts
		/// </summary>
		public enum StatusParts
		{
			Pane = 1,
			GripperPane = 2,
			Gripper = 3
		}

		/// <summary>
		/// SYSTEMBUTTON states
		/// </summary>
		public enum SysButtonStates
		{
			Normal = 1,
			Hot = 2,
			Pushed = 3,
			Disabled = 4
		}


		/// <summary>
		/// TAB parts
		/// </summary>
		public enum TabParts
		{
			/// <summary>
			/// Plain tab items 1 to 4 and top-row tab items 5 to 8 follow the same order, so a
			/// top-row part is the plain part plus 4: TabTopTabItemRightEdge = 3 + 4 = 7.
			/// </summary>
			TabTabItem = 1,
			TabTabItemLeftEdge = 2,
			TabTabItemRightEdge = 3,
			TabTabItemBothEdge = 4,
			TabTopTabItem = 5,
			TabTopTabItemLeftEdge = 6,
			TabTopTabItemRightEdge = 7,
			TabTopTabItemBothEdge = 8,
			TabPane = 9,
			TabBody = 10
		}

		/// <summary>
		/// TABITEM states
		/// </summary>
		public enum TabItemStates
		{
			Normal = 1,
			Hot = 2,
			Selected = 3,
			Disabled = 4,
			Focused = 5
		}

		/// <summary>
		/// TABITEMLEFTEDGE states
		/// </summary>
		public enum TabItemLeftEdgestates
		{
			Normal = 1,
			Hot = 2,
			Selected = 3,
			Disabled = 4,
			Focused = 5
		}

		/// <summary>
		/// TABITEMRIGHTEDGE states
		/// </summary>
		public enum TabItemRightEdgestates
		{
			Normal = 1,
			Hot = 2,
			Selected = 3,
			Disabled = 4,
			Focused = 5
		}

		/// <summary>
		/// TABITEMBOTHEDGES states
		/// </summary>
		public enum TabItemBothEdgesStates
		{
			Normal = 1,
			Hot = 2,
			Selected = 3,
			Disabled = 4,
			Focused = 5
		}

		/// <summary>
		/// TOPTABITEM states
		/// </summary>
		public enum TopTabItemStates
		{
			Normal = 1,
			Hot = 2,
			Selected = 3,
			Disabled = 4,
			Focused = 5
		}

		/// <summary>
		/// TOPTABITEMLEFTEDGE states
		/// </summary>
		public enum TopTabItemLeftEdgestates
		{
			Normal = 1,
			Hot = 2,
			Selected = 3,
			Disabled = 4,
			Focused = 5
		}

		/// <summary>
		/// TOPTABITEMRIGHTEDGE states
		/// </summary>
		public enum TopTabItemRightEdgestates
		{
			Normal = 1,
			Hot = 2,
			Selected = 3,
			Disabled = 4,
			Focused = 5
		}

		/// <summary>
		/// TOPTABITEMBOTHEDGES states
		/// </summary>
		public enum TopTabItemBothEdgesStates
		{
			Normal = 1,
			Hot = 2,
			Selected = 3,
			Disabled = 4,
			Focused = 5
		}

		/// <summary>
		/// TASKBAND parts
		/// </summary>
		public enum TaskBandParts
		{
			GroupCount = 1,
			FlashButton = 2,
			FlashButtonGroupMenu = 3
		}

		/// <summary>
		/// TASKBAR parts
		/// </summary>
		public enum TaskBarParts
		{
			BackGroundBottom = 1,
			BackGroundRight = 2,
			BackGroundTop = 3,
			BackGroundLeft = 4,
			SizingBarBottom = 5,
			SizingBarRight = 6,
			SizingBarTop = 7,
			SizingBarLeft = 8
		}

		/// <summary>
		/// THUMBBOTTOM states
		/// </summary>
		public enum ThumbBottomStates
		{
			/// <summary>
			/// Focused comes before Disabled here, so Disabled is 5, not 4 as in ToolBarStates or
			/// ComboBoxStates; state ids with the same name are not interchangeable between enums.
			/// </summary>
			Normal = 1,
			Hot = 2,
			Pressed = 3,
			Focused = 4,
			Disabled = 5
		}

		/// <summary>
		/// THUMBLEFT states
		/// </summary>
		public enum ThumbLeftStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3,
			Focused = 4,
			Disabled = 5
		}

		/// <summary>
		/// THUMBRIGHT states
		/// </summary>
		public enum ThumbRightStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3,
			Focused = 4,
			Disabled = 5
		}

		/// <summary>
		/// THUMB states
		/// </summary>
		public enum ThumbStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3,
			Focused = 4,
			Disabled = 5
		}

		/// <summary>
		/// THUMBTOP states
		/// </summary>
		public enum ThumbTopStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3,
			Focused = 4,
			Disabled = 5
		}

		/// <summary>
		/// THUMBVERT states
		/// </summary>
		public enum ThumbVertStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3,
			Focused = 4,
			Disabled = 5
		}

		/// <summary>
		/// TOOLBAR parts
		/// </summary>
		public enum ToolBarParts
		{
			Button = 1,
			DropDownButton = 2,
			SplitButton = 3,
			SplitButtonDropDown = 4,
			Separator = 5,
			SeparatorVert = 6
		}

		/// <summary>
		/// TOOLBAR states
		/// </summary>
		public enum ToolBarStates
		{
			Normal = 1,
			Hot = 2,
			Pressed = 3,
			Disabled = 4,
			Checked = 5,
			HotChecked = 6
		}

		/// <summary>
		/// TOOLTIP parts
		/// </summary>
		public enum ToolTipParts
		{
			Standard = 1,
			StandardTip = 2,
			Balloon = 3,
			BalloonTip = 4,
			Close = 5
		}


		/// <summary>
		/// TRACKBAR parts
		/// </summary>
		public enum TrackBarParts
		{
			Track = 1,
			TrackVert = 2,
			Thumb = 3,
			ThumbBottom = 4,
			ThumbTop = 5,
			ThumbVert = 6,
			ThumbLeft = 7,
			ThumbRight = 8,
			Tics = 9,
			TicsVert = 10
		}

		/// <summary>
		/// TRAYNOTIFY parts
		/// </summary>
		public enum TrayNotifyParts
		{
			BackGround = 1,
			AnimBackGround = 2
		}

		/// <summary>
		/// TREEVIEW parts
		/// </summary>
		public enum TreeViewParts
		{
			TreeItem = 1,
			Glyph = 2,
			Branch = 3
		}


		/// <summary>
		/// LISTVIEW parts
		/// </summary>
		public enum ListViewParts
		{
			ListItem = 1,
			ListGroup = 2,
			ListDetail = 3,
			ListSortedDetail = 4,
			EmptyText = 5
		}

		/// <summary>
		/// LISTITEM states
		/// </summary>
		public enum ListItemStates
		{
			Normal = 1,
			Hot = 2,
			Selected = 3,
			Disabled = 4,
			SelectedNotFocus = 5
		}

		/// <summary>
		/// TREEITEM states
		/// </summary>
		public enum TreeItemStates
		{
			Normal = 1,
			Hot = 2,
			Selected = 3,
			Disabled = 4,
			SelectedNotFocus = 5
		}

		/// <summary>
		/// UPHORZ states
		/// </summary>
		public enum UpHorzStates
		{
			/// <summary>
			/// Members carry the enum name as a prefix, unlike DownHorzStates, but the values 1 to
			/// 4 follow the same normal, hot, pressed, disabled order.
			/// </summary>
			UpHorzNormal = 1,
			UpHorzHot = 2,
			UpHorzPressed = 3,
			UpHorzDisabled = 4
		}

		/// <summary>
		/// UP states
		/// </summary>
		public enum UpStates
		{
			UpNormal = 1,
			UpHot = 2,
			UpPressed = 3,
			UpDisabled = 4
		}


		/// <summary>
		/// VERTSCROLL states
		/// </summary>
		public enum VertScrollStates
		{
			Normal = 1,
			Hot = 2,
			Pushed = 3,
			Disabled = 4
		}


		/// <summary>
		/// THUMBVERT states
		/// </summary>
		public enum VertThumbStates
		{
			Normal = 1,
			Hot = 2,
			Pushed = 3,
			Disabled = 4
		}


		/// <summary>
		/// WINDOW parts for captions
		/// </summary>
		public enum WindowParts
		{
			/// <summary>
			/// Part ids 1 to 37 for the WINDOW class, passed as iPartId; several of them, such as
			/// the captions, buttons and scroll parts, have matching state enums above, for example
			/// CaptionStates, MaxButtonStates and VertScrollStates.
			/// </summary>
			Caption = 1,
			SmallCaption = 2,
			MinCaption = 3,
			SmallMinCaption = 4,
			MaxCaption = 5,
			SmallMaxCaption = 6,
			FrameLeft = 7,
			FrameRight = 8,
			FrameBottom = 9,
			SmallFrameLeft = 10,
			SmallFrameRight = 11,
			SmallFrameBottom = 12,
			SysButton = 13,
			MdiSysButton = 14,
			MinButton = 15,
			MdiMinButton = 16,
			MaxButton = 17,
			CloseButton = 18,
			SmallCloseButton = 19,
			MdiCloseButton = 20,
			RestoreButton = 21,
			MdiRestoreButton = 22,
			HelpButton = 23,
			MdiHelpButton = 24,
			HorzScroll = 25,
			HorzThumb = 26,
			VertScroll = 27,
			VertThumb = 28,
			Dialog = 29,
			CaptionSizingTemplate = 30,
			SmallCaptionSizingTemplate = 31,
			FrameLeftSizingTemplate = 32,
			SmallFrameLeftSizingTemplate = 33,
			FrameRightSizingTemplate = 34,
			SmallFrameRightSizingTemplate = 35,
			FrameBottomSizingTemplate = 36,
			SmallFrameBottomSizingTemplate = 37
		}
		#endregion

	}
}
