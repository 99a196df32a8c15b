using System;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Converts integers to and from bytes in an explicit byte order, whatever the byte order of
	/// the machine.
	/// </summary>
	public static class XConvert
	{
		/// <summary>
		/// Reads a 32-bit unsigned integer from four bytes of <paramref name="buffer"/> starting
		/// at <paramref name="offset"/>.
		/// </summary>
		[CLSCompliant(false)]
		public static uint ToUInt32(byte[] buffer, int offset, XByteOrder byteOrder)
		{
			CheckRange(buffer, offset, 4);
			if (byteOrder == XByteOrder.BigEndian)
			{
				return ((uint)buffer[offset] << 24) | ((uint)buffer[offset + 1] << 16) |
					((uint)buffer[offset + 2] << 8) | buffer[offset + 3];
			}
			return ((uint)buffer[offset + 3] << 24) | ((uint)buffer[offset + 2] << 16) |
				((uint)buffer[offset + 1] << 8) | buffer[offset];
		}

		/// <summary>
		/// Writes <paramref name="value"/> as four bytes into <paramref name="buffer"/> starting
		/// at <paramref name="offset"/>.
		/// </summary>
		[CLSCompliant(false)]
		public static void ToByteArray(uint value, byte[] buffer, int offset, XByteOrder byteOrder)
		{
			CheckRange(buffer, offset, 4);
			for (int i = 0; i < 4; i++)
			{
				// i counts bytes from the least significant one.
				int index = byteOrder == XByteOrder.BigEndian ? offset + 3 - i : offset + i;
				buffer[index] = (byte)(value >> (8 * i));
			}
		}

		private static void CheckRange(byte[] buffer, int offset, int count)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			if (offset < 0 || offset > buffer.Length - count)
				throw new ArgumentOutOfRangeException("offset", offset, string.Empty);
		}
	}
}
