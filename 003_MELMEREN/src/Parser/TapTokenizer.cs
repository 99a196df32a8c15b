using System;
using System.Collections;

namespace MELMEREN.Parser
{
	/// <summary>
	///  Represents a tokenizer that produces the same input sequence as it reads from
	///  the specified source tokenizer.
	/// </summary>
	public class TapTokenizer : Tokenizer
	{
		/// <summary>
		///  The wrapped tokenizer.
		/// </summary>
		private readonly Tokenizer sourceTokenizer;
		/// <summary>
		///  Cache of tokenized symbols.
		/// </summary>
		private Queue queue;
		/// <summary>
		///  The current location.
		/// </summary>
		private ParseLocation currentLocation;
		/// <summary>
		///  The current position.
		/// </summary>
		private int currentPosition;
		/// <summary>
		///  The lookahead tokenizer, if any.
		/// </summary>
		private LookaheadTokenizer lookaheadTokenizer;

		/// <summary>
		///  Creates a new instance of TapTokenizer and initializes it with the specified source tokenizer.
		/// </summary>
		/// <param name="sourceTokenizer">
		///  The wrapped tokenizer.
		/// </param>
		public TapTokenizer(Tokenizer sourceTokenizer)
		{
			// The location and position are taken from the source at construction, so both
			// properties are valid before the first Get.
			if (sourceTokenizer == null)
				throw new ArgumentNullException("sourceTokenizer");
			this.sourceTokenizer = sourceTokenizer;
			currentLocation = this.sourceTokenizer.CurrentLocation;
			currentPosition = this.sourceTokenizer.CurrentPosition;
		}

		public override ParseLocation CurrentLocation
		{
			get
			{
				return currentLocation;
			}
		}

		public override int CurrentPosition
		{
			get
			{
				return currentPosition;
			}
		}

		public override ParseSymbol Get()
		{
			ParseSymbol result;
			// Symbols a lookahead tokenizer has already read are served from the queue first, with
			// the location and position recorded for them. The source is read only when the queue
			// is empty, so no symbol is read from it twice.
			if (queue != null && queue.Count > 0)
				queue.Dequeue(out result, out currentLocation, out currentPosition);
			else
			{
				result = this.sourceTokenizer.Get();
				currentLocation = this.sourceTokenizer.CurrentLocation;
				currentPosition = this.sourceTokenizer.CurrentPosition;
			}

			// Any Get on this tokenizer makes the outstanding lookahead tokenizer unusable,
			// because the queue it indexes into has just moved by one symbol.
			lookaheadTokenizer = null;
			return result;
		}

		/// <summary>
		///  Creates a lookahead tokenizer that delivers the same input sequence as this
		///  tokenizer would, from the current location on. Calling <code>Get</code> on this
		///  tokenizer will cause the lookahead tokenizer to forget any
		///  read symbols.
		/// </summary>
		/// <returns>
		///  Returns the initialized lookahead tokenizer.
		/// </returns>
		public Tokenizer CreateLookaheadTokenizer()
		{
			// Each call replaces the previous lookahead tokenizer. After this call, only the most
			// recently created one can read.
			lookaheadTokenizer = new LookaheadTokenizer(this);
			return lookaheadTokenizer;
		}

		/// <summary>
		///  Represents a queue of tokenized symbols with their beginning locations.
		/// </summary>
		private class Queue
		{
			/// <summary>
			///  Empty entry array instance.
			/// </summary>
			private static readonly Entry[] EmptyEntries = new Entry[0];

			/// <summary>
			///  Queue entry.
			/// </summary>
			private struct Entry
			{
				/// <summary>
				///  The symbol.
				/// </summary>
				public readonly ParseSymbol Symbol;
				/// <summary>
				///  The location at the beginning of the symbol.
				/// </summary>
				public readonly ParseLocation CurrentLocation;
				/// <summary>
				///  The position at the beginning of the symbol.
				/// </summary>
				public readonly int CurrentPosition;

