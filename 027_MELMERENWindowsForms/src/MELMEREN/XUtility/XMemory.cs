using System;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Copies and compares raw memory blocks, such as locked bitmap bits and graphics buffers.
	/// </summary>
	public static class XMemory
	{
		/// <summary>
		/// Copies <paramref name="count"/> bytes from <paramref name="source"/> to
		/// <paramref name="destination"/>. Overlapping blocks are copied correctly.
		/// </summary>
		public static unsafe void Copy(IntPtr destination, IntPtr source, int count)
		{
			if (count < 0)
				throw new ArgumentOutOfRangeException("count", count, string.Empty);
			if (count == 0)
				return;
			if (destination == IntPtr.Zero)
				throw new ArgumentNullException("destination");
			if (source == IntPtr.Zero)
				throw new ArgumentNullException("source");
			Buffer.MemoryCopy((void*)source, (void*)destination, count, count);
		}

		/// <summary>
		/// Copies <paramref name="rows"/> rows of <paramref name="rowLength"/> bytes between two
		/// images whose rows start <paramref name="destinationStride"/> and
		/// <paramref name="sourceStride"/> bytes apart.
		/// </summary>
		public static void StrideCopy(IntPtr destination, int destinationStride, IntPtr source, int sourceStride, int rowLength, int rows)
		{
			if (rows < 0)
				throw new ArgumentOutOfRangeException("rows", rows, string.Empty);
			for (int i = 0; i < rows; i++)
			{
				Copy(new IntPtr(destination.ToInt64() + (long)i * destinationStride),
					new IntPtr(source.ToInt64() + (long)i * sourceStride), rowLength);
			}
		}

		/// <summary>
		/// Compares two byte arrays like the C function memcmp: the result is the difference of
		/// the first differing bytes, or of the lengths when one array starts the other.
		/// </summary>
		public static int Compare(byte[] a, byte[] b)
		{
			if (a == null)
				throw new ArgumentNullException("a");
			if (b == null)
				throw new ArgumentNullException("b");
			int length = Math.Min(a.Length, b.Length);
			for (int i = 0; i < length; i++)
			{
				if (a[i] != b[i])
					return a[i] - b[i];
			}
			return a.Length - b.Length;
		}
	}
}
