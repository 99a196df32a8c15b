/*
 * Keeps one highlighted word collection per line of an attached IText and rebuilds those
 * collections as the text changes. The per-line entries live in the nested LineCollection, a gap
 * buffer whose Count follows the text's line count. Setting Text resizes the buffer and runs
 * Reparse over the whole text. Each PriorityChanged replacement inserts or removes entries by the
 * change in line count, then calls the abstract Redecorate on the replaced range. Subclasses
 * implement Redecorate and can use DecorateLine, DecorateLines and DecorateBlock, which reuse
 * existing collections and words through GetWordCollection and GetWord.
 */
using System;

using MELMEREN.Threading;
using MELMEREN.SourceCode;
using MELMEREN.TextDocument.Editor;

namespace MELMEREN.TextDocument
{
	public abstract class AbstractHighlightingDecorator : DisposableObject, IHighlightingDecorator
	{
		#region Constructors

		/// <summary>
		///		Initializes a new instance with the default thread synchronization lock.
		/// </summary>
		public AbstractHighlightingDecorator()
		{
			syncLock = new ReaderWriterLock();
			// The line buffer starts with one null entry, so a decorator without text still
			// reports a single line.
			InnerLines = new LineCollection(this);
		}

		#region Clear-up

		/// <summary>
		/// Only a managed dispose detaches the PriorityChanged handler, after which edits of the
		/// old text no longer reach this decorator.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				if (text != null)
				{
					text.PriorityChanged -= text_PriorityChanged;
					text = null;
				}
			base.Dispose(disposing);
		}

		#endregion Clear-up

		#endregion Constructors

		#region Class data

		private readonly ReaderWriterLock syncLock;
		private IText text;

		/// <summary>
		/// One entry per text line, in the same order; an entry stays null until Redecorate fills
		/// it.
		/// </summary>
		protected readonly LineCollection InnerLines;

		#endregion Class data

		#region IHighlightingDecorator Members

		public IReaderWriterLock SyncLock { get { return syncLock; } }

		public IText Text
		{
			get
			{
				using (syncLock.AcquireReader()) return text;
			}
			set
			{
				using (syncLock.AcquireWriter())
				{
					// A fresh delegate still removes the earlier subscription, because delegates
					// compare equal by target and method.
					var textPriorityChanged = new TextReplaceEventHandler(text_PriorityChanged);
					if (text != null) text.PriorityChanged -= textPriorityChanged;
					text = value;
					if (text != null) text.PriorityChanged += textPriorityChanged;
					// Resizes the buffer to the new line count, or to zero when value is null;
					// Reparse then redecorates from the first line to the end, or resets to one
					// line when there is no text.
					InnerLines.ExpandShrink(text != null ? text.Lines.Count : 0);

					Reparse();
				}
			}
		}

		public IHighlightedLineCollection Lines { get { return InnerLines; } }

		public void Reparse()
		{
			using (SyncLock.AcquireWriter())
			{
				if (text != null)
				{
					TextCoordinates stopCoords;

					using (text.SyncLock.AcquireReader())
					{
						// Stop point is the end of the last line: with 3 lines whose last has
						// length 3, (3,0) becomes (2,3); with no lines it stays (0,0).
						stopCoords = new TextCoordinates(text.Lines.Count, 0);
						if (stopCoords.Line > 0)
							stopCoords.Character = text.Lines[--stopCoords.Line].Length;

						// Redecorate runs while the text's reader lock is held, so the lines
						// cannot change under it.
						Redecorate(TextCoordinates.Zero, stopCoords);
					}
				}
				else
				{
					// Without text the buffer goes back to a single null entry, as after
					// construction, and listeners are told that the range from zero to zero
					// changed.
					InnerLines.Remove(0, InnerLines.Count);
					InnerLines.Insert(0, 1);
					FireLinesChanged(new TextChangeEventArgs(TextCoordinates.Zero, TextCoordinates.Zero));
				}
			}
		}

		protected abstract void Redecorate(TextCoordinates start, TextCoordinates end);

		public event TextChangeEventHandler LinesChanged;

		protected void FireLinesChanged(TextChangeEventArgs e)
		{
			// Copying the delegate first keeps a concurrent unsubscribe from making it null
			// between the test and the call.
			var myChanged = LinesChanged;
			if (myChanged != null) myChanged(this, e);
		}

