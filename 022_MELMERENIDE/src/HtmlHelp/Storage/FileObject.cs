using System;
using System.IO;
using System.Runtime.InteropServices;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace MELMEREN.IDE.HtmlHelp.Storage
{
	/// <summary>
	/// A file stored in a compound (or CHM) storage, read whole into memory when it is opened, so it
	/// stays readable after its storage is closed.
	/// </summary>
	public class FileObject : MemoryStream
	{
		private readonly string fileName;

		/// <summary>
		/// Reads the whole of <paramref name="stream"/>.
		/// </summary>
		/// <param name="stream">The opened storage stream; it is not released here.</param>
		/// <param name="fileName">The stream's name inside its storage.</param>
		public FileObject(ComTypes.IStream stream, string fileName)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			this.fileName = fileName;

			byte[] buffer = new byte[4096];
			IntPtr bytesRead = Marshal.AllocHGlobal(sizeof(int));
			try
			{
				while (true)
				{
					stream.Read(buffer, buffer.Length, bytesRead);
					int count = Marshal.ReadInt32(bytesRead);
					if (count <= 0)
						break;
					Write(buffer, 0, count);
				}
			}
			finally
			{
				Marshal.FreeHGlobal(bytesRead);
			}
			Position = 0;
		}

		/// <summary>
		/// The stream's name inside its storage.
		/// </summary>
		public string FileName
		{
			get { return fileName; }
		}
	}
}
