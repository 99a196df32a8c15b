/*
 * Redecorates text by running one IHighlightingProvider over each line in turn, carrying the span
 * left open by one line into the next. Each line's entry is a PrivateHighlightedWordCollection
 * that records the span it entered with and the span it left with. Redecorate starts at the edited
 * line and goes past the edited range until a line's recorded entering span is the same object as
 * the span now arriving, then raises LinesChanged for the rebuilt lines.
 */
using System;
using MELMEREN.Threading;
using MELMEREN.SourceCode;

namespace MELMEREN.TextDocument
{
	public class DefaultHighlightingDecorator : AbstractHighlightingDecorator
	{
		#region Constructors

		public DefaultHighlightingDecorator(IHighlightingProvider highlightingProvider)
		{
			if (highlightingProvider == null)
				throw new ArgumentNullException("highlightingProvider");
			this.highlightingProvider = highlightingProvider;
		}

		#endregion Constructor

		#region Class data

		private readonly IHighlightingProvider highlightingProvider;

		protected IHighlightingProvider HighlightingProvider { get { return highlightingProvider; } }

		#endregion Class data

		private class PrivateHighlightedWordCollection : DefaultHighlightedWordCollection
		{
			public PrivateHighlightedWordCollection(IReaderWriterLock syncLock, ITextLine line,
				IHighlightingProvider highlightingProvider, IHighlightingOpenSpanValue enterOpenSpan)
				: base(syncLock) { ReparseImpl(line, highlightingProvider, enterOpenSpan); }

			/// <summary>
			/// Takes the old lock, switches to the decorator's lock, then parses the line again.
			/// </summary>
			public void Reparse(IReaderWriterLock syncLock, ITextLine line,
				IHighlightingProvider highlightingProvider, IHighlightingOpenSpanValue enterOpenSpan)
			{
				using (SyncLock.AcquireWriter())
				{
					SyncLock = syncLock;
					ReparseImpl(line, highlightingProvider, enterOpenSpan);
				}
			}

			private IHighlightingOpenSpanValue enterOpenSpan;
			private IHighlightingOpenSpanValue leaveOpenSpan;
			public IHighlightingOpenSpanValue EnterOpenSpan { get { return enterOpenSpan; } }
			public IHighlightingOpenSpanValue LeaveOpenSpan { get { return leaveOpenSpan; } }

			/// <summary>
			/// Parses the whole line, reusing existing words in place and appending new ones, then
			/// drops leftover words and records the span still open at the line end.
			/// </summary>
			private void ReparseImpl(ITextLine line,
				IHighlightingProvider highlightingProvider, IHighlightingOpenSpanValue enterOpenSpan)
			{
				if (line == null)
					throw new ArgumentNullException("line");
				this.enterOpenSpan = enterOpenSpan;

				using (line.SyncLock.AcquireReader())
				using (highlightingProvider.SyncLock.AcquireWriter())
				{
					highlightingProvider.Acquire(line, 0, line.Length, enterOpenSpan);
					try
					{
						int offset;
						int length;
						TextColorConfiguration config;
						Editor.IDocumentTextRenderer textRenderer;
						int wordIndex = 0;

						while (highlightingProvider.Get(out offset, out length, out config, out textRenderer))
						{
							DefaultHighlightedWord word;
							if (wordIndex < Count)
								word = (DefaultHighlightedWord)this[wordIndex];
							else
								Add(word = new DefaultHighlightedWord());
							word.Set(offset, length, config, textRenderer);
							wordIndex++;
						}
						RemoveTail(wordIndex);
						leaveOpenSpan = highlightingProvider.OpenSpan;
					}
					finally { highlightingProvider.Release(line); }
				}
			}
		}

		protected override void Redecorate(TextCoordinates start, TextCoordinates end)
		{
			using (SyncLock.AcquireWriter())
			{
				if (Text != null)
				{
					PrivateHighlightedWordCollection words;
					IHighlightingOpenSpanValue enterOpenSpan;
					int stopLine;
					TextCoordinates coords = default(TextCoordinates);
					using (Text.SyncLock.AcquireReader())
					using (Text.Lines.SyncLock.AcquireReader())
					{
						if (start.Line > 0)
						{
							words = InnerLines[start.Line - 1] as PrivateHighlightedWordCollection;
							enterOpenSpan = words.LeaveOpenSpan;
						}
						else
							enterOpenSpan = highlightingProvider.StartingOpenSpan;

						var lines = Text.Lines;
						stopLine = lines.Count;
						coords.Line = start.Line;
						while (coords.Line < stopLine)
						{
							ITextLine line = lines[coords.Line];
							words = InnerLines[coords.Line] as PrivateHighlightedWordCollection;

							#region Check abortness

							if (coords.Line > end.Line
								&& (words == null || ReferenceEquals(words.EnterOpenSpan, enterOpenSpan)))
								break;

							#endregion Aborted well

							#region Reparse!

							if (words == null)
								InnerLines[coords.Line] = words = new PrivateHighlightedWordCollection(SyncLock, line, highlightingProvider, enterOpenSpan);
							else
								words.Reparse(SyncLock, line, highlightingProvider, enterOpenSpan);
							enterOpenSpan = words.LeaveOpenSpan;
							coords.Line++;

							#endregion Reparsed
						}

						start.Character = 0;
						coords.Character = 0;
						FireLinesChanged(new TextChangeEventArgs(start, coords));
					}
				}
			}
		}
	}
}
