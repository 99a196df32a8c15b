using System;
using System.IO;
using System.Globalization;
using System.ComponentModel;
using MELMEREN.XUtility;
using RENSANIA;

namespace MELMEREN.XImaging
{
	/// <summary>
	/// This is the low-level interface to PNG files. See the PNG specification for more information about chunks.
	/// </summary>
	/// <remarks>
	/// The internal data structure of a PNG file is extremely simple. 
	/// </remarks>
	/// <seealso cref="http://www.libpng.org/pub/png/spec/"/>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public class XPngFile : XDisposableObject
	{
		/// <summary>
		/// The PNG header that is present in the first 8 bytes of every PNG file
		/// </summary>
		public static readonly byte[] PNGHeader = 
			new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 };

		/// <summary>
		/// Every read and write goes through this stream at its current position, so callers must
		/// keep chunk calls in file order.
		/// </summary>
		internal Stream stream;

		/// <summary>
		/// Constructs a new <see cref="XPngFile"/> with the specified <see cref="Stream"/> as its core and verfies the stream is valid with the <see cref="PNGHeader"/>
		/// </summary>
		/// <param name="stream">The stream to act as this file's core.</param>
		/// <exception cref="ArgumentNullException">The specified <see cref="Stream"/> was <b>null</b>.</exception>
		/// <exception cref="IOException">The specified stream is an invalid PNG file handle due to incorrect header contents similiar to the <see cref="PNGHeader"/></exception>
		public XPngFile(Stream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			this.stream = stream;

			// The signature must be read before any chunk call, since the constructor leaves the
			// stream just past it and all chunk reads assume that position.
			byte[] data = new byte[PNGHeader.Length];
			int bytes = this.stream.Read(data, 0, data.Length);

			// A short read counts as a bad header, so an empty or truncated stream fails here
			// instead of at the first chunk.
			if ((bytes < data.Length) || (XMemory.Compare(data, PNGHeader) != 0))
			{
				throw new IOException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XPngFile.NotPngHeader"));
			}
		}

		/// <summary>
		/// Sets the <see cref="Stream.Position"/> of this <see cref="XPngFile"/> to the specified offset from the start of the file. This is similiar to C++ file "Seek" operations.
		/// When seeking with this method, the absolute offset of the file is returned by the method upon completion. 
		/// </summary>
		/// <param name="offset">The new offset to seek to</param>
		/// <returns>The absolute offset that has been sought</returns>
		public long Seek(long offset)
		{
			return this.stream.Seek(offset, SeekOrigin.Begin);
		}

		/// <summary>
		/// Removes all data past the current <see cref="Stream.Position"/> from this <see cref="XPngFile"/>.
		/// This is only supported if the <see cref="XPngFile"/> provides a write operation.
		/// </summary>
		public void Truncate()
		{
			this.stream.SetLength(this.stream.Position);
		}
		
		/// <summary>
		/// Closes the underlying stream, preventing any further reading or writing to this <see cref="XPngFile"/>.
		/// </summary>
		public void Close()
		{
			this.stream.Close();
		}

		/// <summary>
		/// Reads a chunk header from the PNG file into the specified <c>chunk</c> structure.
		/// </summary>
		/// <param name="chunk">Populated with information about the next chunk in the file</param>
		/// <returns>True, unless no chunk was readable from the file</returns>
		/// <exception cref="EndOfStreamException">The file ended prematurely while reading chunk length</exception>
		/// <exception cref="IOException">A chunk was read, but it's length was invalid according to PNG specifications, for example, too long.</exception>
		public bool ReadChunkHeader(out XPngFileChunk chunk)
		{
			chunk = new XPngFileChunk();

			byte[] chunkHeader = new byte[8];

			int bytes = 0;
			// A non-seekable stream has no usable position, so such chunks report a file offset of
			// zero.
			long offset = this.stream.CanSeek ? this.stream.Position : 0;

			bytes = this.stream.Read(chunkHeader, 0, 8);
			
			// Zero bytes at a chunk boundary is a clean end of file; a partial header is a
			// truncated file and throws instead.
			if (bytes == 0) //Terminator chunk
			{
				return false;
			}
			else if (bytes < 8)
			{
				throw new EndOfStreamException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XPngFile.ChunkLengthError"));
			}

			// The length and type fields are big-endian, as the PNG format requires for all
			// multi-byte integers.
			uint length = XConvert.ToUInt32(chunkHeader, 0, XByteOrder.BigEndian);
			uint type = XConvert.ToUInt32(chunkHeader, 4, XByteOrder.BigEndian);

			// PNG limits chunk lengths to 2^31 - 1. This check also keeps the later cast of the
			// length to int from going negative.
			if (length >= 0x80000000) //As per specification, larger byte lengths are invalid
			{
				throw new IOException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XPngFile.ChunkLengthLong"));
			}

			chunk.FileOffset = offset;
			chunk.Length = length;
			// The CRC is stored only after the data and checksum are read, so a chunk from this
			// method alone has none.
			chunk.Type = type;

			//Wait to set chunk CRC until data is actually read

			return true;
		}

