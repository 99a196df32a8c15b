using System;
using System.Text;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// String helpers.
	/// </summary>
	public static class XStringUtility
	{
		private static readonly string[] lineSeparators = new string[] { "\r\n", "\r", "\n" };

		/// <summary>
		/// Splits text into lines at CR LF, CR or LF. An empty text gives one empty line, and a
		/// text ending with a line break gives an empty last line.
		/// </summary>
		public static string[] SplitToLines(string text)
		{
			if (text == null)
				throw new ArgumentNullException("text");
			return text.Split(lineSeparators, StringSplitOptions.None);
		}

		/// <summary>
		/// Decodes <paramref name="count"/> bytes of <paramref name="buffer"/> starting at
		/// <paramref name="index"/>. A byte order mark of <paramref name="encoding"/> at the start
		/// is skipped instead of becoming part of the text.
		/// </summary>
		public static string FromBuffer(byte[] buffer, int index, int count, Encoding encoding)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			if (encoding == null)
				throw new ArgumentNullException("encoding");
			byte[] preamble = encoding.GetPreamble();
			if (preamble.Length > 0 && count >= preamble.Length)
			{
				bool hasPreamble = true;
				for (int i = 0; i < preamble.Length && hasPreamble; i++)
				{
					hasPreamble = buffer[index + i] == preamble[i];
				}
				if (hasPreamble)
				{
					index += preamble.Length;
					count -= preamble.Length;
				}
			}
			return encoding.GetString(buffer, index, count);
		}
	}
}
