using System;
using System.Diagnostics;
using System.IO;
using MELMEREN.Collections.Specialized;
using MELMEREN.IO;

namespace MELMEREN.Parser
{
	/// <summary>
	/// Base reader that buffers input in a CharPump, separating consumed characters (from zero up
	/// to bufferPos) from committed ones, which have already been removed from the buffer and
	/// counted into location and position.
	/// </summary>
	[DebuggerStepThrough]
	public abstract class AbstractScannerReader
	{
		/// <summary>
		/// Runs inside the copy constructor's chained call, so a null argument fails with
		/// ArgumentNullException before any of its fields are read.
		/// </summary>
		private static AbstractScannerReader CheckCopyScannerReader(AbstractScannerReader copyScannerReader)
		{
			if (copyScannerReader == null)
				throw new ArgumentNullException("copyScannerReader");
			return copyScannerReader;
		}

		/// <summary>
		/// Initializes a new instance of the AbstractScannerReader class.
		/// </summary>
		public AbstractScannerReader()
			: this(ParseLocation.Zero, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the AbstractScannerReader class.
		/// </summary>
		/// <param name="initialCommitedLocation">The initial location of the input.</param>
		/// <param name="initialCommitedPosition">The initial text position of the input.</param>
		public AbstractScannerReader(ParseLocation initialCommitedLocation, int initialCommitedPosition)
			: this(null, 0, initialCommitedLocation, initialCommitedPosition, false)
		{
		}

		/// <summary>
		/// Initializes a new instance of the AbstractScannerReader class as a copy of another AbstractScannerReader instance.
		/// </summary>
		/// <param name="copyScannerReader">The AbstractScannerReader to copy.</param>
		protected AbstractScannerReader(AbstractScannerReader copyScannerReader)
			: this(CheckCopyScannerReader(copyScannerReader).buffer, copyScannerReader.bufferPos, copyScannerReader.commitedLocation,
				copyScannerReader.commitedPosition, copyScannerReader.commitedIgnoreLF)
		{
		}

		/// <summary>
		/// Initializes a new instance of the AbstractScannerReader class.
		/// </summary>
		/// <param name="initialBuffer">The initial character buffer.</param>
		/// <param name="bufferPos">The consumed buffer position</param>
		/// <param name="initialCommitedLocation">The initial location of the input.</param>
		/// <param name="initialCommitedPosition">The initial text position of the input.</param>
		/// <param name="initialCommitedIgnoreLF">true to ignore the next line feed character; otherwise, false.</param>
		protected AbstractScannerReader(CharPump initialBuffer, int bufferPos, ParseLocation initialCommitedLocation,
			int initialCommitedPosition, bool initialCommitedIgnoreLF)
		{
			if (initialCommitedLocation < ParseLocation.Zero)
				throw new ArgumentOutOfRangeException("initialCommitedLocation");
			if (initialCommitedPosition < 0)
				throw new ArgumentOutOfRangeException("initialCommitedPosition");
			// A non-zero consumed position is only meaningful against buffered characters, so it
			// is rejected when there is no initial buffer.
			if (initialBuffer == null && bufferPos != 0)
				throw new ArgumentOutOfRangeException("bufferPos");
			// The buffer is always wrapped so that refills call back into this instance's
			// LoadCharacters, even when the contents come from a copied reader.
			buffer = initialBuffer != null ? new PrivateCharPump(this, initialBuffer) : new PrivateCharPump(this);
			this.bufferPos = bufferPos;
			this.commitedLocation = initialCommitedLocation;
			this.commitedPosition = initialCommitedPosition;
			this.commitedIgnoreLF = initialCommitedIgnoreLF;
		}

		/// <summary>
		/// Loads the next characters. Called by the object to update the buffer.
		/// </summary>
		/// <param name="buffer">The string where the chars are stored.</param>
		/// <param name="atIndex">The index where to start storing chars.</param>
		/// <param name="count">The number of characters to store.</param>
		/// <returns>The number of characters actually stored.</returns>
		/// <remarks>
		/// This method is called while a lock is held.
		/// </remarks>
		protected abstract int LoadCharacters(char[] buffer, int atIndex, int count);

		#region Lock-free members

		/// <summary>
		/// Gets an object that may be used to synchronize access to the scanner reader.
		/// </summary>
		/// <value>An object that may be used to synchronize access to the scanner reader.</value>
		public object SyncRoot
		{
			// Locking on the instance itself means outside code can hold the same lock to group
			// several calls into one atomic step.
			get { return this; }
		}

		#endregion

		#region Lock-dependent members

		/// <summary>
		/// Adapter that routes the pump's refill requests to the owning reader's abstract loader.
		/// </summary>
		private class PrivateCharPump : CharPump
		{
			private readonly AbstractScannerReader scannerReader;

			public PrivateCharPump(AbstractScannerReader scannerReader)
			{
				this.scannerReader = scannerReader;
			}

			public PrivateCharPump(AbstractScannerReader scannerReader, CharPump initialContents)
				: base(initialContents)
			{
				this.scannerReader = scannerReader;
			}

			protected override int LoadBuffer(char[] buffer, int index, int count)
			{
				return scannerReader.LoadCharacters(buffer, index, count);
			}
		}

		/// <summary>
		/// Always replaced in the constructor, so it is never null once construction has finished.
		/// </summary>
		private CharPump buffer = null;
		/// <summary>
		/// Count of consumed, uncommitted characters; always between zero and buffer.Count.
		/// </summary>
		private int bufferPos = 0;

		private ParseLocation commitedLocation = ParseLocation.Zero;
		private int commitedPosition = 0;
		/// <summary>
		/// Set after a '\r' so that a directly following '\n' does not count as a second line
		/// break; it lasts across commits so that a CRLF split over two commits still counts as one
		/// line.
		/// </summary>
		private bool commitedIgnoreLF = false;

		/// <summary>
		/// Resets the scanner reader to the commited position, moving the reading position back to the beginning.
		/// </summary>
		public void Reset()
		{
			lock (SyncRoot)
			{
				// Only un-consumes; the buffered characters stay, so the next LookAhead returns
				// them again without reading the input.
				bufferPos = 0;
			}
		}

		/// <summary>
		/// Gets the next character in the input without consuming it. If the input has reached the end of stream, the method returns false.
		/// </summary>
		/// <param name="c">The next character in the input.</param>
		/// <returns>true if a character was successfully read; otherwise, false if the input has reached the end of stream.</returns>
		/// <remarks>
		/// To read beyond the end of stream, must call this method and, if the return value is true, the Consume method.
		/// </remarks>
		public bool LookAhead(out char c)
		{
			lock (SyncRoot)
			{
				// A single Append is tried; if it adds nothing, the input is treated as ended.
				if (bufferPos >= buffer.Count)
					buffer.Append();
				if (bufferPos >= buffer.Count)
				{
					c = '\0';
					return false;
				}
				c = buffer[bufferPos];
				return true;
			}
		}

		/// <summary>
		/// Consumes a single character.
		/// </summary>
		/// <exception cref="EndOfStreamException">If the input has reached the end of stream.</exception>
		public void Consume()
		{
			lock (SyncRoot)
			{
				char c;
				// Goes through LookAhead so that a character is buffered before the position moves
				// past it.
				if (!LookAhead(out c))
					throw new EndOfStreamException();
				bufferPos++;
			}
		}

		/// <summary>
		/// Gets the consumed characters, without committing them.
		/// </summary>
		/// <value>A string containing the consumed characters, or an empty string, if none are consumed.</value>
		public string Consumed
		{
			get
			{
				lock (SyncRoot)
					return buffer.ToString(bufferPos);
			}
		}

		/// <summary>
		/// Commits all currently consumed characters, updating the commited location and position, then resets the scanner reader.
		/// </summary>
		/// <returns>A string containing the consumed characters, if there are any; otherwise, an empty string.</returns>
		public string Commit()
		{
			// Commits everything consumed; the true flag keeps it from reading further input.
			return Commit(bufferPos, true);
		}

		/// <summary>
		/// Commits the specified number of currently consumed characters, updating the commited location and position, and moving reading position back to the beginning.
		/// </summary>
		/// <returns>A string containing the committed characters, if there are any; otherwise, an empty string.</returns>
		public string Commit(int charCount)
		{
			return Commit(charCount, true);
		}

		/// <summary>
		/// Commits the specified number of currently consumed characters, updating the commited location and position, and moving reading position back to the beginning,
		/// optionally consuming all remaining characters in the input.
		/// </summary>
		/// <returns>A string containing the committed characters, if there are any; otherwise, an empty string.</returns>
		/// <remarks>
		/// <para>
		/// This method may be used to commit a partial match in lexical scanning, since lexical tokens do not need to end
		/// precisely where the prefix they first matched ends. The prefix may match a regular expression "foo+" against "food",
		/// but then the token becomes a longer match with the same final state against "foods", which prefix actually
		/// matched "foo"? Assuming syntax reasons for why the lexical token cannot be "food", and one that begins with "foo" is desired,
		/// the parser may simply commit 3 characters only, leaving the "d" in place, so that the next prefix match will include the "d" as well.
		/// </para>
		/// </remarks>
		public string Commit(int charCount, bool onlyConsumed)
		{
			lock (SyncRoot)
			{
				char c;
				if (!onlyConsumed)
					while (charCount > bufferPos && LookAhead(out c))
						Consume();
				// Clamps to what was consumed, so asking for too many never commits unread
				// characters; for example, charCount 10 with bufferPos 4 commits 4.
				if (charCount > bufferPos)
					charCount = bufferPos;
				string s = buffer.ToString(charCount);
				// Must run before Remove, because UpdateLocation reads the committed characters
				// from the front of the buffer.
				UpdateLocation(charCount);
				buffer.Remove(charCount);
				// Characters consumed past charCount stay buffered but are un-consumed and will be
				// read again.
				bufferPos = 0;
				return s;
			}
		}

		/// <summary>
		/// Gets the committed location of the scanner reader.
		/// </summary>
		/// <value>The ParseLocation value representing the line and character position of the next understood character.</value>
		public ParseLocation CommitedLocation
		{
			get { lock (SyncRoot) return commitedLocation; }
		}

		/// <summary>
		/// Gets the committed position of the scanner reader.
		/// </summary>
		/// <value>The zero-based position (number of chraacters) in the input of the next understood character.</value>
		public int CommitedPosition
		{
			get { lock (SyncRoot) return commitedPosition; }
		}

		/// <summary>
		/// Advances position by one per character; '\r', '\n', U+2028 and U+2029 start a new line
		/// at character 0, except that '\n' straight after '\r' only advances position. For
		/// example, "a\r\nb" from (0,0) gives line 1, character 1 and position 4.
		/// </summary>
		private void UpdateLocation(int charCount)
		{
			for (int i = 0; i < charCount; i++)
			{
				char c = buffer[i];
				commitedPosition++;
				if (c == '\r')
				{
					// The flag is set even after a previous '\r', so "\r\r" counts two lines.
					this.commitedIgnoreLF = true;
					// NOT CONTINUED: count the new line
				}
				else
				{
					bool localIgnoreLF;

					localIgnoreLF = this.commitedIgnoreLF;
					this.commitedIgnoreLF = false;

					if (c == '\n')
					{
						if (localIgnoreLF)
							continue;
						// NOT CONTINUED: count the newline
					}
					else
						if (c == '\u2028' || c == '\u2029')
						{
							// NOT CONTINUED: count the new line
						}
						else
						{
							commitedLocation.Character++;
							continue;
						}
				}

				// common code: count the new line
				commitedLocation.Line++;
				commitedLocation.Character = 0;
			}
		}

		#endregion
	}