		/// <summary>
		/// Reads chunk data after an appropriate call to <see cref="ReadChunkHeader"/> on the specified <c>chunk</c> structure.
		/// On method completion, the chunk's data has been populated.
		/// </summary>
		/// <param name="chunk">The chunk to read data for, populated from <see cref="ReadChunkHeader"/></param>
		/// <exception cref="EndOfStreamException">The file ended prematurely while reading chunk data</exception>
		/// <exception cref="IOException">The CRC present in the file does not match the one calculated in this method.</exception>
		public void ReadChunkData(ref XPngFileChunk chunk)
		{
			// Only the first four bytes of this buffer are used.
			byte[] chunkCrcHeader = new byte[8];

			int bytes = 0;
			int length = (int)chunk.Length;

			byte[] data;

			if (this.stream.CanSeek)
			{
				// On a seekable stream a declared length that runs past the end is rejected before
				// allocating, so a corrupt length of up to 2 GB never allocates its full size.
				if (length > this.stream.Length - this.stream.Position)
				{
					throw new EndOfStreamException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XPngFile.ChunkDataError"));
				}

				data = new byte[length];
				bytes = this.stream.Read(data, 0, length);
			}
			else
			{
				// On a non-seekable stream the true size is unknown, so data is gathered in 4 KB
				// blocks and grows only as far as the stream delivers.
				using (MemoryStream buffer = new MemoryStream())
				{
					byte[] block = new byte[4096];
					int remaining = length;

					while (remaining > 0)
					{
						int read = this.stream.Read(block, 0, Math.Min(block.Length, remaining));

						if (read <= 0)
						{
							// A zero read means the stream ended early; the short buffer is caught
							// by the length check below.
							break;
						}

						buffer.Write(block, 0, read);
						remaining -= read;
					}

					data = buffer.ToArray();
				}

				bytes = data.Length;
			}

			if (bytes < length)
			{
				throw new EndOfStreamException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XPngFile.ChunkDataError"));
			}
			
			bytes = this.stream.Read(chunkCrcHeader, 0, 4);

			if (bytes < 4)
			{
				throw new EndOfStreamException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XPngFile.ChunkCrcError"));
			}	
			
			uint crc = XConvert.ToUInt32(chunkCrcHeader, 0, XByteOrder.BigEndian);

			// The checksum covers the type and the data but not the length field. For example, a
			// 13-byte chunk is checked over 4 + 13 = 17 bytes.
			XCrc32 calculator = new XCrc32();
			calculator.Put(chunk.Type, XByteOrder.BigEndian);
			calculator.Put(data, 0, length);

			if (calculator.Value != crc)
			{
				throw new IOException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XPngFile.ChunkCrcInvalid"));
			}

			// The chunk is changed only after the checksum passes, so on a failed read it keeps
			// its header fields and no data.
			chunk.Data = data;
			chunk.XCrc = crc;
		}
		
