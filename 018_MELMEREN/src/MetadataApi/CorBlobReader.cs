/*
 * Reads bytes and compressed integers forward through an unmanaged signature blob by advancing a
 * pointer. It throws length or syntax exceptions instead of reading past the end.
 */
using System;

namespace MELMEREN.MetadataApi
{
	[System.CLSCompliant(false)]
	public struct CorBlobReader
	{
		private unsafe byte* current;
		private unsafe byte* end;


		public unsafe CorBlobReader(
			IntPtr blob,
			uint blobSize
			)
			:
			this(
				(byte*) blob,
				blobSize
				)
		{}

		public unsafe CorBlobReader(
			byte* blob,
			uint blobSize
			)
		{
			this.current = blob;
			this.end = this.current + blobSize;
		}


		public unsafe int PeekByte()
		{
			// Returns -1 at the end and does not advance.
			if (this.current == this.end) return -1;
			return *this.current;
		}

		public unsafe byte ReadByte()
		{
			if (this.current == this.end) throw new CorSignatureLengthException();
			return *this.current++;
		}

		public int ReadCompressedInt32()
		{
			int value = this.ReadCompressed();
			// Rejects the -1 case, so only non-negative values pass.
			if (value < 0) throw new CorSignatureSyntaxException();
			return value;
		}

		/// <summary>
		/// The top bits of the first byte choose the width, and those marker bits are masked off:
		/// 0xxxxxxx takes one byte, 10xxxxxx two and 110xxxxx four. Example: the bytes 0x81 0x23
		/// give 0x123, which is 291. A lone 0xFF returns -1, and any other 111xxxxx byte is
		/// rejected.
		/// </summary>
		public unsafe int ReadCompressed()
		{
			if (this.current == this.end) throw new CorSignatureLengthException();

			if ((*this.current & 0xE0) == 0xE0)
			{
				if (*this.current != 0xFF) throw new CorSignatureSyntaxException();
				this.current++;
				return -1;
			}

			int value;
			if ((*this.current & 0x80) == 0)
			{
				value = *this.current++;
			}
			else if ((*this.current & 0xC0) == 0x80)
			{
				if (this.end - this.current < 2) throw new CorSignatureLengthException();
				value = (*this.current++ & 0x3F) << 8;
				value |= *this.current++;
			}
			else if ((*this.current & 0xE0) == 0xC0)
			{
				if (this.end - this.current < 4) throw new CorSignatureLengthException();
				value = (*this.current++ & 0x1F) << 24;
				value |= *this.current++ << 16;
				value |= *this.current++ << 8;
				value |= *this.current++;
			}
			else
			{
				throw new CorSignatureSyntaxException();
			}
			return value;
		}
	}
}