	/// <summary>
	/// ScannerReader provides a thread-safe char-based look-ahead reading capability for use by a scanner/tokenizer/lexer portion of your
	/// compiler or parser. This is a base class that can be used to create custom readers.
	/// </summary>
	[DebuggerStepThrough]
	public class ScannerReader : AbstractScannerReader
	{
		/// <summary>
		/// Initializes a new instance of the ScannerReader class on the specified text input, with an initial position of zero.
		/// </summary>
		/// <param name="input">The text input to wrap this object around.</param>
		public ScannerReader(TextReader input)
			: this(input, ParseLocation.Zero, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the ScannerReader class on the specified text input, with an initial position of zero.
		/// </summary>
		/// <param name="input">The text input to wrap this object around.</param>
		/// <param name="initialCommitedLocation">The initial location in the input.</param>
		/// <param name="initialCommitedPosition">The initial zero-based position (number of chraacters) in the input.</param>
		public ScannerReader(TextReader input, ParseLocation initialCommitedLocation, int initialCommitedPosition)
			: base(initialCommitedLocation, initialCommitedPosition)
		{
			if (input == null)
				throw new ArgumentNullException("input");
			this.Input = input;
		}

		/// <summary>
		/// Initializes a new instance of the ScannerReader class on the specified text input and as a copy of an AbstractScannerReader instance.
		/// </summary>
		/// <param name="input">The text input to wrap this object around.</param>
		/// <param name="copyScannerReader">The AbstractScannerReader to copy.</param>
		protected ScannerReader(TextReader input, AbstractScannerReader copyScannerReader)
			: base(copyScannerReader)
		{
			if (input == null)
				throw new ArgumentNullException("input");
			this.Input = input;
		}

		/// <summary>
		/// The text input that the caller wrapped this object around.
		/// </summary>
		protected readonly TextReader Input;

		/// <summary>
		/// Reads up to the specified number of characters from the input.
		/// </summary>
		/// <param name="buffer">The character array where the read characters are stored.</param>
		/// <param name="atIndex">The offset into the buffer at which to begin storing the read characters.</param>
		/// <param name="count">The maximum number of characters to read.</param>
		/// <returns>The actual number of characters read, or zero.</returns>
		protected override int LoadCharacters(char[] buffer, int atIndex, int count)
		{
			return Input.Read(buffer, atIndex, count);
		}
	}

