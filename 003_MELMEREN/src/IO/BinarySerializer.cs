using System;
using System.IO;

namespace MELMEREN.IO
{
	/// <summary>
	///  Writes values to a <code>BinaryWriter</code> in the form <see cref="BinaryDeserializer"/>
	///  reads back. Strings and byte arrays may be null: each is written after a flag that says
	///  whether it is there.
	/// </summary>
	public class BinarySerializer : IDisposable
	{
		/// <summary>
		///  The writer written to; it stays open when the serializer is disposed.
		/// </summary>
		private readonly BinaryWriter writer;

		public BinarySerializer(BinaryWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");
			this.writer = writer;
		}

		public void WriteByte(byte value)
		{
			writer.Write(value);
		}

		public void WriteBoolean(bool value)
		{
			writer.Write(value);
		}

		public void WriteInt32(int value)
		{
			writer.Write(value);
		}

		public void WriteInt64(long value)
		{
			writer.Write(value);
		}

		public void WriteString(string value)
		{
			writer.Write(value != null);
			if (value != null)
				writer.Write(value);
		}

		public void WriteBytes(byte[] value)
		{
			writer.Write(value != null);
			if (value != null)
			{
				writer.Write(value.Length);
				writer.Write(value);
			}
		}

		/// <summary>
		///  Flushes what was written to the writer's stream.
		/// </summary>
		public void Dispose()
		{
			writer.Flush();
		}
	}
}
