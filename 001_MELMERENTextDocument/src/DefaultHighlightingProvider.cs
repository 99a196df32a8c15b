/*
 * Highlighting without any real highlighting: each acquired line range comes back as a single word
 * with the default colors and no renderer. Callers call Acquire, then Get until it returns false,
 * then Release with the same line. A second Acquire before Release throws. The acquired line,
 * offset and length are shared state guarded by this instance's own lock.
 */
using System;
using MELMEREN.Threading;
using MELMEREN.TextDocument.Editor;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Provides a default, "non-highlighting" implementation for the <see cref="IHighlightingProvider"/> interface.
	/// </summary>
	public class DefaultHighlightingProvider: IHighlightingProvider, ISynchronized
	{
		#region Globals

		public static void Defaults(out TextColorConfiguration colorConf, out IDocumentTextRenderer textRenderer)
		{
			colorConf    = TextColorConfiguration.Default;
			textRenderer = null;
		}

		#endregion

		#region ISynchronized Members

		public IReaderWriterLock SyncLock
		{
			get { return this.syncLock; }
		}

		private readonly IReaderWriterLock	syncLock = new ReaderWriterLock();

		#endregion

		#region IHighlightingProvider Members

		public IHighlightingOpenSpanValue StartingOpenSpan
		{
			get { return null; }
		}
		
		public void Acquire(ITextLine line, int startIndex, int length, IHighlightingOpenSpanValue enterOpenSpan)
		{
			if (line == null) throw new ArgumentNullException("line");

			// Open spans are not supported here, so StartingOpenSpan and OpenSpan return null and
			// only null is accepted.
			if (enterOpenSpan != null) throw new ArgumentException("This argument is reserved and should be null.", "enterOpenSpan");

			int lineLength = line.Length;
			// startIndex may equal the line length when length is 0, which gives an empty range.
			if (startIndex < 0 || startIndex > lineLength) throw new ArgumentOutOfRangeException("startIndex");
			if (length < 0 || startIndex + length > lineLength) throw new ArgumentOutOfRangeException("length");
			
			using (this.SyncLock.AcquireWriter())
			{
				if (this.acquiredLine != null) throw new InvalidOperationException();

				this.acquiredLine = line;
				this.offset       = startIndex;
				this.length       = length;
			}
		}

		public void Release(ITextLine line)
		{
			if (line == null) throw new ArgumentNullException("line");

			using (this.SyncLock.AcquireWriter())
			{
				if (this.acquiredLine != line) throw new InvalidOperationException();

				this.acquiredLine = null;
			}
		}

		public IHighlightingOpenSpanValue OpenSpan
		{
			get { return null; }
		}

		public bool Get(
			out int wordOffset, out int wordLength, out TextColorConfiguration wordConfiguration,
			out IDocumentTextRenderer wordTextRenderer)
		{
			bool retVal;

			// A writer lock is needed because Get also advances offset and length.
			using (this.SyncLock.AcquireWriter())
			{
				if (this.acquiredLine == null) throw new InvalidOperationException();

				wordOffset = this.offset;
				wordLength = this.length;
				DefaultHighlightingProvider.Defaults(out wordConfiguration, out wordTextRenderer);

				// The first call hands out the whole range, and later calls return false. For
				// example, after Acquire(line, 4, 10), Get yields offset 4, length 10 and true,
				// and the next Get yields offset 14, length 0 and false.
				this.offset += this.length;
				this.length = 0;				

				retVal = wordLength > 0;
			}

			return retVal;
		}

		#endregion

		private ITextLine	acquiredLine;
		private int			offset,
							length;
	}	
}