				/// <summary>
				///  Intializes a new instance of Entry.
				/// </summary>
				/// <param name="symbol">
				///  The symbol to be stored in this entry.
				/// </param>
				/// <param name="currentLocation">
				///  The initial location for this entry.
				/// </param>
				/// <param name="currentPosition">
				///  The initial position for this entry.
				/// </param>
				public Entry(ParseSymbol symbol, ParseLocation currentLocation, int currentPosition)
				{
					if (symbol == null)
						throw new ArgumentNullException("symbol");
					Symbol = symbol;
					CurrentLocation = currentLocation;
					CurrentPosition = currentPosition;
				}
			}

			/// <summary>
			///  Entry buffer.
			/// </summary>
			private Entry[] data = EmptyEntries;
			/// <summary>
			///  The head index in the buffer.
			/// </summary>
			private int headIndex = -1;
			/// <summary>
			///  The index in the buffer where the next object is to be enqueued.
			/// </summary>
			private int tailIndex = -1;

			/// <summary>
			///  Intializes a new instance of Queue.
			/// </summary>
			public Queue()
			{
			}

			/// <summary>
			///  Gets the number of symbols in the queue.
			/// </summary>
			public int Count
			{
				get
				{
					// A headIndex of -1 marks an empty queue. Equal head and tail on a non-empty
					// queue mean it is full, which the second branch counts as data.Length: with 8
					// slots and head 3, tail 3, the count is 8 - 3 + 3 = 8. A wrapped queue with
					// head 6 and tail 2 counts 8 - 6 + 2 = 4.
					return (headIndex < 0) ? 0 : ((headIndex < tailIndex) ? (tailIndex - headIndex) : (data.Length - headIndex + tailIndex));
				}
			}

			/// <summary>
			///  Queues the specified symbol with its location information.
			/// </summary>
			/// <param name="symbol">
			///  The symbol to be queued.
			/// </param>
			/// <param name="currentLocation">
			///  The current location to associate with the symbol.
			/// </param>
			/// <param name="currentPosition">
			///  The current position to associate with the symbol.
			/// </param>
			public void Enqueue(ParseSymbol symbol, ParseLocation currentLocation, int currentPosition)
			{
				if (headIndex < 0)
				{
					// An empty queue restarts at slot 0 and keeps any buffer it already has. Only
					// the first use allocates the initial 8 slots.
					headIndex = tailIndex = 0;
					if (data.Length == 0)
						data = new Entry[8];
				}
				else if (headIndex == tailIndex)
				{
					// Equal indices on a non-empty queue mean every slot is used. The buffer grows
					// by 8 and is unrolled so the head lands at 0. With length 8 and head 5, tail
					// 5, slots 5..7 move to 0..2 and slots 0..4 move to 3..7, and the tail becomes
					// 8.
					var newData = new Entry[data.Length + 8];
					int arrayIndex = data.Length - headIndex;
					Array.Copy(data, headIndex, newData, 0, arrayIndex);
					Array.Copy(data, 0, newData, arrayIndex, tailIndex);
					data = newData;
					headIndex = 0;
					tailIndex += arrayIndex;
				}

				data[tailIndex] = new Entry(symbol, currentLocation, currentPosition);
				// The tail wraps to 0 at the buffer end. If it then meets the head, the queue is
				// full and the next Enqueue grows it.
				if (++tailIndex >= data.Length)
					tailIndex = 0;
			}

			/// <summary>
			///  Dequeues the next queued symbol.
			/// </summary>
			/// <param name="symbol">
			///  The symbol at the head of the queue.
			/// </param>
			/// <param name="currentLocation">
			///  The location associated with the symbol.
			/// </param>
			/// <param name="currentPosition">
			///  The position associated with the symbol.
			/// </param>
			public void Dequeue(out ParseSymbol symbol, out ParseLocation currentLocation, out int currentPosition)
			{
				// Dequeue on an empty queue throws, so callers check Count first.
				if (headIndex < 0)
					throw new InvalidOperationException();
				Entry entry = data[headIndex];
				symbol = entry.Symbol;
				currentLocation = entry.CurrentLocation;
				currentPosition = entry.CurrentPosition;

				if (++headIndex >= data.Length)
					headIndex = 0;
				// Taking the last entry resets both indices to -1. Equal indices left in place
				// would read as a full queue.
				if (headIndex == tailIndex)
					headIndex = tailIndex = -1;
			}

