// Stands in for Managed DirectX: Microsoft.DirectX.GraphicsStream, a stream over the locked memory
// of a buffer, texture or surface (the callers read and write it through pointers too).
using System;
using System.IO;

namespace Microsoft.DirectX
{
	/// <summary>A stream over a block of unmanaged memory owned by a locked resource.</summary>
	public unsafe class GraphicsStream : Stream
	{
		byte* data;
		long length;
		long position;
		bool canRead;
		bool canWrite;
		object owner;

		internal GraphicsStream(IntPtr data, long length, bool canRead, bool canWrite)
			: this(data, length, canRead, canWrite, null)
		{
		}

		/// <summary>A stream over memory that <paramref name="owner"/> keeps alive.</summary>
		internal GraphicsStream(IntPtr data, long length, bool canRead, bool canWrite, object owner)
		{
			this.owner = owner;
			this.data = (byte*)data;
			this.length = length;
			this.canRead = canRead;
			this.canWrite = canWrite;
		}

		/// <summary>The address of the first byte of the locked memory.</summary>
		public void* InternalDataPointer
		{
			get { return data; }
		}

		/// <summary>The address of the first byte of the locked memory.</summary>
		public IntPtr InternalData
		{
			get { return new IntPtr(data); }
		}

		public override bool CanRead
		{
			get { return canRead && data != null; }
		}

		public override bool CanWrite
		{
			get { return canWrite && data != null; }
		}

		public override bool CanSeek
		{
			get { return data != null; }
		}

		public override long Length
		{
			get { return length; }
		}

		public override long Position
		{
			get { return position; }
			set
			{
				if (value < 0 || value > length)
					throw new ArgumentOutOfRangeException("value");
				position = value;
			}
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			long start = origin == SeekOrigin.Begin ? 0 : origin == SeekOrigin.Current ? position : length;
			Position = start + offset;
			return position;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (!CanRead)
				throw new NotSupportedException();
			int n = (int)Math.Min(count, length - position);
			for (int i = 0; i < n; i++)
				buffer[offset + i] = data[position + i];
			position += n;
			return n;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (!CanWrite)
				throw new NotSupportedException();
			if (position + count > length)
				throw new InvalidOperationException("The write goes past the end of the locked memory.");
			for (int i = 0; i < count; i++)
				data[position + i] = buffer[offset + i];
			position += count;
		}

		public override void Flush()
		{
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		protected override void Dispose(bool disposing)
		{
			data = null;
			base.Dispose(disposing);
		}
	}
}
