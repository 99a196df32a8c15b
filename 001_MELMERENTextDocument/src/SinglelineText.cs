using System;
using MELMEREN.SourceCode;
using MELMEREN.Threading;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// A text that supports obly a single line.
	/// </summary>
	public class SinglelineText : IText, ITextLineCollection, ITextLine, ISynchronized
	{
		/// <summary>
		/// The only store of the contents. SyncLock is taken from it, so every access locks on the
		/// buffer's own lock.
		/// </summary>
		private readonly ITextBufferController textBuffer;
		
		/// <overloads>
		/// Initializes an instance of <see cref="SinglelineText"/>.
		/// </overloads>
		/// <summary>
		/// Initializes an instance of <see cref="SinglelineText"/> with a new synchronization object.
		/// </summary>
		public SinglelineText() : this(new ReaderWriterLock())
		{
		}
		
		/// <summary>
		/// Initializes an instance of <see cref="SinglelineText"/> with a new gap text buffer.
		/// </summary>
		/// <param name="syncLock">The synchronization object used by the text buffer.</param>
		public SinglelineText(IReaderWriterLock syncLock) : this(new GapTextBuffer(syncLock))
		{
		}
		
		/// <summary>
		/// Initializes an instance of <see cref="SinglelineText"/>.
		/// </summary>
		/// <param name="textBuffer">The text buffer holding the contents.</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="textBuffer"/> is <c>Null</c>.
		/// </exception>
		public SinglelineText(ITextBufferController textBuffer)
		{
			if (textBuffer == null)
				throw new ArgumentNullException("textBuffer");
			
			this.textBuffer = textBuffer;
			// Subscribing here means edits made directly on TextBuffer also raise Changing and
			// Changed.
			this.textBuffer.Changing += new TextBufferChangeEventHandler(textBuffer_Changing);
			this.textBuffer.Changed += new TextBufferChangeEventHandler(textBuffer_Changed);
		}
		
		#region ISynchronized Members

		/// <inherit-doc/>
		public IReaderWriterLock SyncLock
		{
			get { return textBuffer.SyncLock; }
		}
		#endregion
		
		#region IText Members

		/// <inherit-doc/>
		public string Contents
		{
			get { return textBuffer.Text; }
			set { textBuffer.Text = value; }
		}
		
		/// <inherit-doc/>
		public int Length
		{
			get { return textBuffer.Length; }
		}
		
		/// <inherit-doc/>
		public ITextLineCollection Lines
		{
			get { return this; }
		}
		
		/// <inherit-doc/>
		public ILineDelimiterService LineDelimiterFinder
		{
			// This service never finds a delimiter, so a line break inserted here stays part of
			// the single line.
			get { return NullLineDelimiterService.Instance; }
		}
		
		/// <inherit-doc/>
		public string Substring(TextCoordinates start, TextCoordinates end)
		{
			using (SyncLock.AcquireReader())
			{
				int length = textBuffer.Length;
				
				// Only line 0 exists. Character may equal the length, meaning the position after
				// the last character.
				if (start.Line != 0 || start.Character < 0 || start.Character > length)
					throw new ArgumentOutOfRangeException("start");
					
				// End may not precede start. Equal coordinates give an empty range.
				if (end.Line != 0 || end.Character < start.Character || end.Character > length)
					throw new ArgumentOutOfRangeException("end");
					
				return textBuffer.Substring(start.Character, end.Character - start.Character);
			}
		}
		
		/// <inherit-doc/>
		public int SubstringLength(TextCoordinates start, TextCoordinates end)
		{
			using (SyncLock.AcquireReader())
			{
				int length = textBuffer.Length;
				
				if (start.Line != 0 || start.Character < 0 || start.Character > length)
					throw new ArgumentOutOfRangeException("start");
					
				if (end.Line != 0 || end.Character < start.Character || end.Character > length)
					throw new ArgumentOutOfRangeException("end");
					
				return end.Character - start.Character;
			}
		}
		
		/// <inherit-doc/>
		public void Replace(TextCoordinates start, TextCoordinates end, string withText)
		{
			using (SyncLock.AcquireWriter())
			{
				int length = textBuffer.Length;
				
				if (start.Line != 0 || start.Character < 0 || start.Character > length)
					throw new ArgumentOutOfRangeException("start");
					
				if (end.Line != 0 || end.Character < start.Character || end.Character > length)
					throw new ArgumentOutOfRangeException("end");
					
				// This overload does not check withText for null itself.
				textBuffer.Replace(start.Character, end.Character - start.Character, withText);
			}
		}
		
		/// <inherit-doc/>
		public void Replace(TextCoordinates start, TextCoordinates end, string withText, out TextCoordinates newEnd)
		{
			if (withText == null)
				throw new ArgumentNullException("withText");
				
			Replace(start, end, withText);
			// Computed from the start after the replace. For start (0,4) and "abc", newEnd is
			// (0,7).
			newEnd = new TextCoordinates(0, start.Character + withText.Length);
		}
		
		/// <inherit-doc/>
		public event TextChangingEventHandler Changing;
		
		/// <inherit-doc/>
		public event TextReplaceEventHandler PriorityChanged;
		
		/// <inherit-doc/>
		public event TextReplaceEventHandler Changed;
		#endregion
		
		/// <summary>
		/// Gets the text buffer holding the contents.
		/// </summary>
		public ITextBufferController TextBuffer
		{
			get { return textBuffer; }
		}
		
		private void FireChanged(TextCoordinates start, TextCoordinates end, TextCoordinates newEnd)
		{
			TextReplaceEventArgs e = new TextReplaceEventArgs(start, end, newEnd);
			
			// PriorityChanged handlers always run before Changed handlers for the same change.
			TextReplaceEventHandler handler = PriorityChanged;
			if (handler != null)
				handler(this, e);
				
			handler = Changed;
			if (handler != null)
				handler(this, e);
		}
		
		private void textBuffer_Changing(object sender, TextBufferChangeEventArgs e)
		{
			TextChangingEventHandler handler = Changing;
			if (handler != null)
				handler(this, new TextChangingEventArgs(
					new TextCoordinates(0, e.AtOffset),
					new TextCoordinates(0, e.AtOffset + e.Length),
					e.ReplacedWith));
		}
		
		private void textBuffer_Changed(object sender, TextBufferChangeEventArgs e)
		{
			// For offset 2, with 3 characters replaced by "xy", this gives start (0,2), end (0,5)
			// and newEnd (0,4).
			FireChanged(
				new TextCoordinates(0, e.AtOffset),
				new TextCoordinates(0, e.AtOffset + e.Length),
				new TextCoordinates(0, e.AtOffset + e.ReplacedWith.Length));
		}
		
		#region ITextLineCollection Members

		/// <inherit-doc/>
		int ITextLineCollection.Count
		{
			// There is always exactly one line. The indexer ignores its index and returns this
			// object.
			get { return 1; }
		}
		
		/// <inherit-doc/>
		ITextLine ITextLineCollection.this[int index]
		{
			get { return this; }
		}

		#endregion

		#region ITextLine Members

		/// <inherit-doc/>
		public IText Text
		{
			get { return this; }
		}
				
		/// <inherit-doc/>
		public char this[int index]
		{
			get
			{
				using (SyncLock.AcquireReader())
				{
					if (index < 0 || index >= textBuffer.Length)
						throw new ArgumentOutOfRangeException("index");
							
					return textBuffer[index];
				}
			}
			set
			{
				using (SyncLock.AcquireWriter())
				{
					if (index < 0 || index >= textBuffer.Length)
						throw new ArgumentOutOfRangeException("index");
						
					textBuffer[index] = value;
				}
			}
		}
		
		/// <inherit-doc/>
		public string Substring(int atIndex)
		{
			using (SyncLock.AcquireReader())
			{
				// A negative atIndex is rejected by the two-argument overload.
				return Substring(atIndex, textBuffer.Length - atIndex);
			}
		}
		
		/// <inherit-doc/>
		public string Substring(int atIndex, int length)
		{
			if (atIndex < 0)
				throw new ArgumentOutOfRangeException("atIndex");
				
			// An overflowing or negative length makes total smaller than atIndex, which is
			// rejected inside the lock.
			int total = atIndex + length;
			
			using (SyncLock.AcquireReader())
			{
				if (total < atIndex || total > textBuffer.Length)
					throw new ArgumentOutOfRangeException("length");
					
				return textBuffer.Substring(atIndex, length);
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
				if (total < atIndex || total > textBuffer.Length)
					throw new ArgumentOutOfRangeException("length");

				textBuffer.CopyTo(buffer, index, atIndex, length);
			}
		}
		
		/// <summary>
		/// Replaces text in the line with a new text.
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
				
			// An overflowing or negative length makes total smaller than atIndex, which is
			// rejected inside the lock.
			int total = atIndex + length;

			using (SyncLock.AcquireWriter())
			{
				if (total < atIndex || total > textBuffer.Length)
					throw new ArgumentOutOfRangeException("length");

				textBuffer.Replace(atIndex, length, withText);
			}
		}

		/// <inherit-doc/>
		public void Replace(int atIndex, int length, string withText, out TextCoordinates newEnd)
		{
			if (withText == null)
				throw new ArgumentNullException("withText");

			Replace(atIndex, length, withText);
			// For atIndex 2 and "xyz", newEnd is (0,5).
			newEnd = new TextCoordinates(0, atIndex + withText.Length);
		}
		#endregion
	}
}