		#endregion IHighlightingDecorator Members

		#region Protected line collection

		/// <summary>
		/// Gap buffer of per-line entries: logical index i is stored at data[i] before gapStart and
		/// at data[i + gapLength] from gapStart on, so an edit only shifts the entries between the
		/// old and new gap positions. Count, the indexer and the editing members take the owning
		/// decorator's lock.
		/// </summary>
		protected class LineCollection : IHighlightedLineCollection
		{
			#region Gap sizes

			/// <summary>
			/// PlaceGap moves the gap in place while its leftover size stays within
			/// minGapLength..maxGapLength; otherwise it reallocates with midGapLength spare slots
			/// beyond those being used.
			/// </summary>
			private const int minGapLength = 0;
			private const int midGapLength = 64;
			private const int maxGapLength = 256;

			#endregion Gap sizes

			#region Constructors

			public LineCollection(AbstractHighlightingDecorator decorator)
			{
				if (decorator == null)
					throw new ArgumentNullException("decorator");
				this.decorator = decorator;
				// An array of 64 with a 63-slot gap starting at 1 gives Count 1: one null entry at
				// index 0.
				data = new IHighlightedWordCollection[midGapLength];
				gapStart = 1;
				gapLength = midGapLength - 1;
			}

			#endregion Constructors

			#region Class data

			private readonly AbstractHighlightingDecorator decorator;

			//Data stores as "actual data. gap, actual data"
			IHighlightedWordCollection[] data;
			private int gapStart;
			private int gapLength;
			#endregion Class data

			#region IHighlightedLineCollection Members

			public IHighlightingDecorator Decorator { get { return decorator; } }
			public int Count { get { using (decorator.SyncLock.AcquireReader()) return data.Length - gapLength; } }
			/// <summary>
			/// Example: with gapStart 2 and gapLength 5, index 1 reads data[1] and index 2 reads
			/// data[7].
			/// </summary>
			public IHighlightedWordCollection this[int index]
			{
				get
				{
					using (decorator.SyncLock.AcquireReader())
						return data[index < gapStart ? index : gapLength + index];
				}
				set
				{
					using (decorator.SyncLock.AcquireWriter())
						data[index < gapStart ? index : gapLength + index] = value;
				}
			}
			/// <summary>
			/// Reaches newCount by adding or dropping entries at the gap, not at the end. Growth
			/// inserts null entries at gapStart. Shrinking drops the entries just before the gap,
			/// then those just after it: with gapStart 2, gapLength 5 and Count 6, shrinking to 1
			/// clears data[0..2) and data[7..10) and leaves gapStart 0 and gapLength 10.
			/// </summary>
			public void ExpandShrink(int newCount)
			{
				if (newCount < 0) throw new ArgumentOutOfRangeException("newCount");

				using (decorator.SyncLock.AcquireWriter())
				{
					int count = data.Length - gapLength;
					if (newCount > count)
					{
						newCount -= count;
						PlaceGap(gapStart, newCount);
						// Clears the newly claimed slots so the added entries read as null rather
						// than as stale words.
						Array.Clear(data, gapStart, newCount);
						gapStart += newCount;
						gapLength -= newCount;
					}
					else if (newCount < count)
					{
						count -= newCount;
						if (count > gapStart)
						{
							int oldGapStart = gapStart;
							int oldGapLength = gapLength;
							gapStart = 0;
							gapLength += count;
							Array.Clear(data, 0, oldGapStart);
							Array.Clear(data, oldGapStart + oldGapLength, count - oldGapStart);
						}
						else
						{
							gapStart -= count;
							gapLength += count;
							Array.Clear(data, gapStart, count);
						}
					}
				}
			}

			public void Insert(int atIndex, IHighlightedWordCollection words)
			{
				if (words == null)
					throw new ArgumentNullException("words");

				if (atIndex < 0)
					throw new ArgumentOutOfRangeException("atIndex");

				using (decorator.SyncLock.AcquireWriter())
				{
					// atIndex may equal Count, which appends.
					if (atIndex > data.Length - gapLength)
						throw new ArgumentOutOfRangeException("length");

					PlaceGap(atIndex, 1);
					// PlaceGap leaves gapStart equal to atIndex, so the collection goes into the
					// first gap slot and the gap shrinks by one.
					data[atIndex] = words;
					gapStart++;
					gapLength--;
				}
			}

