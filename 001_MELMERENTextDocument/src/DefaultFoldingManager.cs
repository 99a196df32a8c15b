/*
 * Keeps one document's fold markers and converts positions between full-text coordinates and the
 * folded view, where each top-level fold stands for one character. The fold set accepts only
 * FoldMarker instances and shares the marker group's reader/writer lock. The conversions walk
 * merged top-level folds in document order through FoldsWalker. A cached folded line count is
 * recomputed on demand and marked dirty when folds are added, removed or moved, or when the
 * document's line count changes. Replacing and Replaced form a two-phase pair around a text edit
 * and report that edit in folded coordinates to FoldedChanged subscribers.
 */
using System;

using MELMEREN.SourceCode;
using MELMEREN.Threading;

namespace MELMEREN.TextDocument
{
	public class DefaultFoldingManager : IFoldingManagerController, IDocumentCoordinatesTranslator
	{
		#region Private classes
		/// <summary>
		/// Holds only fold markers; the constructor hooks its Added, Removed and Moved events to
		/// invalidate the line count cache.
		/// </summary>
		private readonly IMarkerSet folds;
        /// <summary>
        /// Carries state from Replacing to Replaced. It holds the old range's end, converted to
        /// folded coordinates before the text changes, and the FoldedChanged subscribers captured
        /// at that moment, so the same handlers are invoked even if subscriptions change in
        /// between.
        /// </summary>
        private struct ReplacingData
        {
            public readonly TextCoordinates FoldedEnd;
            public readonly TextReplaceEventHandler FoldedChangedHandlers;
            public ReplacingData(TextCoordinates foldedEnd, TextReplaceEventHandler foldedChangedHandlers)
            {
                FoldedEnd = foldedEnd;
                FoldedChangedHandlers = foldedChangedHandlers;
            }
        }
        /// <summary>
        /// Starts dirty, so the first FoldedLineCount read computes the count. documentLineCount is
        /// the text line count seen at the last computation; text_Changed compares against it, so
        /// edits that keep the line count do not force a recount.
        /// </summary>
        private bool foldedLineCountCacheDirty = true;
        private int foldedLineCountCache = 0;
        private int documentLineCount = 0;

        /// <summary>
        /// Narrows DefaultMarkerSet through IsValidType, so Add throws ArgumentException for any
        /// marker that is not a FoldMarker.
        /// </summary>
        private class PrivateFoldMarkerSet : DefaultMarkerSet
        {
            public PrivateFoldMarkerSet(IMarkerGroupActivator groupActivator) : base(groupActivator)
            {
            }
            protected override bool IsValidType(AbstractMarker marker)
            {
                return marker is FoldMarker;
            }
		}
		#endregion

		#region Constructor
		public DefaultFoldingManager(IMarkerGroupActivator markerGroupActivator)
		{
            // A null activator throws before any subscription; the text Changed subscription ties
            // this manager to the document reached through the activator's group.
            if (markerGroupActivator == null)
                throw new ArgumentNullException("markerGroupActivator");
			folds = new PrivateFoldMarkerSet(markerGroupActivator);
            folds.Added += folds_Change;
            folds.Removed += folds_Change;
            folds.Moved += folds_Moved;
            folds.Group.Document.Text.Changed += text_Changed;
		}
		#endregion

		#region IFoldingManagerController Members
		public IReaderWriterLock SyncLock
		{
			get
			{
				return folds.SyncLock;
			}
		}

		public Document Document
		{
			get
			{
				return folds.Group.Document;
			}
		}

		/// <summary>
		/// Gets a collection of all currently active folds.
		/// </summary>
		public IMarkerSet Folds
		{
			get
			{
				return folds;
			}
		}

		/// <summary>
		/// Gets a count of lines in the folded view. This counter only contains number of lines that are currently visible.
		/// </summary>
        public int FoldedLineCount
        {
            get
            {
                using (SyncLock.AcquireReader())
                using (folds.Group.Document.SyncLock.AcquireReader())
                {
                    if (foldedLineCountCacheDirty)
                    {
                        documentLineCount = folds.Group.Document.Text.Lines.Count;
                        foldedLineCountCache = ToFolded(folds.Group.Document.EndCoordinates, false).FoldedCoordinates.Line + 1;
                        foldedLineCountCacheDirty = false;
                    }
                    return foldedLineCountCache;
                }
            }
        }

