/*
 * Converts bitmaps to 32bpp premultiplied ARGB by drawing them onto a new bitmap cleared to
 * transparent, optionally turning one exact colour transparent. It also loads images from streams,
 * preferring a three-argument Image.FromStream and falling back to the one-argument overload.
 * DrawWaveLine draws a three-pixel-high wavy underline through GDI, using a pattern brush and a
 * 96x3 monochrome bitmap that the static constructor creates once and all calls share.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using MELMEREN.Win32;
using MELMEREN.XUtility;

namespace MELMEREN.Windows.Forms
{
	public class ImageUtility
	{
		private ImageUtility() {}

		public static Bitmap Bitmap32bppPArgbMakeTransparent(Bitmap sourceBitmap, Color transparentColor)
		{
			// The method takes ownership of sourceBitmap and disposes it before returning, so
			// callers must not use it afterwards. CloneBitmapAs32bppPArgb follows the same rule.
			using (sourceBitmap)
			{
				Size bitmapSize = sourceBitmap.Size;
				Bitmap bitmap32bppPArgb = new Bitmap(bitmapSize.Width, bitmapSize.Height, 
					PixelFormat.Format32bppPArgb);
				using (Graphics g = Graphics.FromImage(bitmap32bppPArgb))
				{
					g.Clear(Color.Transparent);
					Rectangle bounds = new Rectangle(0, 0, bitmapSize.Width, bitmapSize.Height);
					using (ImageAttributes attributes = new ImageAttributes())
					{
						// Using the same colour as both the low and high key makes only pixels
						// exactly equal to transparentColor fully transparent.
						attributes.SetColorKey(transparentColor, transparentColor);
						g.DrawImage(sourceBitmap, bounds, 
							0, 0, bitmapSize.Width, bitmapSize.Height, 
							GraphicsUnit.Pixel, attributes);
					}
				}
				return bitmap32bppPArgb;
			}
		}

		public static Bitmap Bitmap32bppPArgbFromStream(Stream stream, 
			bool useIcm, Color transparentColor)
		{
			// The stream-backed bitmap is disposed on return. The returned bitmap is a separate,
			// freshly drawn copy. The stream itself is not closed here.
			using (Bitmap bitmap = new Bitmap(stream, useIcm))
			{
				Size bitmapSize = bitmap.Size;
				Bitmap bitmap32bppPArgb = new Bitmap(bitmapSize.Width, bitmapSize.Height, 
					PixelFormat.Format32bppPArgb);
				using (Graphics g = Graphics.FromImage(bitmap32bppPArgb))
				{
					g.Clear(Color.Transparent);
					Rectangle bounds = new Rectangle(0, 0, bitmapSize.Width, bitmapSize.Height);
					using (ImageAttributes attributes = new ImageAttributes())
					{
						attributes.SetColorKey(transparentColor, transparentColor);
						g.DrawImage(bitmap, bounds, 
							0, 0, bitmapSize.Width, bitmapSize.Height, 
							GraphicsUnit.Pixel, attributes);
					}
				}
				return bitmap32bppPArgb;
			}
		}

		public static Bitmap Bitmap32bppPArgbFromStream(Stream stream, bool useIcm)
		{
			using (Bitmap bitmap = new Bitmap(stream, useIcm))
			{
				Size bitmapSize = bitmap.Size;
				Bitmap bitmap32bppPArgb = new Bitmap(bitmapSize.Width, bitmapSize.Height,
					PixelFormat.Format32bppPArgb);
				using (Graphics g = Graphics.FromImage(bitmap32bppPArgb))
				{
					g.Clear(Color.Transparent);
					Rectangle bounds = new Rectangle(0, 0, bitmapSize.Width, bitmapSize.Height);
					g.DrawImage(bitmap, bounds, 
						0, 0, bitmapSize.Width, bitmapSize.Height, 
						GraphicsUnit.Pixel, null);
				}
				return bitmap32bppPArgb;
			}
		}


		/// <summary>
		/// Kept out of line so that, if the three-argument overload is unavailable, the
		/// MissingMethodException arises when this method is compiled on its call. FromStreamFast
		/// can then catch it, and since nothing has been read yet, the stream is untouched for the
		/// fallback.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Image _FromStreamFast(Stream stream)
		{
			// The flags are true for embedded colour management and false for image-data
			// validation.
			return Image.FromStream(stream, true, false);
		}

		public static Image FromStreamFast(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");

			try
			{
				return _FromStreamFast(stream);
			}
			catch (MissingMethodException ex)
			{
				ErrorReportingLogger.ReportNonfatalException(ex);
				// The exception is reported as non-fatal, and the image is then loaded with the
				// default overload.
				return Image.FromStream(stream);
			}
		}


		private const int WaveBitmapWidth = 96;
		private const int WaveBitmapHeight = 3;

		private static readonly IntPtr WaveBrush;
		private static readonly IntPtr WaveBitmap;

		static ImageUtility()
		{
			NativeMethods.MonochromeDIB8x8 dib = new NativeMethods.MonochromeDIB8x8(
				0x00, 0x00, 0x00, 0x00,
				0x00, 0x22, 0x55, 0x88);
			WaveBrush = NativeMethods.CreateDIBPatternBrushPt(ref dib, 
				(uint)NativeMethods.DIB.RGBColors);
			WaveBitmap = NativeMethods.CreateBitmap(WaveBitmapWidth, WaveBitmapHeight, 1, 1,
				new byte[] {
					0x88, 0x88, 0x88, 0x88, 0x88, 0x88, 0x88, 0x88, 0x88, 0x88, 0x88, 0x88, 
					0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 
					0x22, 0x22, 0x22, 0x22, 0x22, 0x22, 0x22, 0x22, 0x22, 0x22, 0x22, 0x22});
		}

		public static void DrawWaveLine(Graphics g, float left, float lineTop, float width, Color color)
		{
			if (g == null)
				throw new ArgumentNullException("g");
			// This also returns for NaN widths, since NaN > 0 is false.
			if (!(width > 0))
				return;

			IntPtr hdcScreen = g.GetHdc();
			int oldBkColor = NativeMethods.GetBkColor(new HandleRef(g, hdcScreen));
			IntPtr hdcBitmap = NativeMethods.CreateCompatibleDC(new HandleRef(g, hdcScreen));
			IntPtr oldSelectedObject0 = NativeMethods.SelectObject(new HandleRef(null, hdcBitmap), 
				new HandleRef(null, ImageUtility.WaveBitmap));
			try
			{
				NativeMethods.SetTextColor(new HandleRef(g, hdcScreen),
					ColorTranslator.ToWin32(Color.Black));
				if (color != Color.Transparent)
				{
					NativeMethods.SetBkMode(new HandleRef(g, hdcScreen),
						(int)NativeMethods.BkMode.OPAQUE);
					NativeMethods.SetBkColor(new HandleRef(g, hdcScreen),
						ColorTranslator.ToWin32(color));
				}
				else
				{
					NativeMethods.SetBkMode(new HandleRef(g, hdcScreen), 
						(int)NativeMethods.BkMode.TRANSPARENT);
				}

				// The wave occupies the three pixel rows directly above lineTop.
				int top = (int)lineTop - WaveBitmapHeight;
				int x = (int)left;
				int x2 = (int)(left + width);
				int cx = x2 - x;

				IntPtr oldSelectedObject1 = NativeMethods.SelectObject(new HandleRef(g, hdcScreen),
					new HandleRef(null, ImageUtility.WaveBrush));
				NativeMethods.SetBrushOrgEx(new HandleRef(g, hdcScreen), 0, top, IntPtr.Zero);
				// Copies are done in chunks of 88 columns. The source offset x % 8 is at most 7,
				// so each chunk reads up to column 95, inside the 96-wide bitmap. The final copy
				// takes whatever remains.
				while (cx > 2*44)
				{
					NativeMethods.BitBlt(new HandleRef(g, hdcScreen),
						x, top, 2*44, WaveBitmapHeight, 
						new HandleRef(null, hdcBitmap), x % 8, 0,
						0x00EC02E8);
					x += 2*44;
					cx -= 2*44;
				}
				NativeMethods.BitBlt(new HandleRef(g, hdcScreen), 
					x, top, cx, WaveBitmapHeight, 
					new HandleRef(null, hdcBitmap), x % 8, 0,
					0x00EC02E8);
			}
			finally
			{
				// Cleanup runs even if a GDI call throws: the memory DC gets its original bitmap
				// back and is deleted, and the HDC is released so the Graphics can be used again.
				NativeMethods.SelectObject(new HandleRef(null, hdcBitmap), 
					new HandleRef(null, oldSelectedObject0));
				NativeMethods.DeleteDC(new HandleRef(null, hdcBitmap));
				NativeMethods.SetBkMode(new HandleRef(g, hdcScreen), oldBkColor);

				g.ReleaseHdc(hdcScreen);
			}
		}


		public static Bitmap CloneBitmapAs32bppPArgb(Bitmap sourceBitmap)
		{
			using (sourceBitmap)
			{
				Size bitmapSize = sourceBitmap.Size;
				Bitmap bitmap32bppPArgb = new Bitmap(bitmapSize.Width, bitmapSize.Height, 
					PixelFormat.Format32bppPArgb);
				using (Graphics g = Graphics.FromImage(bitmap32bppPArgb))
				{
					g.Clear(Color.Transparent);
					Rectangle bounds = new Rectangle(0, 0, bitmapSize.Width, bitmapSize.Height);
					g.DrawImage(sourceBitmap, bounds, 
						0, 0, bitmapSize.Width, bitmapSize.Height, 
						GraphicsUnit.Pixel, null);
				}
				return bitmap32bppPArgb;
			}
		}
	}
}
