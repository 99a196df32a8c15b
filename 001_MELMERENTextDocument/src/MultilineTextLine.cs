using System;
using MELMEREN.SourceCode;
using MELMEREN.Threading;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Represents a section of document text, which physically occupies a single line.
	/// </summary>
	public class MultilineTextLine : LineSection, ITextLine
	{
		/// <summary>
		/// This line holds no characters of its own; it reads the range [Offset, Offset +
		/// ContentLength) of this shared buffer.
		/// </summary>
		private readonly MultilineText text;
		
		/// <summary>
		/// Initializes an instance of <see cref="MultilineTextLine"/>.
		/// </summary>
		/// <param name="lineTracker">The line tracker which manages this line section.</param>
		/// <param name="text">The multiline text buffer to which this text line belongs.</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="lineTracker"/> or <paramref name="text"/> is <c>Null</c>.
		/// </exception>
		public MultilineTextLine(LineTracker lineTracker, MultilineText text) : base(lineTracker)
		{
			if (text == null)
				throw new ArgumentNullException("text");
			
			this.text = text;
		}
		
		#region ITextLine Members

		/// <inherit-doc/>
		public IText Text
		{
			get {return text;}
		}
		
		/// <inherit-doc/>
		public string Contents
		{
			get
			{
				using (SyncLock.AcquireReader())
				{
					// Offset and ContentLength are read under the same reader lock, so both
					// describe one state of the buffer.
					return text.TextBuffer.Substring(Offset, ContentLength);
				}
			}
			set
			{
				using (SyncLock.AcquireWriter())	// No text sychronization here!
				{
					text.TextBuffer.Replace(Offset, ContentLength, value);
				}
			}
		}

		/// <inherit-doc/>
		int ITextLine.Length
		{
			get { return ContentLength; }
		}
		
		/// <inherit-doc/>
		public char this[int index]
		{
			get
			{
				using (SyncLock.AcquireReader())
				{
					if (index < 0 || index >= ContentLength)
						throw new ArgumentOutOfRangeException("index");
					
					return text.TextBuffer[Offset + index];
				}
			}
			set
			{
				using (SyncLock.AcquireWriter())	// No text sychronization here!
				{
					if (index < 0 || index >= ContentLength)
						throw new ArgumentOutOfRangeException("index");
					
					text.TextBuffer[Offset + index] = value;
				}
			}
		}
		
		/// <inherit-doc/>
		public string Substring(int atIndex)
		{
			using (SyncLock.AcquireReader())
			{
				// ContentLength is read inside the lock. A negative atIndex is rejected by the
				// two-argument overload.
				return Substring(atIndex, ContentLength - atIndex);
			}
		}
		
		/// <inherit-doc/>
		public string Substring(int atIndex, int length)
		{
			if (atIndex < 0)
				throw new ArgumentOutOfRangeException("atIndex");
				
			// The sum can wrap past int.MaxValue. The total < atIndex check below catches that,
			// and also a negative length (atIndex 3, length -1 gives total 2 and is rejected).
			int total = atIndex + length;

			using (SyncLock.AcquireReader())
			{
				if (total < atIndex || total > ContentLength)
					throw new ArgumentOutOfRangeException("length");
					
				return text.TextBuffer.Substring(Offset + atIndex, length);
			}
		}
		
		/// <inherit-doc/>
		public void CopyTo(char[] buffer, int index, int atIndex, int length)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			
			if (index < 0)
				throw new ArgumentOutOfRangeException("index");
						
			// Checked before locking, since the target array does not depend on the text.
			if (index + length > buffer.Length)
				throw new ArgumentOutOfRangeException("length");
				
			if (atIndex < 0)
				throw new ArgumentOutOfRangeException("atIndex");
				
			int total = atIndex + length;
			
			using (SyncLock.AcquireReader())
			{
				if (total < atIndex || total > ContentLength)
					throw new ArgumentOutOfRangeException("length");
					
				text.TextBuffer.CopyTo(buffer, index, Offset + atIndex, length);
			}
		}
		
		/// <summary>
		/// Replaces text in the current line with a new text.
		/// </summary>
		/// <param name="atIndex">Start of text to be replaced.</param>
		/// <param name="length">Length of text to be replaced.</param>
		/// <param name="withText">Text to replace.</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="withText"/> is <c>Null</c>.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="atIndex"/> is negative, greather then the length of contents or greather then the length of contents minus <paramref name="length"/>.
		/// </exception>
		public void Replace(int atIndex, int length, string withText)
		{
			if (withText == null)
				throw new ArgumentNullException("withText");

			if (atIndex < 0)
				throw new ArgumentOutOfRangeException("atIndex");
				
			int total = atIndex + length;

			using (SyncLock.AcquireWriter())
			{
				if (total < atIndex || total > ContentLength)
					throw new ArgumentOutOfRangeException("length");
					
				// No text sychronization here!
				text.TextBuffer.Replace(Offset + atIndex, length, withText);
			}
		}

		/// <inherit-doc/>
		public void Replace(int atIndex, int length, string withText, out TextCoordinates newEnd)
		{
			using (SyncLock.AcquireWriter())
			{
				// Holding this lock from the replace through the read keeps another replace from
				// overwriting newEndCoords in between.
				lock (text.newEndCoordsLock)
				{
					Replace(atIndex, length, withText);
					// Reads the end coordinates the owning text holds once the nested Replace has
					// returned.
					newEnd = text.newEndCoords;
				}
			}
		}
		#endregion
	}
}
