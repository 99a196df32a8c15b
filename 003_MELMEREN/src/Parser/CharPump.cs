using System;
using System.Text;

namespace MELMEREN.Parser
{
	/// <summary>
	///  Represents a character buffer which helps solving the problem of
	///  encoding prefix-prefix collisions: In a character stream, a character
	///  sequence can only be classified correctly if enough data has been read
	///  to be sure that no other character sequence will be matched.
	/// </summary>
	public abstract class CharPump
	{
		/// <summary>
		///  Empty character array instance.
		/// </summary>
		private static readonly char[] EmptyCharArray = new char[0];

		/// <summary>
		///  Buffer of read characters.
		/// </summary>
		private char[] buffer;
		/// <summary>
		///  Index of the head of the character queue.
		/// </summary>
		private int head;
		/// <summary>
		///  Count of characters in the queue.
		/// </summary>
		private int count;

		/// <summary>
		///  Loads the specified number of characters into the specified buffer,
		///  starting at the specified index in the source text.
		/// </summary>
		/// <param name="buffer">
		///  The buffer to be loaded with character data.
		/// </param>
		/// <param name="index">
		///  The zero-based index of the character in the source text where to start
		///  loading.
		/// </param>
		/// <param name="count">
		///  The number of characters to be loaded. Must be non-negative and
		///  not greater than <code>buffer.Length</code>.
		/// </param>
		/// <returns>
		///  The actual number of characters loaded. Must be less than or equal
		///  to <code>count</code>.
		/// </returns>
		protected abstract int LoadBuffer(char[] buffer, int index, int count);

		/// <summary>
		///  Normalized the given capacity value.
		/// </summary>
		/// <param name="capacity">
		///  The capacity value to be normalized.
		/// </param>
		/// <returns>
		///  Returns the normalized capacity value.
		/// </returns>
		private static int NormalizeCapacity(int capacity)
		{
			// The capacity is rounded up to a multiple of 1024: 0 stays 0, 1 becomes 1024 and 1025
			// becomes 2048.
			capacity += 1023;
			return capacity - (capacity % 1024);
		}

		/// <summary>
		///  Initializes a new instance of CharPump.
		/// </summary>
		public CharPump()
			: this(0)
		{
		}

		/// <summary>
		///  Initializes a new instance of CharPump with an initial capacity.
		/// </summary>
		/// <param name="initialCapacity">
		///  The initial capacity.
		/// </param>
		public CharPump(int initialCapacity)
		{
			if (initialCapacity < 0)
				throw new ArgumentOutOfRangeException("initialCapacity");
			initialCapacity = NormalizeCapacity(initialCapacity);
			// A capacity of zero shares the empty array, and the first Append allocates the
			// buffer.
			buffer = (initialCapacity > 0) ? new char[initialCapacity] : EmptyCharArray;
		}

		/// <summary>
		///  Initializes a new instance of CharPump with a copy of the specified instance.
		/// </summary>
		/// <param name="initFrom">
		///  The source instance.
		/// </param>
		public CharPump(CharPump initFrom)
		{
			if (initFrom == null)
				throw new ArgumentOutOfRangeException("initFrom");
			// The buffer is cloned so the new instance's queue is independent of the source.
			buffer = (char[])initFrom.buffer.Clone();
			head = initFrom.head;
			count = initFrom.count;
		}

		/// <summary>
		///  Gets the number of characters on the queue.
		/// </summary>
		public int Count
		{
			get
			{
				return count;
			}
		}

		/// <summary>
		///  Gets the character at the specified index.
		/// </summary>
		public char this[int index]
		{
			get
			{
				if (index < 0 || index >= count)
					throw new ArgumentOutOfRangeException("index");
				
				// The logical index is offset from head and wraps once. With length 1024 and head
				// 1000, index 30 reads slot 6.
				if ((index += head) >= buffer.Length)
					index -= buffer.Length;
				return buffer[index];
			}
		}

		public override string ToString()
		{
			return ToString(count);
		}

		/// <summary>
		///  Returns a string from the first given characters.
		/// </summary>
		/// <param name="firstCharsCount">
		///  The count of first characters to be put in the string.
		///  Must be positive and not greater than Count.
		/// </param>
		public string ToString(int firstCharsCount)
		{
			if (firstCharsCount < 0 || firstCharsCount > count)
				throw new ArgumentOutOfRangeException("firstCharsCount");
		   // A run that crosses the buffer end is assembled from the part up to the end and the
		   // part from slot 0.
		   if (head + firstCharsCount > buffer.Length)
		   {
			   int arrayIndex = buffer.Length - head;
			   var sb = new StringBuilder();
			   sb.Append(buffer, head, arrayIndex);
			   sb.Append(buffer, 0, firstCharsCount - arrayIndex);
			   return sb.ToString();
		   }
		   return new string(buffer, head, firstCharsCount);
		}

		/// <summary>
		///  Tries to append as much data from the source as possible.
		/// </summary>
		public void Append()
		{
			// The request fills the current free space and is at least 1. A pump with an empty
			// buffer, or a full one, therefore grows by 1024.
			Append(Math.Max(buffer.Length - count, 1));
		}

		/// <summary>
		///  Appends the specified count of characters to the lookahead buffer.
		/// </summary>
		/// <param name="requestCount">
		///  The number of characters to be read.
		/// </param>
		public void Append(int requestCount)
		{
			if (requestCount < 0)
				throw new ArgumentOutOfRangeException("requestCount");
			// Capacity is ensured first, so the free space from the write index always holds
			// requestCount characters, possibly split at the buffer end.
			EnsureCapacity(count + requestCount);

			// The write index is the slot after the last queued character, wrapped once.
			int arrayIndex = head + count;
			if (arrayIndex >= buffer.Length)
				arrayIndex -= buffer.Length;

			if (arrayIndex + requestCount > buffer.Length)
			{
				int remCount = buffer.Length - arrayIndex;
				
				// wrapped around, load both parts
				int read = LoadBuffer(buffer, arrayIndex, remCount);
				count += read;

				// The part after the wrap is loaded only if the first load filled up to the buffer
				// end. After a short read, loading stops, so the queued characters stay
				// contiguous.
				if (read == remCount)
					count += LoadBuffer(buffer, 0, requestCount - remCount);
			}
			else
				count += LoadBuffer(buffer, arrayIndex, requestCount);
		}

		/// <summary>
		///  Removes the specified number of characters from the queue.
		/// </summary>
		/// <param name="remCount">
		///  The number of characters to be removed. Must not be negative
		///  and not greater than <code>Count</code>.
		/// </param>
		public void Remove(int remCount)
		{
			if (remCount < 0 || remCount > count)
				throw new ArgumentOutOfRangeException("remCount");
			// head advances with one wrap. The removed characters are not cleared.
			if ((head += remCount) >= buffer.Length)
				head -= buffer.Length;
			count -= remCount;
		}

		private void EnsureCapacity(int capacity)
		{
			if (capacity > buffer.Length)
			{
				// normalize capacity
				capacity = NormalizeCapacity(capacity);

				char[] newData = new char[capacity];
				// Growth unrolls a wrapped queue into the new buffer so that head becomes 0.
				if (head + count > buffer.Length)
				{
					// wrapped around, copy both parts
					int arrayPart1 = buffer.Length - head;
					Array.Copy(buffer, head, newData, 0, arrayPart1);
					Array.Copy(buffer, 0, newData, arrayPart1, count - arrayPart1);
				}
				else
					Array.Copy(buffer, head, newData, 0, count);
				buffer = newData;
				head = 0;
			}
		}
	}
}
