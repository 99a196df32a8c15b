using System;

namespace MELMEREN.Collections.Specialized
{
	/// <summary>
	/// Represents a first-in, first-out collection of characters.
	/// </summary>
	public class CharQueue
	{
		private static readonly char[] EmptyChars = new char[0];
		private const int ExpandFactor = 64;

		/// <summary>
		/// Initializes a new instance of the CharQueue class that is empty and has the default initial capacity.
		/// </summary>
		public CharQueue()
		{
		}

		/// <summary>
		/// Circular buffer: when the queue is full, head and tail are equal, which is why size is
		/// kept separately.
		/// </summary>
		private char[] buffer = EmptyChars;
		private int bufferHead = 0, bufferTail = 0;
		private int bufferSize = 0;

		/// <summary>
		/// Gets an object that may be used to synchronize access to the queue.
		/// </summary>
		/// <value>An object that may be used to synchronize access to the queue.</value>
		public object SyncRoot
		{
			get { return this; }
		}

		/// <summary>
		/// Gets the number of characters currently in the queue.
		/// </summary>
		/// <value>The number of characters currently in the queue.</value>
		public int Count
		{
			get { lock (SyncRoot) return bufferSize; }
		}

		/// <summary>
		/// Gets a particular character of the queue.
		/// </summary>
		/// <value>The character at the specified position.</value>
		public char this[int charIndex]
		{
			get
			{
				lock (SyncRoot)
				{
					// bounds check
					if (charIndex >= bufferSize)
						throw new ArgumentOutOfRangeException("charIndex", charIndex, "Queue does not contain enough characters.");

					// head is before the tail
					if (bufferHead < bufferTail)
						charIndex += bufferHead;
					else
					{
						// Wrapped case: the physical index can pass the end of the array and is
						// folded back by one array length.
						charIndex += bufferHead;
						if (charIndex >= buffer.Length)
							charIndex -= buffer.Length;
					}
					// return the character
					return buffer[charIndex];
				}
			}
		}

		/// <summary>
		/// Adds an object to the end of the queue.
		/// </summary>
		/// <param name="ch">The character to add to the end of the queue.</param>
		public void Enqueue(char ch)
		{
			lock (SyncRoot)
			{
				// make it big enough
				SetCapacity(bufferSize + 1);

				// store it in the tail
				buffer[bufferTail] = ch;

				// and update both the tail and size variable
				bufferTail = (bufferTail + 1) % buffer.Length;
				bufferSize++;
			}
		}

		/// <summary>
		/// Returns the character at the beginning of the queue.
		/// </summary>
		/// <param name="ch">The character at the beginning of the queue.</param>
		/// <returns>true if the queue is not empty; otherwise, false.</returns>
		public bool Peek(out char ch)
		{
			lock (SyncRoot)
			{
				if (bufferSize > 0)
				{
					ch = buffer[bufferHead];
					return true;
				}
				ch = '\0';
				return false;
			}
		}

		/// <summary>
		/// Removes and returns the character at the beginning of the queue.
		/// </summary>
		/// <param name="ch">The character removed from the beginning of the queue.</param>
		/// <returns>true if the queue is not empty; otherwise, false.</returns>
		public bool Dequeue(out char ch)
		{
			lock (SyncRoot)
			{
				if (bufferSize > 0)
				{
					ch = buffer[bufferHead];
					bufferHead = (bufferHead + 1) % buffer.Length;
					bufferSize--;
					return true;
				}
				ch = '\0';
				return false;
			}
		}

		/// <summary>
		/// Removes the specified number of characters from the queue.
		/// </summary>
		/// <param name="count">The number of characters to dequeue.</param>
		/// <returns>The number of characters actually dequeued.</returns>
		public int Dequeue(int count)
		{
			if (count < 0)
				throw new ArgumentOutOfRangeException("count");

			lock (SyncRoot)
			{
				// enough characters in the queue to dequeue 'count' of them
				if (count < bufferSize)
				{
					// adjust the head index accordingly
					if (bufferHead < bufferTail)
						bufferHead += count;
					else
					{
						bufferHead += count;
						if (bufferHead >= buffer.Length)
							bufferHead -= buffer.Length;
					}

					// reduce the buffer size
					bufferSize -= count;
				}
				else
				{
					// we're dequeueing everything, so reset the queue into an
					// empty state
					count = bufferSize;
					bufferHead = bufferTail = bufferSize = 0;
				}

				return count;
			}
		}

		/// <summary>
		/// Grows only; capacity rounds up to a multiple of 64, so a request for 65 allocates 128.
		/// </summary>
		private void SetCapacity(int capacity)
		{
			// does the buffer need to be expanded?
			if (capacity > buffer.Length)
			{
				// integer round up to nearest expand factor
				capacity += ExpandFactor - 1;
				capacity -= capacity % ExpandFactor;

				// allocate a new buffer
				char[] newBuffer = new char[capacity];

				// copy contents from the old buffer to the new one
				if (bufferSize > 0)
				{
					// head is before the tail? then it's a one-pass copy
					if (bufferHead < bufferTail)
						Array.Copy(buffer, bufferHead, newBuffer, 0, bufferSize);

					// otherwise, it is a two-pass copy; we copy the head -> top-of-buffer
					// onto the begining of the new buffer; then we copy from the beginning
					// of the old buffer -> tail onto the end of the new buffer
					else
					{
						int length = buffer.Length - bufferHead;
						Array.Copy(buffer, bufferHead, newBuffer, 0, length);
						// Also correct for a full buffer, where head equals tail and the whole old
						// array is copied.
						Array.Copy(buffer, 0, newBuffer, length, bufferTail);
					}
				}

				// replace the old buffer and update internal variables
				buffer = newBuffer;
				bufferHead = 0;
				// After the copy the contents start at zero, so the tail equals the size; that is
				// still below the new length because capacity was rounded up.
				bufferTail = bufferSize;
			}
		}
	}
}
