using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Image helpers that return new 32-bit ARGB bitmaps, leaving the source as it is.
	/// </summary>
	public static class XImageUtility
	{
		/// <summary>
		/// Returns a copy of <paramref name="image"/> scaled to the given size with bilinear
		/// filtering.
		/// </summary>
		public static Bitmap ResizeImage(Bitmap image, int width, int height)
		{
			return ResizeImage(image, width, height, false);
		}

		/// <summary>
		/// Returns a copy of <paramref name="image"/> scaled to the given size; with
		/// <paramref name="highQuality"/> it is filtered bicubically, as height maps need it.
		/// The edges are not blended with transparent pixels outside the image.
		/// </summary>
		public static Bitmap ResizeImage(Bitmap image, int width, int height, bool highQuality)
		{
			if (image == null)
				throw new ArgumentNullException("image");
			if (width <= 0)
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			if (height <= 0)
				throw new ArgumentOutOfRangeException("height", height, string.Empty);

			Bitmap result = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(result))
			using (ImageAttributes attributes = new ImageAttributes())
			{
				g.InterpolationMode = highQuality ? InterpolationMode.HighQualityBicubic : InterpolationMode.Bilinear;
				g.PixelOffsetMode = PixelOffsetMode.Half;
				g.CompositingMode = CompositingMode.SourceCopy;
				// Tiling the source makes the filter read edge pixels instead of nothing.
				attributes.SetWrapMode(WrapMode.TileFlipXY);
				g.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
			}
			return result;
		}

		/// <summary>
		/// Returns a copy of <paramref name="image"/> blurred with a Gaussian kernel reaching
		/// <paramref name="radius"/> pixels to each side (standard deviation radius / 2). Pixels
		/// beyond the edges count as copies of the edge pixels.
		/// </summary>
		public static Bitmap GaussianBlur(Bitmap image, int radius)
		{
			if (image == null)
				throw new ArgumentNullException("image");
			if (radius < 0)
				throw new ArgumentOutOfRangeException("radius", radius, string.Empty);

			int width = image.Width;
			int height = image.Height;
			Bitmap result = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(result))
			{
				g.CompositingMode = CompositingMode.SourceCopy;
				g.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
			}
			if (radius == 0)
				return result;

			double[] kernel = new double[2 * radius + 1];
			double sigma = radius / 2.0;
			double sum = 0.0;
			for (int i = -radius; i <= radius; i++)
			{
				kernel[i + radius] = Math.Exp(-(i * i) / (2.0 * sigma * sigma));
				sum += kernel[i + radius];
			}
			for (int i = 0; i < kernel.Length; i++)
				kernel[i] /= sum;

			Rectangle bounds = new Rectangle(0, 0, width, height);
			BitmapData data = result.LockBits(bounds, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			try
			{
				int[] pixels = new int[width * height];
				for (int y = 0; y < height; y++)
					Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), pixels, y * width, width);

				// The kernel is separable: a horizontal pass, then a vertical one.
				int[] temp = new int[pixels.Length];
				Convolve(pixels, temp, width, height, kernel, true);
				Convolve(temp, pixels, width, height, kernel, false);

				for (int y = 0; y < height; y++)
					Marshal.Copy(pixels, y * width, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), width);
			}
			finally
			{
				result.UnlockBits(data);
			}
			return result;
		}

		private static void Convolve(int[] source, int[] target, int width, int height, double[] kernel, bool horizontal)
		{
			int radius = kernel.Length / 2;
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					double a = 0, r = 0, g = 0, b = 0;
					for (int k = -radius; k <= radius; k++)
					{
						int sx = horizontal ? Math.Min(width - 1, Math.Max(0, x + k)) : x;
						int sy = horizontal ? y : Math.Min(height - 1, Math.Max(0, y + k));
						int argb = source[sy * width + sx];
						double w = kernel[k + radius];
						a += w * ((argb >> 24) & 0xFF);
						r += w * ((argb >> 16) & 0xFF);
						g += w * ((argb >> 8) & 0xFF);
						b += w * (argb & 0xFF);
					}
					target[y * width + x] = (ToByte(a) << 24) | (ToByte(r) << 16) | (ToByte(g) << 8) | ToByte(b);
				}
			}
		}

		private static int ToByte(double value)
		{
			int result = (int)Math.Round(value);
			return result < 0 ? 0 : (result > 255 ? 255 : result);
		}
	}
}
