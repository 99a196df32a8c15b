using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Creates colour cursors from bitmaps. On Windows the cursor is made by user32 and must be
	/// released by <see cref="DestroyCursor"/>; elsewhere it is loaded from a cursor file built
	/// in memory.
	/// </summary>
	public static class XCursorUtility
	{
		#region Win32

		[StructLayout(LayoutKind.Sequential)]
		private struct ICONINFO
		{
			public bool fIcon;
			public int xHotspot;
			public int yHotspot;
			public IntPtr hbmMask;
			public IntPtr hbmColor;
		}

		[DllImport(MELMEREN.Win32.DllImport.User32, SetLastError = true)]
		private static extern bool GetIconInfo(IntPtr hIcon, out ICONINFO iconInfo);

		[DllImport(MELMEREN.Win32.DllImport.User32, SetLastError = true)]
		private static extern IntPtr CreateIconIndirect(ref ICONINFO iconInfo);

		[DllImport(MELMEREN.Win32.DllImport.User32)]
		private static extern bool DestroyIcon(IntPtr hIcon);

		[DllImport(MELMEREN.Win32.DllImport.User32, EntryPoint = "DestroyCursor")]
		private static extern bool DestroyCursorHandle(IntPtr hCursor);

		[DllImport(MELMEREN.Win32.DllImport.Gdi32)]
		private static extern bool DeleteObject(IntPtr hObject);

		private static readonly bool hasUser32 = Environment.OSVersion.Platform == PlatformID.Win32NT;

		#endregion

		// Hot spots of the cursors made here: Mono's Cursor.HotSpot does not report the hot spot
		// of a cursor loaded from a file.
		private static readonly ConditionalWeakTable<Cursor, object> hotSpots = new ConditionalWeakTable<Cursor, object>();

		/// <summary>
		/// The hot spot of <paramref name="cursor"/>: the point of the cursor image that marks the
		/// mouse position, measured from its top left corner.
		/// </summary>
		public static Size GetCursorHotspot(Cursor cursor)
		{
			if (cursor == null)
				throw new ArgumentNullException("cursor");
			object hotSpot;
			if (hotSpots.TryGetValue(cursor, out hotSpot))
				return (Size)hotSpot;
			return new Size(cursor.HotSpot);
		}

		/// <summary>
		/// Creates a cursor showing <paramref name="bitmap"/>, with its alpha channel, whose hot
		/// spot is the given pixel.
		/// </summary>
		[CLSCompliant(false)]
		public static Cursor CreateCursorFromBitmap(Bitmap bitmap, uint hotSpotX, uint hotSpotY)
		{
			if (bitmap == null)
				throw new ArgumentNullException("bitmap");
			if (hotSpotX >= bitmap.Width)
				throw new ArgumentOutOfRangeException("hotSpotX", hotSpotX, string.Empty);
			if (hotSpotY >= bitmap.Height)
				throw new ArgumentOutOfRangeException("hotSpotY", hotSpotY, string.Empty);
			Cursor cursor;
			if (hasUser32)
			{
				cursor = CreateNativeCursor(bitmap, (int)hotSpotX, (int)hotSpotY);
			}
			else
			{
				using (MemoryStream stream = new MemoryStream())
				{
					WriteCursorFile(stream, bitmap, (int)hotSpotX, (int)hotSpotY);
					stream.Position = 0;
					cursor = new Cursor(stream);
				}
			}
			hotSpots.Add(cursor, new Size((int)hotSpotX, (int)hotSpotY));
			return cursor;
		}

		/// <summary>
		/// Releases a cursor made by <see cref="CreateCursorFromBitmap"/>.
		/// </summary>
		public static void DestroyCursor(Cursor cursor)
		{
			if (cursor == null)
				throw new ArgumentNullException("cursor");
			// A cursor made from a handle does not own it, so the handle is destroyed here.
			if (hasUser32 && cursor.Handle != IntPtr.Zero)
				DestroyCursorHandle(cursor.Handle);
			cursor.Dispose();
		}

		private static Cursor CreateNativeCursor(Bitmap bitmap, int hotSpotX, int hotSpotY)
		{
			IntPtr icon = bitmap.GetHicon();
			try
			{
				ICONINFO info;
				if (!GetIconInfo(icon, out info))
					throw new Win32Exception();
				try
				{
					info.fIcon = false;
					info.xHotspot = hotSpotX;
					info.yHotspot = hotSpotY;
					IntPtr handle = CreateIconIndirect(ref info);
					if (handle == IntPtr.Zero)
						throw new Win32Exception();
					return new Cursor(handle);
				}
				finally
				{
					DeleteObject(info.hbmMask);
					DeleteObject(info.hbmColor);
				}
			}
			finally
			{
				DestroyIcon(icon);
			}
		}

		/// <summary>
		/// Writes a cursor file (.cur) with one 32-bit image of <paramref name="bitmap"/>; fully
		/// transparent pixels are also transparent in the AND mask.
		/// </summary>
		private static void WriteCursorFile(Stream stream, Bitmap bitmap, int hotSpotX, int hotSpotY)
		{
			int width = bitmap.Width;
			int height = bitmap.Height;
			int maskStride = ((width + 31) / 32) * 4;
			int imageSize = 40 + width * height * 4 + maskStride * height;

			BinaryWriter writer = new BinaryWriter(stream);
			// File header: reserved, type 2 (cursor), one image.
			writer.Write((short)0);
			writer.Write((short)2);
			writer.Write((short)1);
			// Directory entry; 0 stands for 256 pixels.
			writer.Write((byte)(width >= 256 ? 0 : width));
			writer.Write((byte)(height >= 256 ? 0 : height));
			writer.Write((byte)0);
			writer.Write((byte)0);
			writer.Write((short)hotSpotX);
			writer.Write((short)hotSpotY);
			writer.Write(imageSize);
			writer.Write(6 + 16);
			// Bitmap header; the height counts the colour image and the mask.
			writer.Write(40);
			writer.Write(width);
			writer.Write(height * 2);
			writer.Write((short)1);
			writer.Write((short)32);
			writer.Write(0);
			writer.Write(width * height * 4 + maskStride * height);
			writer.Write(0);
			writer.Write(0);
			writer.Write(0);
			writer.Write(0);

			byte[] mask = new byte[maskStride * height];
			using (Bitmap argb = new Bitmap(width, height, PixelFormat.Format32bppArgb))
			{
				using (Graphics g = Graphics.FromImage(argb))
				{
					g.DrawImage(bitmap, new Rectangle(0, 0, width, height));
				}
				// Rows are stored bottom up.
				for (int y = height - 1; y >= 0; y--)
				{
					int row = height - 1 - y;
					for (int x = 0; x < width; x++)
					{
						Color c = argb.GetPixel(x, y);
						writer.Write(c.B);
						writer.Write(c.G);
						writer.Write(c.R);
						writer.Write(c.A);
						if (c.A == 0)
							mask[row * maskStride + x / 8] |= (byte)(0x80 >> (x % 8));
					}
				}
			}
			writer.Write(mask);
			writer.Flush();
		}
	}
}
