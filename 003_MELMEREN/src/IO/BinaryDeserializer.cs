using System;
using System.IO;

namespace MELMEREN.IO
{
	/// <summary>
	///  Reads values from a <code>BinaryReader</code> in the form <see cref="BinarySerializer"/>
	///  wrote them. A string or byte array written as null is read as null.
	/// </summary>
	public class BinaryDeserializer : IDisposable
	{
		/// <summary>
		///  The reader read from; it stays open when the deserializer is disposed.
		/// </summary>
		private readonly BinaryReader reader;

		public BinaryDeserializer(BinaryReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");
			this.reader = reader;
		}

		public byte ReadByte()
		{
			return reader.ReadByte();
		}

		public bool ReadBoolean()
		{
			return reader.ReadBoolean();
		}

		public int ReadInt32()
		{
			return reader.ReadInt32();
		}

		public long ReadInt64()
		{
			return reader.ReadInt64();
		}

		public string ReadString()
		{
			return reader.ReadBoolean() ? reader.ReadString() : null;
		}

		public byte[] ReadBytes()
		{
			if (!reader.ReadBoolean())
				return null;
			int length = reader.ReadInt32();
			byte[] value = reader.ReadBytes(length);
			if (value.Length != length)
				throw new EndOfStreamException();
			return value;
		}

		public void Dispose()
		{
		}
	}
}
