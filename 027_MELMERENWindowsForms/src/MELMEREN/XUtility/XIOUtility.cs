using System;
using System.IO;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Stream helpers.
	/// </summary>
	public static class XIOUtility
	{
		/// <summary>
		/// Copies everything that remains in <paramref name="source"/> to
		/// <paramref name="destination"/>, until the source ends, and returns the number of bytes
		/// copied.
		/// </summary>
		public static long Copy(Stream destination, Stream source)
		{
			if (destination == null)
				throw new ArgumentNullException("destination");
			if (source == null)
				throw new ArgumentNullException("source");
			byte[] buffer = new byte[4096];
			long total = 0;
			int read;
			while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
			{
				destination.Write(buffer, 0, read);
				total += read;
			}
			return total;
		}
	}
}