			public void Insert(int atIndex, int count)
			{
				if (atIndex < 0)
					throw new ArgumentOutOfRangeException("atIndex");

				using (decorator.SyncLock.AcquireWriter())
				{
					if (atIndex > data.Length - gapLength)
						throw new ArgumentOutOfRangeException("length");

					// The new slots are cleared only after the gap has moved to atIndex, so the
					// count added entries read as null.
					PlaceGap(atIndex, count);
					gapStart += count;
					gapLength -= count;
					Array.Clear(data, atIndex, count);
				}
			}

			public void Remove(int atIndex, int count)
			{
				if (atIndex < 0)
					throw new ArgumentOutOfRangeException("atIndex");

				// Summing before the check lets a negative count or an int overflow show up as
				// lastIndex being smaller than atIndex.
				int lastIndex = atIndex + count;

				using (decorator.SyncLock.AcquireWriter())
				{
					if (lastIndex < atIndex || lastIndex > data.Length - gapLength)
						throw new ArgumentOutOfRangeException("count");

					// The gap moves to just after the removed block and is then widened backwards
					// over it, so removing 3 entries at 2 leaves gapStart 2. With nothing used
					// from the gap, PlaceGap reallocates only when gapLength exceeds 256, cutting
					// it to 64 first.
					PlaceGap(atIndex + count, 0);
					gapStart -= count;
					gapLength += count;
					Array.Clear(data, gapStart, count);
				}
			}

			/// <summary>
			/// Makes the gap begin at logical offset atOffset with at least gapToUse slots; callers
			/// adjust gapStart and gapLength themselves afterwards. Example: gapLength 63 and
			/// gapToUse 1 leave 62, within 0..256, so entries are just copied across the gap;
			/// gapToUse 100 would leave -37, so a new array with a gap of 164 is made.
			/// </summary>
			private void PlaceGap(int atOffset, int gapToUse)
			{
				int tmpGap = gapLength - gapToUse;

				if (minGapLength <= tmpGap && tmpGap <= maxGapLength)
				{
					#region Move in gap

					if (atOffset != gapStart)
					{
						// Moving left copies entries atOffset..gapStart-1 to the far side of the
						// gap; moving right copies the entries after the gap down to its start.
						if (atOffset < gapStart)
							Array.Copy(data, atOffset, data, atOffset + gapLength, gapStart - atOffset);
						else
							Array.Copy(data, gapStart + gapLength, data, gapStart, atOffset - gapStart);
						gapStart = atOffset;
					}

					#endregion Moved
				}
				else
				{
					#region Reallocate

					tmpGap = midGapLength + gapToUse;
					var newData = new IHighlightedWordCollection[data.Length + tmpGap - gapLength];

					if (gapLength > 0)
					{
						int oldAfterGap = gapStart + gapLength, newAtOffset = atOffset + tmpGap;

						// Each branch copies the entries before atOffset, then the rest to after
						// the new gap, skipping the old gap.
						if (atOffset < gapStart)
						{
							Array.Copy(data, 0, newData, 0, atOffset);
							Array.Copy(data, atOffset, newData, newAtOffset, gapStart - atOffset);
							Array.Copy(data, oldAfterGap, newData, tmpGap + gapStart, data.Length - oldAfterGap);
						}
						else
						{
							Array.Copy(data, 0, newData, 0, gapStart);
							Array.Copy(data, oldAfterGap, newData, gapStart, atOffset - gapStart);
							int oldAtOffset = gapLength + atOffset;
							Array.Copy(data, oldAtOffset, newData, newAtOffset, data.Length - oldAtOffset);
						}
					}
					else
					{
						// With no gap, the entries simply split at atOffset.
						Array.Copy(data, 0, newData, 0, atOffset);
						Array.Copy(data, atOffset, newData, atOffset + tmpGap, newData.Length - (atOffset + tmpGap));
					}

					data = newData;
					gapStart = atOffset;
					gapLength = tmpGap;

					#endregion Realloc
				}
			}

