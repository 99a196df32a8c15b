using System;
using System.IO;
using MELMEREN.Collections.Specialized;

namespace MELMEREN.IO
{
	/// <summary>
	///  Represents a <code>TextReader</code> wrapper that allows to trace every
	///  character read from the input stream and to create lookahead readers.
	/// </summary>
	public class TapTextReader : TextReader
	{
		/// <summary>
		///  The wrapped reader.
		/// </summary>
		private readonly TextReader baseReader;
		/// <summary>
		///  The lookahead reader, if any.
		/// </summary>
		private LookaheadTextReader lookaheadReader;
		/// <summary>
		///  The character cache.
		/// </summary>
		private readonly CharQueue queue = new CharQueue();
		
		public TapTextReader(TextReader baseReader)
		{
			if (baseReader == null)
				throw new ArgumentNullException("baseReader");
			this.baseReader = baseReader;
		}
		
		public override int Peek()
		{
			char c;
			// Characters cached by the lookahead reader are consumed before the base reader is
			// touched. This way the tap delivers the same sequence the lookahead reader saw.
			lock (queue.SyncRoot)
				return queue.Peek(out c) ? c : baseReader.Peek();
		}
		
		public override int Read()
		{
			char c;
			lock (queue.SyncRoot)
				return queue.Dequeue(out c) ? c : baseReader.Read();
		}

		/// <summary>
		///  Discards the specified number of characters.
		/// </summary>
		/// <param name="count">
		///  The number of characters to be discarded.
		/// </param>
		public void Skip(int count)
		{
			if (count < 0)
				throw new ArgumentOutOfRangeException("count");
			lock (queue.SyncRoot)
			{
				// Cached characters are dropped first, by the amount Dequeue returns. The
				// remainder is read and discarded from the base reader, stopping early at end of
				// input.
				count -= queue.Dequeue(count);
				while (count-- > 0)
				{
					if (baseReader.Read() < 0)
						break;
				}
			}
		}

		/// <summary>
		///  Creates a lookahead reader.
		/// </summary>
		/// <returns>
		///  Returns the initialized lookahead reader.
		/// </returns>
		/// <remarks>
		///  A lookahead reader initially delivers the same character sequence that
		///  this reader would, starting at the current index. If the lookahead reader
		///  reads beyond the range of accessed characters, it starts reading from
		///  the reader it is deriven from. A lookahead reader can be created at any
		///  time, but only one lookandehead reader can exist per <code>TapTextReader</code>
		/// </remarks>
		public TextReader CreateLookaheadReader()
		{
			lock (queue.SyncRoot)
				return (lookaheadReader == null) ? lookaheadReader = new LookaheadTextReader(this) : lookaheadReader;
		}

		/// <summary>
		///  Represents a lookhead reader.
		/// </summary>
		private class LookaheadTextReader : TextReader
		{
			/// <summary>
			///  The underlying reader.
			/// </summary>
			private readonly TapTextReader reader;
			/// <summary>
			///  The index of the next character on the queue.
			/// </summary>
			private int queuePosition;
			
			/// <summary>
			///  Initializes a new instance of LookaheadTextReader.
			/// </summary>
			/// <param name="reader">
			///  The underlying <c>TapTextReader</c>.
			/// </param>
			public LookaheadTextReader(TapTextReader reader)
			{
				if (reader == null)
					throw new ArgumentNullException("reader");
				this.reader = reader;
			}
				
			public override int Peek()
			{
				lock (reader.queue.SyncRoot)
					return (queuePosition < reader.queue.Count) ?  reader.queue[queuePosition] : reader.baseReader.Peek();
			}
			
			public override int Read()
			{
				int result;

				lock (reader.queue.SyncRoot)
				{
					// Within the cache the reader only advances its index. Past the cache, each
					// character from the base reader is appended, so the tap's Read replays it.
					// End of input (-1) is neither cached nor counted.
					if (queuePosition < reader.queue.Count)
					{
						result = reader.queue[queuePosition];
						queuePosition++;
					}
					else
					{
						result = reader.baseReader.Read();
						if (result >= 0)
						{
							reader.queue.Enqueue((char)result);
							queuePosition++;
						}
					}
				}

				return result;
			}
		}
	}
}