			/// <summary>
			///  Peeks at the symbol in the queue at the specified index.
			/// </summary>
			/// <param name="index">
			///  The zero-based index of the symbol in the queue. Can be a value between 0
			///  and <code>Count - 1</code>.
			/// </param>
			/// <param name="symbol">
			///  The symbol at the head of the queue.
			/// </param>
			/// <param name="currentLocation">
			///  The location associated with the symbol.
			/// </param>
			/// <param name="currentPosition">
			///  The position associated with the symbol.
			/// </param>
			public void Peek(int index, out ParseSymbol symbol, out ParseLocation currentLocation, out int currentPosition)
			{
				if (headIndex < 0)
					throw new ArgumentOutOfRangeException("index");
				// The queue index is turned into a buffer slot. If the queue is unwrapped, the
				// slot must stay below the tail. If it is wrapped, a slot past the buffer end is
				// folded back and then checked against the tail. With length 8, head 6, tail 2 and
				// index 3, slot 9 folds to 1.
				index += headIndex;

				if (headIndex < tailIndex)
				{
					if (index >= tailIndex)
						throw new ArgumentOutOfRangeException("index");
				}
				else if (index >= data.Length)
				{
					index -= data.Length;
					if (index >= tailIndex)
						throw new ArgumentOutOfRangeException("index");
				}
			
				Entry entry = data[index];
				symbol = entry.Symbol;
				currentLocation = entry.CurrentLocation;
				currentPosition = entry.CurrentPosition;
			}
		}

		/// <summary>
		///  Represents a lookahead tokenizer.
		/// </summary>
		private class LookaheadTokenizer : Tokenizer
		{
			/// <summary>
			///  The underlying tap tokenizer.
			/// </summary>
			private readonly TapTokenizer tokenizer;
			/// <summary>
			///  The cache index from which to continue next time.
			/// </summary>
			private int tokenizerQueueIndex;
			/// <summary>
			///  The location of the last read symbol.
			/// </summary>
			private ParseLocation currentLocation;
			/// <summary>
			///  The position of the last read symbol;
			/// </summary>
			private int currentPosition;

			/// <summary>
			///  Initializes a new instance of LookaheadTokenizer, initializing it with the
			///  specified tap tokenizer.
			/// </summary>
			/// <param name="tokenizer">
			///  The initialized tokenizer.
			/// </param>
			public LookaheadTokenizer(TapTokenizer tokenizer)
			{
				if (tokenizer == null)
					throw new ArgumentNullException("tokenizer");
				this.tokenizer = tokenizer;
				tokenizerQueueIndex = 0;
				// Replay starts where the tap tokenizer currently stands.
				currentLocation = this.tokenizer.currentLocation;
				currentPosition = this.tokenizer.currentPosition;
			}

			public override ParseLocation CurrentLocation
			{
				get
				{
					return currentLocation;
				}
			}

			public override int CurrentPosition
			{
				get
				{
					return currentPosition;
				}
			}

			public override ParseSymbol Get()
			{
				// Only the tap's latest lookahead tokenizer may read, and only until the tap's
				// next Get. Otherwise tokenizerQueueIndex would point at the wrong cached symbol.
				if (tokenizer.lookaheadTokenizer != this)
					throw new InvalidOperationException();

				ParseSymbol symbol;
				// Cached symbols are replayed by index. Past the cache, symbols come from the
				// source and are appended with their location and position, so the tap's Get later
				// returns them in the same order.
				if (tokenizer.queue != null && tokenizerQueueIndex < tokenizer.queue.Count)
					tokenizer.queue.Peek(tokenizerQueueIndex, out symbol, out currentLocation, out currentPosition);
				else
				{
					symbol = tokenizer.sourceTokenizer.Get();
					currentLocation = tokenizer.sourceTokenizer.CurrentLocation;
					currentPosition = tokenizer.sourceTokenizer.CurrentPosition;

					// The queue is created only when the first lookahead read reaches past the
					// cache.
					if (tokenizer.queue == null)
						tokenizer.queue = new TapTokenizer.Queue();
					tokenizer.queue.Enqueue(symbol, currentLocation, currentPosition);
				}

				tokenizerQueueIndex++;
				return symbol;
			}
		}
	}
}
