using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Image helpers that return new 32-bit ARGB bitmaps, leaving the source as it is. The
	/// filtering is done here rather than by GDI+, so that pixels beyond the edges count as
	/// copies of the edge pixels on every platform instead of as transparent.
	/// </summary>
	public static class XImageUtility
	{
		#region Resizing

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
		/// <paramref name="highQuality"/> it is filtered bicubically, as height maps need it,
		/// otherwise bilinearly. When shrinking, the filter widens so that every source pixel
		/// counts.
		/// </summary>
		public static Bitmap ResizeImage(Bitmap image, int width, int height, bool highQuality)
		{
			if (image == null)
				throw new ArgumentNullException("image");
			if (width <= 0)
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			if (height <= 0)
				throw new ArgumentOutOfRangeException("height", height, string.Empty);

			int sourceWidth = image.Width;
			int sourceHeight = image.Height;
			int[] pixels = ReadPixels(image);
			Kernel kernel = highQuality ? new Kernel(CatmullRom) : new Kernel(Triangle);
			double support = highQuality ? 2.0 : 1.0;
			int[] rows = Resample(pixels, sourceWidth, sourceHeight, width, true, kernel, support);
			int[] result = Resample(rows, width, sourceHeight, height, false, kernel, support);
			return WritePixels(result, width, height);
		}

		private delegate double Kernel(double x);

		private static double Triangle(double x)
		{
			x = Math.Abs(x);
			return x < 1.0 ? 1.0 - x : 0.0;
		}

		private static double CatmullRom(double x)
		{
			x = Math.Abs(x);
			if (x < 1.0)
				return (1.5 * x - 2.5) * x * x + 1.0;
			if (x < 2.0)
				return ((-0.5 * x + 2.5) * x - 4.0) * x + 2.0;
			return 0.0;
		}

		/// <summary>
		/// Resamples the rows (<paramref name="horizontal"/>) or the columns of an image of
		/// <paramref name="width"/> x <paramref name="height"/> pixels to
		/// <paramref name="newLength"/> pixels.
		/// </summary>
		private static int[] Resample(int[] source, int width, int height, int newLength, bool horizontal, Kernel kernel, double support)
		{
			int length = horizontal ? width : height;
			int lines = horizontal ? height : width;
			int newWidth = horizontal ? newLength : width;
			int[] target = new int[newWidth * (horizontal ? height : newLength)];
			double scale = (double)length / newLength;
			double filterScale = Math.Max(1.0, scale);
			double radius = support * filterScale;

			for (int o = 0; o < newLength; o++)
			{
				double center = (o + 0.5) * scale - 0.5;
				int first = (int)Math.Ceiling(center - radius);
				int last = (int)Math.Floor(center + radius);
				double[] weights = new double[last - first + 1];
				double sum = 0.0;
				for (int i = first; i <= last; i++)
				{
					weights[i - first] = kernel((i - center) / filterScale);
					sum += weights[i - first];
				}
				for (int line = 0; line < lines; line++)
				{
					double a = 0, r = 0, g = 0, b = 0;
					for (int i = first; i <= last; i++)
					{
						int s = Math.Min(length - 1, Math.Max(0, i));
						int argb = horizontal ? source[line * width + s] : source[s * width + line];
						double w = weights[i - first];
						a += w * ((argb >> 24) & 0xFF);
						r += w * ((argb >> 16) & 0xFF);
						g += w * ((argb >> 8) & 0xFF);
						b += w * (argb & 0xFF);
					}
					int index = horizontal ? line * newWidth + o : o * newWidth + line;
					target[index] = ToArgb(a / sum, r / sum, g / sum, b / sum);
				}
			}
			return target;
		}

		#endregion

		#region Blurring

		/// <summary>
		/// Returns a copy of <paramref name="image"/> blurred with a Gaussian kernel reaching
		/// <paramref name="radius"/> pixels to each side (standard deviation radius / 2).
		/// </summary>
		public static Bitmap GaussianBlur(Bitmap image, int radius)
		{
			if (image == null)
				throw new ArgumentNullException("image");
			if (radius < 0)
				throw new ArgumentOutOfRangeException("radius", radius, string.Empty);

			int width = image.Width;
			int height = image.Height;
			int[] pixels = ReadPixels(image);
			if (radius > 0)
			{
				double sigma = radius / 2.0;
				Kernel gauss = delegate(double x) { return Math.Exp(-(x * x) / (2.0 * sigma * sigma)); };
				// Resampling to the same size with the kernel is a convolution; it is separable,
				// so rows and columns are done one after the other.
				pixels = Resample(pixels, width, height, width, true, gauss, radius);
				pixels = Resample(pixels, width, height, height, false, gauss, radius);
			}
			return WritePixels(pixels, width, height);
		}

		#endregion

		#region Pixels

		private static int[] ReadPixels(Bitmap image)
		{
			int width = image.Width;
			int height = image.Height;
			int[] pixels = new int[width * height];
			BitmapData data = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			try
			{
				for (int y = 0; y < height; y++)
					Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), pixels, y * width, width);
			}
			finally
			{
				image.UnlockBits(data);
			}
			return pixels;
		}

		private static Bitmap WritePixels(int[] pixels, int width, int height)
		{
			Bitmap result = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			BitmapData data = result.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			try
			{
				for (int y = 0; y < height; y++)
					Marshal.Copy(pixels, y * width, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), width);
			}
			finally
			{
				result.UnlockBits(data);
			}
			return result;
		}

		private static int ToArgb(double a, double r, double g, double b)
		{
			return (ToByte(a) << 24) | (ToByte(r) << 16) | (ToByte(g) << 8) | ToByte(b);
		}

		private static int ToByte(double value)
		{
			int result = (int)Math.Round(value);
			return result < 0 ? 0 : (result > 255 ? 255 : result);
		}

		#endregion
	}
}
