using System;

namespace MELMEREN.XImaging
{
	/// <summary>
	/// One chunk of a PNG file as <see cref="XPngFile"/> reads and writes it: where it starts in
	/// the file, its length, four-character type, data and CRC.
	/// </summary>
	public struct XPngFileChunk
	{
		/// <summary>Position of the chunk's length field in the file (0 for streams that cannot seek).</summary>
		public long FileOffset;
		/// <summary>Number of data bytes.</summary>
		public uint Length;
		/// <summary>The chunk type, its four ASCII characters read big-endian (for example IHDR).</summary>
		public uint Type;
		/// <summary>The data; null when it was skipped or not read yet.</summary>
		public byte[] Data;
		/// <summary>CRC-32 of the type and data.</summary>
		public uint XCrc;
	}
}