		/// <summary>
		/// Finds a nearest folding marker.
		/// </summary>
		/// <param name="textCoords">Any coordinates to find nearest marker to.</param>
		/// <returns>Fold marker that is after and/or nearest to specified coordinates, or null if no such marker exists.</returns>
		public AbstractMarker FindNearestFold(TextCoordinates textCoords)
		{
			using (SyncLock.AcquireReader())
			{
				IMarkerIndex index = folds.StartIndex;
				// With includeExact true this is the first fold whose start is not before
				// textCoords; an index equal to Count means every fold starts earlier, so the
				// result is null.
				int nearest = index.FindNearest(textCoords, true);
				return nearest < index.Count ? index[nearest] : null;
			}
		}

		public AbstractMarker GetFoldAt(TextCoordinates textCoords, out TextCoordinates foldedStart, out TextCoordinates foldedEnd)
		{
            using (SyncLock.AcquireReader())
            {
                // The walker built at textCoords advances while the scanner reports open markers.
                // Next then yields the following top-level fold, with its extent widened over the
                // folds that overlap it.
                return new FoldsWalker(folds, textCoords).Next(out foldedStart, out foldedEnd);
            }
		}

        private TextReplaceEventHandler foldedChanged;
		public event TextReplaceEventHandler FoldedChanged
		{
			// Synchronized accessors lock on this instance, so concurrent subscribe and
			// unsubscribe calls do not lose handlers.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				foldedChanged += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				foldedChanged -= value;
			}
		}

		public object Replacing(TextCoordinates start, TextCoordinates end, TextCoordinates newEnd)
		{
            // Takes a snapshot of the subscribers; with none there is nothing to report and
            // Replaced receives null. The old end is converted now, while the text still holds the
            // range being replaced.
            TextReplaceEventHandler handlers = foldedChanged;
            if (handlers == null)
                return null;
            return new ReplacingData(ToFolded(end, false).FoldedCoordinates, handlers);
		}

		public void Replaced(TextCoordinates start, TextCoordinates end, TextCoordinates newEnd, object firstPhaseData)
		{
            if (firstPhaseData != null)
            {
                ReplacingData data = (ReplacingData)firstPhaseData;
                // The start converts downwards, so a start inside a fold maps to the fold's
                // beginning; the new end converts upwards, like the stored old end.
                TextReplaceEventArgs args = new TextReplaceEventArgs(
                    ToFolded(start, true).FoldedCoordinates,
                    data.FoldedEnd,
                    ToFolded(newEnd, false).FoldedCoordinates);
                data.FoldedChangedHandlers(this, args);
            }
		}
		#endregion

		#region IDocumentCoordinatesTranslator Members
		public DocumentCoordinates ToFolded(TextCoordinates textCoords, bool foldedCoordinatesDownwards)
        {
            using (SyncLock.AcquireReader())
            {
                // Folded coordinates accumulate from zero, while TextCoordinates may be snapped to
                // a fold boundary; prevFoldEnd marks where the current visible stretch begins.
                DocumentCoordinates output = new DocumentCoordinates(TextCoordinates.Zero, textCoords);
                FoldsWalker walker = new FoldsWalker(folds);
                TextCoordinates prevFoldEnd = TextCoordinates.Zero;
                TextCoordinates foldStart, foldEnd;

                // Folds arrive in document order, so the loop stops at the first fold that starts
                // at or after the position.
                while (walker.Next(out foldStart, out foldEnd) != null && foldStart < output.TextCoordinates)
                {
                    // The position lies strictly inside the fold, so it snaps to the fold's start
                    // or end according to the flag. Example: for fold (2,4)-(5,1) and query (3,0),
                    // the text becomes (2,4) downwards or (5,1) otherwise, and folded becomes
                    // Append(folded, prevFoldEnd, (2,5)).
                    if (output.TextCoordinates < foldEnd)
                    {
                        output.TextCoordinates = foldedCoordinatesDownwards ? foldStart : foldEnd;
                        foldStart.Character++;
                        output.FoldedCoordinates = TextCoordinates.Append(output.FoldedCoordinates, prevFoldEnd, foldStart);
                        return output;
                    }
                    else
                    {
                        // The fold lies wholly before the position. The code adds the visible
                        // stretch up to one character past the fold's start, the character
                        // standing for the collapsed fold, and continues after the fold's end. A
                        // position exactly at foldEnd lands here.
                        foldStart.Character++;
                        output.FoldedCoordinates = TextCoordinates.Append(output.FoldedCoordinates, prevFoldEnd, foldStart);
                        prevFoldEnd = foldEnd;
                    }
                }
                // Adds the stretch after the last passed fold; this is skipped when the position
                // sits exactly at that fold's end.
                if (prevFoldEnd < output.TextCoordinates)
                    output.FoldedCoordinates = TextCoordinates.Append(output.FoldedCoordinates, prevFoldEnd, output.TextCoordinates);
                return output;
            }
        }

