using System;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Computes the CRC-32 checksum (polynomial 0x04C11DB7, reflected, as used by PNG, ZIP and
	/// Ethernet) of the data put into it piece by piece.
	/// </summary>
	public class XCrc32
	{
		private static readonly uint[] table = CreateTable();

		private uint crc = 0xFFFFFFFF;

		private static uint[] CreateTable()
		{
			uint[] result = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
				{
					c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				}
				result[n] = c;
			}
			return result;
		}

		/// <summary>
		/// The checksum of all data put so far.
		/// </summary>
		[CLSCompliant(false)]
		public uint Value
		{
			get { return crc ^ 0xFFFFFFFF; }
		}

		/// <summary>
		/// Adds <paramref name="count"/> bytes of <paramref name="buffer"/> starting at
		/// <paramref name="offset"/>.
		/// </summary>
		public void Put(byte[] buffer, int offset, int count)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			if (offset < 0 || count < 0 || offset > buffer.Length - count)
				throw new ArgumentOutOfRangeException("count", count, string.Empty);
			uint c = crc;
			for (int i = offset, end = offset + count; i < end; i++)
			{
				c = table[(c ^ buffer[i]) & 0xFF] ^ (c >> 8);
			}
			crc = c;
		}

		/// <summary>
		/// Adds <paramref name="count"/> bytes of <paramref name="buffer"/> starting at
		/// <paramref name="offset"/>.
		/// </summary>
		[CLSCompliant(false)]
		public void Put(byte[] buffer, int offset, uint count)
		{
			if (count > int.MaxValue)
				throw new ArgumentOutOfRangeException("count", count, string.Empty);
			Put(buffer, offset, (int)count);
		}

		/// <summary>
		/// Adds the four bytes of <paramref name="value"/> in the given byte order.
		/// </summary>
		[CLSCompliant(false)]
		public void Put(uint value, XByteOrder byteOrder)
		{
			byte[] bytes = new byte[4];
			XConvert.ToByteArray(value, bytes, 0, byteOrder);
			Put(bytes, 0, 4);
		}
	}
}