			#endregion

		}

		#endregion Protected line collecton

		#region Protected redecorator utilities

		/// <summary>
		/// Runs the provider over length characters of line from startIndex, entering with
		/// enterOpenSpan, and writes each reported word into words from wordIndex on. Afterwards
		/// wordIndex is the next unused slot and startIndex the end of the last word, unchanged if
		/// none was reported. The return value is the span open when the segment ends, for the next
		/// segment to enter with. Release runs even when Get throws; words past wordIndex are left
		/// for the caller to trim.
		/// </summary>
		protected static IHighlightingOpenSpanValue DecorateLine(ITextLine line,
			ref int startIndex, int length, DefaultHighlightedWordCollection words, ref int wordIndex,
			IHighlightingProvider provider, IHighlightingOpenSpanValue enterOpenSpan)
		{
			if (line == null)
				throw new ArgumentNullException("line");
			if (words == null)
				throw new ArgumentNullException("words");
			if (provider == null)
				throw new ArgumentNullException("provider");

			using (provider.SyncLock.AcquireWriter())
			{
				if (length < 0 || startIndex + length > line.Length)
					throw new ArgumentOutOfRangeException("length");
				if (wordIndex < 0 || wordIndex > words.Count)
					throw new ArgumentOutOfRangeException("wordIndex");
				provider.Acquire(line, startIndex, length, enterOpenSpan);
				try
				{
					int offset;
					int tmpLength;
					TextColorConfiguration config;
					Editor.IDocumentTextRenderer textRenderer;
					while (provider.Get(out offset, out tmpLength, out config, out textRenderer))
					{
						GetWord(words, wordIndex).Set(offset, tmpLength, config, textRenderer);
						wordIndex++;
						startIndex = offset + tmpLength;
					}
					return provider.OpenSpan;
				}
				finally { provider.Release(line); }
			}
		}

		protected void DecorateLines(ITextLineCollection lines, IReaderWriterLock syncLock,
			int startLine, int endLine, TextColorConfiguration configuration, Editor.IDocumentTextRenderer textRenderer)
		{
			if (lines == null)
				throw new ArgumentNullException("lines");
			if (syncLock == null)
				throw new ArgumentNullException("syncLock");
			if (startLine > endLine || endLine > lines.Count)
				throw new ArgumentOutOfRangeException("stopCoords");
			if (configuration == null)
				throw new ArgumentNullException("configuration");

			while (startLine < endLine)
			{
				DefaultHighlightedWordCollection words = GetWordCollection(startLine, syncLock);

				GetWord(words, 0).Set(0, lines[startLine].Length, configuration, textRenderer);
				words.RemoveTail(1);
				startLine++;
			}
		}

		protected void DecorateBlock(ITextLineCollection lines, IReaderWriterLock syncLock,
			ref TextCoordinates coords, ref DefaultHighlightedWordCollection words, ref int wordIndex, TextCoordinates stopCoords,
			TextColorConfiguration configuration, Editor.IDocumentTextRenderer textRenderer)
		{
			if (lines == null)
				throw new ArgumentNullException("lines");
			if (syncLock == null)
				throw new ArgumentNullException("syncLock");
			if (coords > stopCoords || stopCoords.Line >= lines.Count)
				throw new ArgumentOutOfRangeException("stopCoords");
			if (words == null)
				throw new ArgumentNullException("words");
			if (configuration == null)
				throw new ArgumentNullException("configuration");

			if (coords.Line == stopCoords.Line)
			{
				GetWord(words, wordIndex).Set(coords.Character, stopCoords.Character - coords.Character,
					configuration, textRenderer);
				wordIndex++;
			}
			else
			{
				GetWord(words, wordIndex).Set(coords.Character, lines[coords.Line].Length - coords.Character,
					configuration, textRenderer);
				words.RemoveTail(wordIndex + 1);

				while (++coords.Line < stopCoords.Line)
				{
					words = GetWordCollection(coords.Line, syncLock);

					GetWord(words, 0).Set(0, lines[coords.Line].Length, configuration, textRenderer);
					words.RemoveTail(1);
				}

				words = GetWordCollection(coords.Line, syncLock);

				GetWord(words, 0).Set(0, stopCoords.Character, configuration, textRenderer);
				wordIndex = 1;
			}

			coords.Character = stopCoords.Character;
		}