        /// <summary>
        /// The start rounds downwards and the end upwards, so a range partly inside a fold widens
        /// to cover the whole fold.
        /// </summary>
        public DocumentCoordinates[] ToFolded(TextCoordinates startCoords, TextCoordinates endCoords)
        {
            using (SyncLock.AcquireReader())
                return new DocumentCoordinates[] { ToFolded(startCoords, true), ToFolded(endCoords, false) };
        }

        public DocumentCoordinates[] ToFolded(TextCoordinates startCoords, TextCoordinates endCoords, TextCoordinates newEndCoords)
        {
            using (SyncLock.AcquireReader())
                return new DocumentCoordinates[] { ToFolded(startCoords, true), ToFolded(endCoords, false), ToFolded(newEndCoords, false) };
        }

        public DocumentCoordinates ToText(TextCoordinates foldedCoords)
        {
            using (SyncLock.AcquireReader())
            {
                // Starts from the folded position and expands it past each preceding fold. The
                // loop condition tests each fold against the already expanded text position.
                DocumentCoordinates output = new DocumentCoordinates(foldedCoords, foldedCoords);
                FoldsWalker walker = new FoldsWalker(folds);
                TextCoordinates foldStart, foldEnd;
                // Treats the one-character span at foldStart as replaced by the span up to
                // foldEnd, which shifts the position by the fold's hidden length.
                while (walker.Next(out foldStart, out foldEnd) != null && foldStart < output.TextCoordinates)
                    output.TextCoordinates = TextCoordinates.Patch(output.TextCoordinates,
                        foldStart, new TextCoordinates(foldStart.Line, foldStart.Character + 1), foldEnd, false);
                return output;
            }
        }

        public DocumentCoordinates[] ToText(TextCoordinates startCoords, TextCoordinates endCoords)
        {
            using (SyncLock.AcquireReader())
                return new DocumentCoordinates[] { ToText(startCoords), ToText(endCoords) };
        }

        public DocumentCoordinates[] ToText(TextCoordinates startCoords, TextCoordinates endCoords, TextCoordinates newEndCoords)
        {
            using (SyncLock.AcquireReader())
                return new DocumentCoordinates[] { ToText(startCoords), ToText(endCoords), ToText(newEndCoords) };
        }

        public TextCoordinates GetFoldedLineStart(int textLine)
        {
            // The character stays 0; only the line moves.
            TextCoordinates lineStart = new TextCoordinates(textLine, 0);
            using (SyncLock.AcquireReader())
            {
                FoldsWalker walker = new FoldsWalker(folds, lineStart);
                TextCoordinates foldStart, foldEnd;
                // Walks back while the previous fold ends on the current line and moves to the
                // line where that fold starts, so chained folds are followed to the first text
                // line of the visible row.
                while (walker.Previous(out foldStart, out foldEnd) != null && foldEnd.Line == lineStart.Line)
                    lineStart.Line = foldStart.Line;
            }
            return lineStart;
        }

        public TextCoordinates GetFoldedLineEnd(int textLine)
        {
            TextCoordinates lineEnd = new TextCoordinates(textLine, 0);
            using (SyncLock.AcquireReader())
            {
                FoldsWalker walker = new FoldsWalker(folds, lineEnd);
                TextCoordinates foldStart, foldEnd;
                // Mirrors GetFoldedLineStart going forwards: follows folds that begin on the
                // current line to the line where they end.
                while (walker.Next(out foldStart, out foldEnd) != null && foldStart.Line == lineEnd.Line)
                    lineEnd.Line = foldEnd.Line;
                ITextLineCollection lines = Document.Text.Lines;
                // The row ends at the length of its last text line; a line at or past the line
                // count gives 0.
                lineEnd.Character = lineEnd.Line < lines.Count ? lines[lineEnd.Line].Length : 0;
            }
            return lineEnd;
        }

        private void InvalidateLineCounts()
        {
            this.foldedLineCountCacheDirty = true;
        }

        private void text_Changed(object sender, TextReplaceEventArgs e)
        {
            // Only a change in line count invalidates the cache here; edits that keep the count
            // leave it valid.
            if (documentLineCount != folds.Group.Document.Text.Lines.Count)
            {
                InvalidateLineCounts();
            }
        }

        private void folds_Change(object sender, MarkerChangeEventArgs e)
        {
            InvalidateLineCounts();
        }

        private void folds_Moved(object sender, MarkerMoveEventArgs e)
        {
            InvalidateLineCounts();
        }
        #endregion
    }
}
