using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace MELMEREN.Win32
{
	// Win32 utility function
	public sealed class Utilities
	{
		internal static readonly IntPtr IntPtrFalse = IntPtr.Zero;
		internal static readonly IntPtr IntPtrTrue = new IntPtr(1);

		//combite vars
		private static GDILockState lockState = null;
		private static int lockCounter = 0;

		private Utilities()
		{
		}

		internal static void RefreshMouseCursor()
		{
			// Assigning the current position back to itself makes Windows send a fresh mouse move,
			// so the cursor shape is updated without moving it.
			Cursor.Position = Cursor.Position;
		}

		internal static void SetRedraw(bool redraw)
		{
			// This sends WM_SETREDRAW to the desktop window rather than to a form; a nonzero
			// wParam turns redraw on and zero turns it off.
			NativeMethods.SendMessage(new HandleRef(null, NativeMethods.GetDesktopWindow()),
				(int)WM.WM_SETREDRAW,
				redraw ? new IntPtr(-1) : new IntPtr(0),
				IntPtr.Zero);
		}

		public static void SetRedraw(Control control, bool redraw)
		{
			if (null == control)
			{
				throw new ArgumentNullException("control");
			}
			// WM_SETREDRAW needs a real window handle; reading Handle here would create one, so an
			// uncreated handle is rejected instead.
			if (!control.IsHandleCreated)
			{
				throw new InvalidCastException("Control's handle is not created.");
			}
			if (control.IsDisposed)
			{
				throw new InvalidCastException("Control is disposed.");
			}
			NativeMethods.SendMessage(new HandleRef(control, control.Handle),
				(int)WM.WM_SETREDRAW,
				redraw ? new IntPtr(-1) : new IntPtr(0),
				IntPtr.Zero);
		}

		// Win32 Draw Text constants that is not yet available in 
		// Windows Forms 1.0
		[Flags]
			[CLSCompliant(false)]
			public enum DrawTextFlags :uint
		{
			DT_TOP                 = 0x00000000,
			DT_LEFT                = 0x00000000,
			DT_CENTER              = 0x00000001,
			DT_RIGHT               = 0x00000002,
			DT_VCENTER             = 0x00000004,
			DT_BOTTOM              = 0x00000008,
			DT_WORDBREAK           = 0x00000010,
			DT_SINGLELINE          = 0x00000020,
			DT_EXPANDTABS          = 0x00000040,
			DT_TABSTOP             = 0x00000080,
			DT_NOCLIP              = 0x00000100,
			DT_EXTERNALLEADING     = 0x00000200,
			DT_CALCRECT            = 0x00000400,
			DT_NOPREFIX            = 0x00000800,
			DT_INTERNAL            = 0x00001000,
			DT_EDITCONTROL         = 0x00002000,
			DT_PATH_ELLIPSIS       = 0x00004000,
			DT_END_ELLIPSIS        = 0x00008000,
			DT_MODIFYSTRING        = 0x00010000,
			DT_RTLREADING          = 0x00020000,
			DT_WORD_ELLIPSIS       = 0x00040000,
			DT_NOFULLWIDTHCHARBREAK= 0x00080000,
			DT_HIDEPREFIX          = 0x00100000,
			DT_PREFIXONLY          = 0x00200000,
			// the same flags under the names other callers use
			Top                    = DT_TOP,
			TopLeft                = DT_TOP | DT_LEFT,
			Left                   = DT_LEFT,
			LEFT                   = DT_LEFT,
			LeftAlign              = DT_LEFT,
			Center                 = DT_CENTER,
			CENTER                 = DT_CENTER,
			Right                  = DT_RIGHT,
			VCenter                = DT_VCENTER,
			VCENTER                = DT_VCENTER,
			VerticalCenter         = DT_VCENTER,
			VerticalCentring       = DT_VCENTER,
			Bottom                 = DT_BOTTOM,
			SingleLine             = DT_SINGLELINE,
			SINGLELINE             = DT_SINGLELINE,
			SINGLE_LINE            = DT_SINGLELINE,
			NoClip                 = DT_NOCLIP,
			NoClipping             = DT_NOCLIP,
			NoPrefix               = DT_NOPREFIX,
			NOPREFIX               = DT_NOPREFIX,
			PrefixOnly             = DT_PREFIXONLY,
		}

		[CLSCompliant(false)]
		public static Size GDIMeasureText(Graphics graphics, Font font, string text, Size sug_size, DrawTextFlags flags)
		{
			return GDIMeasureText(graphics, font, text, sug_size, flags, 0, 0, 0);
		}

		// Implementation of text behavir
		[CLSCompliant(false)]
		public static Size GDIMeasureText(Graphics graphics, Font font, string text, Size sug_size, DrawTextFlags flags,
			int tablen, int lmargin, int rmargin)
		{
			if(null == graphics)
			{
				throw new ArgumentNullException("graphics");
			}
			if(null == font)
			{
				throw new ArgumentNullException("font");
			}
			if(null == text)
			{
				throw new ArgumentNullException("text");
			}
			// With all three values zero the empty parameter block is passed, so tab length and
			// margins fall back to the DrawTextEx defaults.
			NativeMethods.tagDRAWTEXTPARAMS dtp = (tablen == 0 && lmargin == 0 && rmargin == 0) ?
				NativeMethods.tagDRAWTEXTPARAMS.Empty :
				new NativeMethods.tagDRAWTEXTPARAMS(tablen,lmargin,rmargin);
			NativeMethods.RECT rect = new NativeMethods.RECT(0,0,sug_size.Width,sug_size.Height);
			HandleRef handleRef;
			// When the locked Graphics is passed, its held HDC is reused; calling GetHdc again on
			// a Graphics whose HDC is already out would fail, so the lock path must not take a
			// second one.
			if((lockState != null) && (lockState.Graphics == graphics))
			{
				handleRef = lockState.HdcHandle;
				// The locked state keeps the font selected after the call; the original font is
				// put back only when the lock is disposed.
				lockState.SelectFont(font);
				NativeMethods.DrawTextEx(handleRef,text,text.Length,
					ref rect,
					(uint)flags|(uint)DrawTextFlags.DT_CALCRECT,
					ref dtp);
			}
			else
			{
				// Outside a lock the HDC is taken and released here, so every GDI state change
				// below must be undone before ReleaseHdc.
				handleRef = new HandleRef(graphics,graphics.GetHdc());
				try
				{
					IntPtr intPtr = NativeMethods.SelectObject(
						handleRef,FontCache.GetFontHandleFromPool(font));
					try
					{
						NativeMethods.DrawTextEx(handleRef,text,text.Length,
							ref rect,
							(uint)flags|(uint)DrawTextFlags.DT_CALCRECT,
							ref dtp);
					}
					finally
					{
						// The previous font is selected back before the HDC goes back to the
						// Graphics; the cached HFONT stays owned by FontCache and is not deleted
						// here.
						NativeMethods.SelectObject(handleRef,new HandleRef(null,intPtr));
					}
				}
				finally
				{
					graphics.ReleaseHdc(handleRef.Handle);
				}
			}
			return rect.Size;
		}

		/// <summary>
		/// Draw text to a Graphics object, the Graphics object need not
		/// to have signified how to draw text (by Win32 WM_SETTEXT stuff)
		/// We can control various of effect by setting flags.
		/// 
		/// In .Net, Graphics object must be set by SetTextRenderingHint and also
		/// we can set string format so that showing text is better
		/// unless you want GDI-effect text.
		/// Anyway, you can control text decoration
		/// </summary>
		[CLSCompliant(false)]
		public static void GDIDrawText(Graphics graphics, Font font, string text,
			Rectangle out_rect, Color text_color, DrawTextFlags flags)
		{
			GDIDrawText(graphics,font,text,out_rect,text_color,Color.Transparent,flags);
		}


		[CLSCompliant(false)]
		public static void GDIDrawText(Graphics graphics, Font font, string text,
			Rectangle out_rect, Color text_color, Color back_color, DrawTextFlags flags)
		{
			GDIDrawText(graphics,font,text,out_rect,text_color,back_color,flags,0,0,0);
		}

		/// <summary>
		/// Draw text to a Graphics object, the Graphics object need not
		/// to have signified how to draw text (by Win32 WM_SETTEXT stuff)
		/// We can control various of effect by setting flags.
		/// 
		/// In .Net, Graphics object must be set by SetTextRenderingHint and also
		/// we can set string format so that showing text is better
		/// unless you want GDI-effect text.
		/// Anyway, you can control text decoration
		/// </summary>
		[CLSCompliant(false)]
		public static void GDIDrawText(Graphics graphics, Font font, string text,
			Rectangle out_rect, Color text_color, Color back_color, DrawTextFlags flags, int tablen, int lmargin,int rmargin)
		{
			if(null == graphics)
			{
				throw new ArgumentNullException("graphics");
			}
			if(null == font)
			{
				throw new ArgumentNullException("font");
			}
			if(null == text)
			{
				throw new ArgumentNullException("text");
			}
			NativeMethods.tagDRAWTEXTPARAMS dtp = (tablen == 0 && lmargin == 0 && rmargin == 0) ?
				NativeMethods.tagDRAWTEXTPARAMS.Empty :
				new NativeMethods.tagDRAWTEXTPARAMS(tablen,lmargin,rmargin);
			NativeMethods.RECT rect = new NativeMethods.RECT(out_rect);
			HandleRef handleRef;
			if((lockState != null) && (lockState.Graphics == graphics))
			{
				handleRef = lockState.HdcHandle;
				lockState.SelectFont(font);
				lockState.SelectFont(font);
				// Text and background colors set on a locked HDC stay set for later calls that
				// share the lock.
				NativeMethods.SetTextColor(handleRef,ColorTranslator.ToWin32(text_color));
				// Color.Transparent selects TRANSPARENT background mode; any other color,
				// including other colors with alpha below 255, paints an opaque background in that
				// color.
				if(back_color != Color.Transparent)
				{
					NativeMethods.SetBkMode(handleRef,(int)NativeMethods.BackgroundMode.OPAQUE);
					NativeMethods.SetBkColor(handleRef,ColorTranslator.ToWin32(back_color));
				}
				else
				{
					NativeMethods.SetBkMode(handleRef,(int)NativeMethods.BackgroundMode.TRANSPARENT);
				}
				NativeMethods.DrawTextEx(handleRef,text,text.Length,
					ref rect,
					(uint)flags,
					ref dtp);
			}
			else 
			{
				handleRef = new HandleRef(graphics,graphics.GetHdc());
				try
				{
					IntPtr intPtr = NativeMethods.SelectObject(
						handleRef,FontCache.GetFontHandleFromPool(font));
					try
					{
						// Setting color stuff
						NativeMethods.SetTextColor(handleRef,
							ColorTranslator.ToWin32(text_color));
						if(back_color != Color.Transparent)
						{
							NativeMethods.SetBkMode(handleRef,(int)NativeMethods.BackgroundMode.OPAQUE);
							NativeMethods.SetBkColor(handleRef,ColorTranslator.ToWin32(back_color));
						}
						else
						{
							NativeMethods.SetBkMode(handleRef,(int)NativeMethods.BackgroundMode.TRANSPARENT);
						}

						NativeMethods.DrawTextEx(handleRef,text,text.Length,
							ref rect,
							(uint)flags,
							ref dtp);
					}
					finally
					{
						NativeMethods.SelectObject(handleRef,new HandleRef(null,intPtr));
					}
				}
				finally
				{
					graphics.ReleaseHdc(handleRef.Handle);
				}
			}
		}

		[CLSCompliant(false)]
		internal enum ScrollBar : uint
		{
			Horizontal	= (uint)WM.WM_HSCROLL,
			Vertical	= (uint)WM.WM_VSCROLL
		}

		// These values were taken from WINUSER.H
		internal enum ScrollBarCommand
		{
			LineInc    = 0,
			LineDec    = 1,
			PageInc    = 2,
			PageDec    = 3,
			Min        = 6,
			Max        = 7
		}

		[CLSCompliant(false)]
		internal static void SendScrollMessage(Control dest, ScrollBar scrollBar, ScrollBarCommand command)
		{
			// The command goes in wParam and lParam is zero, so the message is handled as coming
			// from the window's standard scroll bar and not from a scroll bar control.
			NativeMethods.SendMessage(new HandleRef(dest,dest.Handle),
				(int)scrollBar,
				new IntPtr((int)command),
				IntPtr.Zero);
		}

		// Render Graphics Property
		// ========================================================

		public static bool UnlockGraphicsForGDIRendering()
		{
			// The lock is counted: only the call that brings the counter from 1 to 0 disposes the
			// state and hands the HDC back. It returns true only when no lock was held.
			if(lockCounter > 1)
			{
				lockCounter --;
				return false;
			}
			else if(lockCounter == 1)
			{
				lockState.Dispose();
				lockState = null;
				lockCounter --;
				return false;
			}
			else 
			{
				return true;
			}
		}

		public static void LockGraphicsForGDIRendering(Graphics graphics)
		{
			if(graphics == null)
			{
				throw new ArgumentNullException("graphics");
			}
			// The first lock takes the HDC; nested locks must pass the same Graphics instance,
			// compared by reference, or they throw.
			if(lockCounter == 0)
			{
				lockState = new GDILockState(graphics);
			}
			else if(lockState.Graphics != graphics) 
			{
				throw new InvalidOperationException(
					"Only one graphics object can be lock !");
			}
			// Every successful lock must be matched by one unlock, or the HDC stays taken from the
			// Graphics.
			lockCounter ++;
		}

		[CLSCompliant(false)]
		public static Size GDIMeasureTextModify(Graphics graphics, Font font,
			ref string text, Size size, DrawTextFlags flags)
		{
			return GDIMeasureTextModify(graphics, font, ref text, size, flags, 0, 0, 0);
		}

		[CLSCompliant(false)]
		public static Size GDIMeasureTextModify(Graphics graphics, Font font,
			ref string text, Size size, DrawTextFlags flags,
			int tablen, int lmargin, int rmargin)
		{
			NativeMethods.tagDRAWTEXTPARAMS dtp = (tablen == 0 && lmargin == 0 && rmargin == 0) ?
				NativeMethods.tagDRAWTEXTPARAMS.Empty :
				new NativeMethods.tagDRAWTEXTPARAMS(tablen,lmargin,rmargin);
			NativeMethods.RECT r = new NativeMethods.RECT(0,0,size.Width,size.Height);
			HandleRef handleRef;
			// DT_MODIFYSTRING lets DrawTextEx rewrite the buffer to hold the ellipsized text, and
			// DT_CALCRECT keeps it from drawing. The buffer is a copy with room for the four
			// characters the ellipsized text may add and its ending NUL, not the caller's string.
			const uint MODIFY_ADD_MASK = 
				(uint)(DrawTextFlags.DT_CALCRECT|DrawTextFlags.DT_MODIFYSTRING);
			string buffer = text + "\0\0\0\0\0";
            
			if((lockState != null) && (lockState.Graphics == graphics))
			{
				handleRef = lockState.HdcHandle;
				lockState.SelectFont(font);
				NativeMethods.DrawTextEx(handleRef,buffer,text.Length,
					ref r,
					(uint)flags|MODIFY_ADD_MASK,
					ref dtp);
			}
			else 
			{
				handleRef = new HandleRef(graphics,graphics.GetHdc());
				try
				{
					IntPtr intPtr = NativeMethods.SelectObject(
						handleRef,FontCache.GetFontHandleFromPool(font));
					try
					{
						NativeMethods.DrawTextEx(handleRef,buffer,text.Length,
							ref r,
							(uint)flags|MODIFY_ADD_MASK,
							ref dtp);
					}
					finally
					{
						NativeMethods.SelectObject(handleRef,new HandleRef(null,intPtr));
					}
				}
				finally
				{
					graphics.ReleaseHdc(handleRef.Handle);
				}
			}
			text = buffer.Substring(0, buffer.IndexOf('\0'));
			return r.Size;
		}

		/// <summary>
		/// The Class not implemented FontCache, but it works as a font manager.
		/// This class was written especially for performance issue.
		/// </summary>
		private sealed class FontCache
		{
			private const int FontCacheSize = 16;

			#region Constructor
			private FontCache()
			{
			}
			#endregion
	
			private static bool FontEquals(Font a, Font b)
			{
				if (a == null || b == null)
				{
					return false;
				}

				return a.Equals(b);
			}

			// Handle the GDI times that changing font frequently  since font handle
			// is managed by TLS (Thread local storage) which is somewhat expensive.
			private class FontCacheItem
			{
				public Font Font;
				public HandleRef Handle;
				public FontCacheItem NextItem;

				public void Dispose()
				{
					// Do not call get_Handle because that will force
					// us to create a hfont discarding the efficientcy of 
					// this cache
					if (Handle.Handle != IntPtr.Zero)
					{
						NativeMethods.DeleteObject(Handle);
						Handle = new HandleRef(null, IntPtr.Zero);
					}

					Font = null;
					NextItem = null;
				}
			}

			private static int size = 0;
			private static FontCacheItem fontCacheFirstItem;

			public static HandleRef GetFontHandleFromPool(Font font)
			{
				FontCacheItem b = fontCacheFirstItem;
				FontCacheItem c = null;

				while(b != null)
				{
					if (FontEquals(b.Font, font))
					{
						// A hit is moved to the head so the least recently used entry stays at the
						// tail, where eviction takes place.
						if (c != null)
						{
							c.NextItem = b.NextItem;
							b.NextItem = fontCacheFirstItem;
							fontCacheFirstItem = b;
						}
						return b.Handle;
					}
					c = b;
					b = b.NextItem;
				}

				FontCacheItem f = new FontCacheItem();
				size += 1;
				// The cache keeps a copy of the font: its caller may dispose the font while the
				// entry stays, and off Win32 the text is drawn with the font the handle wraps.
				f.Font = (Font)font.Clone();
				// ToHfont creates a new GDI font that this cache owns; it is freed with
				// DeleteObject when the entry is evicted.
				f.Handle = new HandleRef(f.Font, font.ToHfont());

				if (fontCacheFirstItem == null)
				{
					fontCacheFirstItem = f;
				}
				else
				{
					f.NextItem = fontCacheFirstItem;
					fontCacheFirstItem = f;

					// After the 17th entry is added the tail entry is removed, which brings the
					// size back to 16. An evicted HFONT must not still be selected into an HDC.
					if (size > FontCacheSize)
					{
						b = fontCacheFirstItem;
						c = null;

						while(b != null)
						{
							if (b.NextItem == null)
							{
								if (c != null)
								{
									c.NextItem = null;
								}
								b.Dispose();
								size--;
								break;
							}
							c = b;
							b = b.NextItem;
						}
					}
				}
				return f.Handle;
			}
		}

		// This class was written to support LockGraphicsForGDIRendering/UnlockGraphicsForGDIRendering
		// We can lock The graphics object within the state from a control by:
		//		Utilities.LockGraphicsForGDIRendering(this.CreateGraphics());
		// Then we can use other apis (i.e GDIMeasureText) which utilize this object.
		// This saves a great deal of times of painting stuff since we need not to obtain
		// GDI Graphics object ,and flush rendering operation by GDI. Thus efficiency
		// increased due to GOM (Graphics Object Model) in .NET Framework does not allow
		// us to directly play with Win32 DC very well in drawing operation.
		// 
		// All locking functions must be using in pairs else memory exception
		//
		private class GDILockState : IDisposable
		{
			#region Construction
			private Graphics	graphics;
			private HandleRef	handleRef;
			private HandleRef	lastFontHandle;
			private Font		lastFont;

			public GDILockState(Graphics graphics)
			{
				if(null == graphics)
				{
					throw new ArgumentNullException("graphics");
				}
				this.handleRef = new HandleRef(graphics,graphics.GetHdc());
				this.graphics = graphics;
			}
			~GDILockState()
			{
				Dispose(false);
			}
			#endregion

			#region Fields
			public Graphics Graphics
			{
				get
				{
					return graphics;
				}
			}
			public HandleRef HdcHandle
			{
				get
				{
					return handleRef;
				}
			}
			#endregion

			#region Methods
			public void SelectFont(Font font)
			{
				// Fonts are compared by reference, so an equal Font instance that is not the same
				// object selects again, and this just reuses the cached handle.
				if(lastFont !=  font)
				{
					lastFont = font;
					HandleRef fontRef = FontCache.GetFontHandleFromPool(font);
					IntPtr intPtr = NativeMethods.SelectObject(HdcHandle,fontRef);
					// Only the first SelectObject result is kept, because that is the HDC's
					// original font, which Dispose puts back.
					if(lastFontHandle.Handle == IntPtr.Zero)
					{
						lastFontHandle = new HandleRef(null,intPtr);
					}
				}
			}

			private void Dispose(bool disposing)
			{
				// The finalizer does nothing: the HDC can only be released through the Graphics,
				// which may already be finalized by then.
				if(disposing)
				{
					if(graphics != null)
					{
						if(handleRef.Handle != IntPtr.Zero)
						{
							NativeMethods.SelectObject(handleRef,lastFontHandle);
						}
						lastFontHandle = new HandleRef(null,IntPtr.Zero);
						lastFont = null;
						graphics.ReleaseHdc(handleRef.Handle);
					}
					graphics = null;
					handleRef = new HandleRef(null,IntPtr.Zero);
				}
			}
    
			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
			#endregion
		}

		// Reversible drawing

		[CLSCompliant(false)]
		public static bool ReversibleRectangle(Graphics graphics, Rectangle rect, Color backColor)
		{
			if(null == graphics)
			{
				throw new ArgumentNullException("graphics");
			}
			// An empty rectangle draws nothing and is treated as success.
			if(rect.IsEmpty)
			{
				return true;
			}
			IntPtr hdc = graphics.GetHdc();
			try
			{
				HandleRef dcRef = new HandleRef(graphics,hdc);
				int dwRop2;
				Color drawColor;
				// The pen and mode are picked by background brightness so that the XOR outline
				// contrasts with the background; drawing the same rectangle a second time with the
				// same color erases it.
				if (backColor.GetBrightness() < 0.5)
				{
					dwRop2 = (int)NativeMethods.BinaryRasterOperation.R2_NOTXORPEN;
					drawColor = Color.White;
				}
				else
				{
					dwRop2 = (int)NativeMethods.BinaryRasterOperation.R2_XORPEN;
					drawColor = Color.Black;
				}
				HandleRef handlePen = new HandleRef(null,NativeMethods.CreatePen(
					NativeMethods.PenStyle.PS_SOLID,0,ColorTranslator.ToWin32(backColor)));
				if(handlePen.Handle != IntPtr.Zero)
				{
					try
					{
						HandleRef handleOldPen = new HandleRef(null,
							NativeMethods.SelectObject(dcRef,handlePen));
						try
						{
							NativeMethods.SetROP2(dcRef,dwRop2);
							NativeMethods.SetBkColor(dcRef,
								ColorTranslator.ToWin32(drawColor));
							return NativeMethods.Rectangle(dcRef,
								rect.Left,rect.Top,rect.Right,rect.Bottom) != 0;
						}
						finally
						{
							NativeMethods.SelectObject(dcRef,handleOldPen);
						}
					}
					finally
					{
						NativeMethods.DeleteObject(handlePen);
					}
				}
			}
			finally
			{
				graphics.ReleaseHdc(hdc);
			}
	        
			return false;
		}

		internal static IntPtr CreateHalftoneHBRUSH()
		{
			// Make just some bitmap
			short[] patBits = new short[8];
			int i;
			for (i = 0; i < 8; i++)
			{
				// Odd rows shift 0x5555 left by one, which gives a checkerboard of alternating
				// pixels; in a 1-bpp bitmap each row is padded to 16 bits.
				patBits[i] = (short) (0x5555 << (i & 1));
			}
			IntPtr bitmapPattern = NativeMethods.CreateBitmap(8, 8, 1, 1, patBits);

			NativeMethods.LOGBRUSH lbrush = new NativeMethods.LOGBRUSH();

			lbrush.lbColor = ColorTranslator.ToWin32(Color.Black);
			lbrush.lbStyle = (int)NativeMethods.BrushStyles.BS_PATTERN;
			lbrush.lbHatch = bitmapPattern;

			IntPtr brush = NativeMethods.CreateBrushIndirect(lbrush);
			// Deleting the bitmap right after the brush is created follows from
			// CreateBrushIndirect keeping its own copy of the pattern. The caller owns the
			// returned brush.
			NativeMethods.DeleteObject(new HandleRef(null,bitmapPattern));
			return brush;
		}

		internal static void ShowTopLevelForm(Form form, bool show)
		{
			// SWP_NOZORDER together with SWP_NOACTIVATE shows or hides the form without taking
			// focus and without changing its place in the stack.
			NativeMethods.SetWindowPos(new HandleRef(form, form.Handle),NativeMethods.HWND.NULL,
				0,0,0,0,NativeMethods.SWP.SWP_NOACTIVATE|NativeMethods.SWP.SWP_NOMOVE|NativeMethods.SWP.SWP_NOSIZE|
				NativeMethods.SWP.SWP_NOZORDER|
				(show?NativeMethods.SWP.SWP_SHOWWINDOW:NativeMethods.SWP.SWP_HIDEWINDOW));
		}

		internal static void ActivateForm(HandleRef handleRef)
		{
			NativeMethods.SetWindowPos(
				handleRef,
				NativeMethods.HWND.TOP,
				0,
				0,
				0,
				0,
				NativeMethods.SWP.SWP_NOMOVE|
				NativeMethods.SWP.SWP_NOSIZE|
				NativeMethods.SWP.SWP_ASYNCWINDOWPOS);
		}

		public static bool SetForegroundForm(HandleRef handleRef)
		{
			return NativeMethods.SetForegroundWindow(handleRef);
		}

		public static IntPtr GetForegroundForm()
		{
			return NativeMethods.GetForegroundWindow();
		}

		public static bool IsChildWindow(IntPtr parent,IntPtr child)
		{
			// A zero handle counts as a missing argument and throws, rather than being passed on
			// to IsChild.
			if(parent == IntPtr.Zero)
			{
				throw new ArgumentNullException("parent");
			}
			if(child == IntPtr.Zero)
			{
				throw new ArgumentNullException("child");
			}
			return NativeMethods.IsChild(new HandleRef(null,parent),new HandleRef(null,child));
		}
	}
}