		protected IHighlightingOpenSpanValue DecorateBlock(ITextLineCollection lines, IReaderWriterLock syncLock,
			ref TextCoordinates coords, ref DefaultHighlightedWordCollection words, ref int wordIndex, TextCoordinates stopCoords,
			IHighlightingProvider provider, IHighlightingOpenSpanValue enterOpenSpan)
		{
			if (lines == null)
				throw new ArgumentNullException("lines");
			if (syncLock == null)
				throw new ArgumentNullException("syncLock");
			if (coords > stopCoords || stopCoords.Line >= lines.Count)
				throw new ArgumentOutOfRangeException("stopCoords");
			if (words == null)
				throw new ArgumentNullException("words");
			if (provider == null)
				throw new ArgumentNullException("provider");

			if (coords.Line == stopCoords.Line)
				enterOpenSpan = DecorateLine(lines[coords.Line], ref coords.Character,
					stopCoords.Character - coords.Character, words, ref wordIndex,
					provider, enterOpenSpan);
			else
			{
				var line = lines[coords.Line];
				enterOpenSpan = DecorateLine(line, ref coords.Character,
					line.Length - coords.Character, words, ref wordIndex, provider, enterOpenSpan);
				words.RemoveTail(wordIndex);

				while (++coords.Line < stopCoords.Line)
				{
					coords.Character = 0;

					words = GetWordCollection(coords.Line, syncLock);
					wordIndex = 0;

					line = lines[coords.Line];
					enterOpenSpan = DecorateLine(line, ref coords.Character,
						line.Length, words, ref wordIndex, provider, enterOpenSpan);
					words.RemoveTail(wordIndex);
				}

				coords.Character = 0;

				words = GetWordCollection(coords.Line, syncLock);
				wordIndex = 0;

				line = lines[coords.Line];
				enterOpenSpan = DecorateLine(line, ref coords.Character,
					stopCoords.Character, words, ref wordIndex, provider, enterOpenSpan);

			}
			return enterOpenSpan;
		}

		/// <summary>
		/// Reuses the line's entry when it is a DefaultHighlightedWordCollection, switching it to
		/// syncLock; a null or other entry is replaced by a new collection stored in the buffer.
		/// </summary>
		protected DefaultHighlightedWordCollection GetWordCollection(int lineNumber, IReaderWriterLock syncLock)
		{
			var words = InnerLines[lineNumber] as DefaultHighlightedWordCollection;
			if (words == null) InnerLines[lineNumber] = words = new DefaultHighlightedWordCollection(syncLock);
			else words.SyncLock = syncLock;
			return words;
		}

		/// <summary>
		/// An index equal to Count appends a new word; a lower index reuses the word there,
		/// replacing it only when it is not a DefaultHighlightedWord.
		/// </summary>
		protected static DefaultHighlightedWord GetWord(DefaultHighlightedWordCollection words, int wordIndex)
		{
			if (words == null)
				throw new ArgumentNullException("words");
			if (wordIndex < 0 || wordIndex > words.Count)
				throw new ArgumentOutOfRangeException("wordIndex");

			DefaultHighlightedWord word;

			if (wordIndex < words.Count)
				using (words.SyncLock.AcquireWriter())
				{
					word = words[wordIndex] as DefaultHighlightedWord;
					if (word == null) words[wordIndex] = word = new DefaultHighlightedWord();
				}
			else
				words.Add(word = new DefaultHighlightedWord());
			return word;
		}

		#endregion

		#region Private utilities

		private void text_PriorityChanged(object sender, TextReplaceEventArgs e)
		{
			using (SyncLock.AcquireWriter())
			{
				if (e.NewEnd.Line > e.End.Line)
					InnerLines.Insert(e.Start.Line + 1, e.NewEnd.Line - e.End.Line);
				else if (e.NewEnd.Line < e.End.Line)
					InnerLines.Remove(e.Start.Line + 1, e.End.Line - e.NewEnd.Line);

				Redecorate(e.Start, e.NewEnd);
			};
		}

		#endregion Private utilities

	}
}