		/// <summary>
		/// Skips chunk data after an appropriate call to <see cref="ReadChunkHeader"/> on the specified <c>chunk</c> structure.
		/// On method completion, the chunk's data has been skipped by the stream, and as such, the <c>Data</c> is <b>null</b>. The contents of the CRC are populated.
		/// </summary>
		/// <param name="chunk">The chunk to read data for, populated from <see cref="ReadChunkHeader"/></param>
		/// <exception cref="EndOfStreamException">The file ended prematurely while reading chunk data</exception>
		public void SkipChunkData(ref XPngFileChunk chunk)
		{
			byte[] chunkCrcHeader = new byte[8];

			int bytes = 0;
			int length = (int)chunk.Length;

			if (this.stream.CanSeek)
			{
				// Seeking skips the data without reading or checking it; a seek past the end is
				// not caught here but shows up as a short read of the checksum.
				this.stream.Seek(length, SeekOrigin.Current);
			}
			else
			{
				byte[] data = new byte[1024];
				int remaining = length;

				// The loop stops while more than one block remains, so the final partial or full
				// block is read by the step below.
				while (remaining > data.Length)
				{
					bytes = this.stream.Read(data, 0, data.Length);

					if (bytes < data.Length)
					{
						throw new EndOfStreamException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XPngFile.ChunkDataError"));
					}

					remaining -= bytes;
				}
				
				if (remaining > 0)
				{
					bytes = this.stream.Read(data, 0, remaining);

					if (bytes < remaining)
					{
						throw new EndOfStreamException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XPngFile.ChunkDataError"));
					}

					remaining -= bytes;
				}
			}

			bytes = this.stream.Read(chunkCrcHeader, 0, 4);

			if (bytes < 4)
			{
				throw new EndOfStreamException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XPngFile.ChunkCrcError"));
			}	
			
			uint crc = XConvert.ToUInt32(chunkCrcHeader, 0, XByteOrder.BigEndian);
			
			// Skipped chunks keep their stored CRC, but it is never checked against the data.
			chunk.Data = null;
			chunk.XCrc = crc;
		}

		/// <summary>
		/// Searches the number of chunks in this <see cref="XPngFile"/> for the given chunk type and the first instance is populated into the supplied chunk structure.
		/// The search is linear, starting from the current seek position.
		/// </summary>
		/// <param name="chunkType">The type of chunk to search for</param>
		/// <param name="chunk">Populated with the chunk of the given type, if it is found</param>
		/// <returns>True, if a chunk of the specified type was found</returns>
		/// <exception cref="EndOfStreamException">The file ended prematurely while reading a chunk</exception>
		/// <exception cref="IOException">A chunk was read but it was length was invalid</exception>
		[CLSCompliant(false)] 
		public bool FindChunk(uint chunkType, out XPngFileChunk chunk) 
		{
			// The search consumes every chunk it passes. When it returns false the stream is at
			// end of file, and the position is not restored.
			for (bool found = this.ReadChunkHeader(out chunk); found; found = this.ReadChunkHeader(out chunk))
			{
				if (chunk.Type == chunkType)
				{
					this.ReadChunkData(ref chunk);
					return true;
				}
				else
				{
					this.SkipChunkData(ref chunk);
				}
			}

			return false;
		}
		
		/// <summary>
		/// Writes a PNG chunk to the stream at the current file offset
		/// </summary>
		/// <param name="chunk">The chunk to write to the file, usually constructed with chunk data</param>
		public void WriteChunk(ref XPngFileChunk chunk)
		{	
			// Only the first four bytes of this buffer are written.
			byte[] chunkCrcHeader = new byte[8];
			byte[] chunkLengthData = new byte[8];

			XConvert.ToByteArray(chunk.Length, chunkLengthData, 0, XByteOrder.BigEndian);
			XConvert.ToByteArray(chunk.Type, chunkLengthData, 4, XByteOrder.BigEndian);

			// chunk.Length is written as given and is not checked against the size of chunk.Data,
			// so the two must agree for the file to be readable.
			this.stream.Write(chunkLengthData, 0, 8);
			this.stream.Write(chunk.Data, 0, (int)chunk.Length);
			
			XCrc32 calculator = new XCrc32();
			calculator.Put(chunk.Type, XByteOrder.BigEndian);
			calculator.Put(chunk.Data, 0, (int)chunk.Length);

			// The computed CRC replaces any value already held in the chunk.
			chunk.XCrc = calculator.Value;

			XConvert.ToByteArray(chunk.XCrc, chunkCrcHeader, 0, XByteOrder.BigEndian);
			this.stream.Write(chunkCrcHeader, 0, 4);
		}
		
		protected override void Dispose(bool disposing) 
		{
			try 
			{
				if (!this.IsDisposed) 
				{
					// The stream is closed only when Dispose is called explicitly, not during
					// finalization.
					if (disposing) 
					{
						//Delink native stream resources
						this.Close();
					}
				}
			}
			finally 
			{
				base.Dispose(disposing);
			}
		}
	}
}