	/// <summary>
	/// Encpasulates a ScannerReader and provides extended capabilities, particularly parser extentions and look-ahead protection. Useful
	/// for G4 and LL(k).
	/// </summary>
	[DebuggerStepThrough]
	public class TapScannerReader : ScannerReader
	{
		/// <summary>
		/// Shares the committed state and buffer contents of its parent but reads from a lookahead
		/// TextReader, so consuming through it leaves the parent's input unaffected.
		/// </summary>
		private class LookaheadScannerReader : ScannerReader
		{
			public LookaheadScannerReader(TapScannerReader reader)
				: base(((TapTextReader) reader.Input).CreateLookaheadReader(), reader)
			{
			}
		}

		/// <summary>
		/// Initializes a new instance of the ScannerReader class on the specified text input, with an initial position of zero.
		/// </summary>
		/// <param name="input">The text input to wrap this object around.</param>
		public TapScannerReader(TextReader input)
			: base(new TapTextReader(input))
		{
		}

		/// <summary>
		/// Initializes a new instance of the ScannerReader class on the specified text input, with an initial position of zero.
		/// </summary>
		/// <param name="input">The text input to wrap this object around.</param>
		/// <param name="initialCommitedLocation">The initial location in the input.</param>
		/// <param name="initialCommitedPosition">The initial zero-based position (number of chraacters) in the input.</param>
		public TapScannerReader(TextReader input, ParseLocation initialCommitedLocation, int initialCommitedPosition)
			: base(new TapTextReader(input), initialCommitedLocation, initialCommitedPosition)
		{
		}

		/// <summary>
		/// Private copy constructor that is not called within this class.
		/// </summary>
		private TapScannerReader(TextReader input, AbstractScannerReader copyScannerReader)
			: base(new TapTextReader(input), copyScannerReader)
		{
		}

		/// <summary>
		/// Creates a lookahead reader, with same location and position as this object, and with an initial non-consumed state.
		/// </summary>
		/// <returns>An AbstractScannerReader instance that capture characters for look-ahead.</returns>
		public AbstractScannerReader CreateLookaheadReader()
		{
			lock (SyncRoot)
			{
				// Built under the lock so that the copied buffer and counters form one consistent
				// snapshot.
				return new LookaheadScannerReader(this);
			}
		}
	}
}
