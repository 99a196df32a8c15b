// Stands in for Managed DirectX: the D3DX font and sprite. Text is measured with System.Drawing;
// nothing is drawn.
using System;
using System.Drawing;

namespace Microsoft.DirectX.Direct3D
{
	/// <summary>Describes a font.</summary>
	public struct FontDescription
	{
		public int Height;
	}

	/// <summary>A font of a device. It measures text like GDI+ and draws nothing.</summary>
	public class Font : IDisposable
	{
		Device device;
		System.Drawing.Font font;
		bool disposed;
		static int nextPointer;
		IntPtr pointer = new IntPtr(System.Threading.Interlocked.Increment(ref nextPointer));

		public Font(Device device, System.Drawing.Font font)
		{
			this.device = device;
			this.font = (System.Drawing.Font)font.Clone();
		}

		public Device Device
		{
			get { return device; }
		}

		public bool Disposed
		{
			get { return disposed; }
		}

		/// <summary>A non-zero handle while the font lives, zero once it is disposed.</summary>
		public IntPtr UnmanagedComPointer
		{
			get { return disposed ? IntPtr.Zero : pointer; }
		}

		/// <summary>The font's height in pixels.</summary>
		public FontDescription Description
		{
			get
			{
				FontDescription d = new FontDescription();
				d.Height = font.Height;
				return d;
			}
		}

		/// <summary>The rectangle the text takes from the origin: lines are split at line breaks (each line in one row with <see cref="DrawTextFormat.SingleLine"/>), tabs expand with <see cref="DrawTextFormat.ExpandTabs"/>.</summary>
		public Rectangle MeasureString(Sprite sprite, string text, DrawTextFormat format, Color color)
		{
			if (string.IsNullOrEmpty(text))
				return Rectangle.Empty;
			if ((format & DrawTextFormat.ExpandTabs) != 0)
				text = text.Replace("\t", "        ");
			if ((format & DrawTextFormat.SingleLine) != 0)
				text = text.Replace("\r", "").Replace("\n", "");
			using (Bitmap b = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(b))
			using (StringFormat f = (StringFormat)StringFormat.GenericTypographic.Clone())
			{
				f.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
				SizeF size = g.MeasureString(text, font, new PointF(0, 0), f);
				return new Rectangle(0, 0, (int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
			}
		}

		/// <summary>Draws nothing; returns the height of the text as it would be drawn.</summary>
		public int DrawText(Sprite sprite, string text, Rectangle rect, DrawTextFormat format, Color color)
		{
			return MeasureString(sprite, text, format, color).Height;
		}

		public void Dispose()
		{
			if (!disposed)
			{
				disposed = true;
				font.Dispose();
			}
		}
	}

	/// <summary>A sprite batch of a device: keeps its transform and draws nothing.</summary>
	public class Sprite : IDisposable
	{
		bool disposed;

		public Sprite(Device device)
		{
			Transform = Matrix.Identity;
		}

		public Matrix Transform { get; set; }

		public bool Disposed
		{
			get { return disposed; }
		}

		public void Draw2D(Texture srcTexture, Rectangle srcRectangle, SizeF destinationSize, PointF position, Color color)
		{
		}

		public void Dispose()
		{
			disposed = true;
		}
	}
}
