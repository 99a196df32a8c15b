/*
 * Computes folds from line indentation and applies them as LineFoldMarker objects in the
 * document's fold marker set. Fold, Unfold and GetFoldingMotion lock the controller, document,
 * text, lines and folding manager in that order. They run an analyzer derived from
 * IndentLevelAnalyzer over the whole text or from one line, then add, move or remove markers from
 * the analyzer's buffer. Each marker change is reported to an optional undo/redo buffer and
 * reverted if that report throws. HandleDocumentControllerOperation repeats an edit's indentation
 * or comment-prefix change on the lines of folds that open on the edited line, and a replacement
 * also unfolds the folds around its start. Per-document Outliner objects rebuild a sorted outline
 * of all foldable blocks in ThreadProcess, with Invalidate called on each text change, and push it
 * to registered listeners.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MELMEREN.SourceCode;
using MELMEREN.Threading;

namespace MELMEREN.TextDocument
{
    /// <summary>
    /// Only the static fields below create instances, through the private constructor. Each
    /// instance fixes how blank lines count toward a block and owns its own outliner list, guarded
    /// by syncLock.
    /// </summary>
    public class LineFoldingStrategy : IFoldingStrategy
    {
        /// <summary>
        /// The three instances differ only in the IndentLevelBlankLinesHandling value handed to
        /// every analyzer they create.
        /// </summary>
        public static readonly LineFoldingStrategy IncludeTrailing = new LineFoldingStrategy(IndentLevelBlankLinesHandling.IncludeTrailing);
        public static readonly LineFoldingStrategy ExcludeTrailing = new LineFoldingStrategy(IndentLevelBlankLinesHandling.ExcludeTrailing);
        public static readonly LineFoldingStrategy IncludeTrailingIfNonblankLevel = new LineFoldingStrategy(IndentLevelBlankLinesHandling.IncludeTrailingIfNonblankLevel);
        /// <summary>
        /// Default is the same object as IncludeTrailingIfNonblankLevel, not a fourth instance, so
        /// both names share one outliner list.
        /// </summary>
        public static readonly LineFoldingStrategy Default = IncludeTrailingIfNonblankLevel;

        /// <summary>
        /// Taken as writer around every read or change of outliners; each Outliner's own SyncRoot
        /// monitor is locked inside it.
        /// </summary>
        private readonly IReaderWriterLock syncLock = new ReaderWriterLock();
        private readonly IndentLevelBlankLinesHandling blankLinesHandling;
        /// <summary>
        /// AddOutlinerListener keeps at most one Outliner per Document here, and
        /// RemoveOutlinerListener drops an entry once its last listener is gone.
        /// </summary>
        private readonly List<Outliner> outliners = new List<Outliner>();

        private LineFoldingStrategy(IndentLevelBlankLinesHandling blankLinesHandling)
        {
            this.blankLinesHandling = blankLinesHandling;
        }

        public IReaderWriterLock SyncLock
        {
            get { return syncLock; }
        }

        public bool FoldingSelectionAllowed
        {
            get { return false; }
        }

        /// <summary>
        /// Returns Fold or Unfold for the indentation block under atTextCoords.Line, and None with
        /// zero motion coordinates when there is no block or no document. FindFoldingBlock supplies
        /// the block bounds through motionStart and motionEnd. Unfold is chosen only when the first
        /// line fold found from the start of that line has exactly those bounds. Example: block
        /// 4:0..9:7 with an existing fold 4:0..9:7 gives Unfold, while a fold 4:0..8:2 or no fold
        /// gives Fold.
        /// </summary>
        public FoldingMotionResult GetFoldingMotion(DocumentController controller, TextCoordinates atTextCoords, out TextCoordinates motionStart, out TextCoordinates motionEnd)
        {
            if (controller == null)
                throw new ArgumentNullException("controller");

            // Reader locks are taken from the outermost owner inward, the same order the writer
            // paths in this class use.
            using (controller.SyncLock.AcquireReader())
            {
                Document document = controller.Document;
                if (document != null)
                    using (document.SyncLock.AcquireReader())
                    using (document.Text.SyncLock.AcquireReader())
                    using (document.Text.Lines.SyncLock.AcquireReader())
                    using (document.FoldingManager.SyncLock.AcquireReader())
                    using (document.FoldingManager.Folds.SyncLock.AcquireReader())
                    {
                        IMarkerSet folds = document.FoldingManager.Folds;
                        if (FindFoldingBlock(document.Text.Lines, folds, atTextCoords.Line, document.TabStop, out motionStart, out motionEnd))
                        {
                            // The scan restarts at column 0 so that a fold opening at the start of
                            // the line is found even when the given position is further right on
                            // it.
                            atTextCoords.Character = 0;
                            // The scanner is seeded with the nearest start-index and end-index
                            // entries for that position, and NextLineFold then yields the first
                            // line fold opening from there.
                            MarkerSetScanner scanner = new MarkerSetScanner(folds, folds.StartIndex.FindNearest(atTextCoords, true), folds.EndIndex.FindNearest(atTextCoords, true));
                            LineFoldMarker nextLine = NextLineFold(ref scanner);
                            return nextLine != null && nextLine.Start == motionStart && nextLine.End == motionEnd ? FoldingMotionResult.Unfold : FoldingMotionResult.Fold;
                        }
                        return FoldingMotionResult.None;
                    }
            }

            // Reached only when controller.Document is null; the out parameters must still be
            // assigned.
            motionStart = motionEnd = TextCoordinates.Zero;
            return FoldingMotionResult.None;
        }

        /// <summary>
        /// Local fold: the walk starts at the given line. The result comes from FoldLevels and is
        /// true only when at least one block was folded or refolded.
        /// </summary>
        public bool Fold(DocumentController controller, IUndoRedoBufferController undoRedoBuffer, TextCoordinates atTextCoords, FoldingMode mode)
        {
            return DoFolding(controller, undoRedoBuffer, atTextCoords, mode, false);
        }

        /// <summary>
        /// Global fold over the whole document. The zero coordinates still pass through
        /// GetFoldedLineStart and the lines.Count check in DoFolding, although Walk() itself takes
        /// no line.
        /// </summary>
        public bool Fold(DocumentController controller, IUndoRedoBufferController undoRedoBuffer, FoldingMode mode)
        {
            return DoFolding(controller, undoRedoBuffer, TextCoordinates.Zero, mode, true);
        }

        /// <summary>
        /// Local unfold at the given line; returns the result of UnfoldLevels, which is true only
        /// when at least one fold was removed.
        /// </summary>
        public bool Unfold(DocumentController controller, IUndoRedoBufferController undoRedoBuffer, TextCoordinates atTextCoords, FoldingMode mode)
        {
            return DoUnfolding(controller, undoRedoBuffer, atTextCoords, mode, false);
        }

        /// <summary>
        /// Global unfold. As with the global Fold, the zero coordinates only serve the line check
        /// before Walk() covers every line.
        /// </summary>
        public bool Unfold(DocumentController controller, IUndoRedoBufferController undoRedoBuffer, FoldingMode mode)
        {
            return DoUnfolding(controller, undoRedoBuffer, TextCoordinates.Zero, mode, true);
        }

        /// <summary>
        /// Only validates the argument; no fold state is touched here.
        /// </summary>
        public void TextChangeNotification(DocumentController controller, TextCoordinates start, TextCoordinates end, TextCoordinates newEnd)
        {
            if (controller == null)
                throw new ArgumentNullException("controller");
        }

        /// <summary>
        /// Reacts to three kinds of controller operation and ignores null and any other kind. For a
        /// text replacement, indentation or prefixing, it finds the folds opening on the last
        /// affected line. It then applies the same indentation delta or prefix change to the lines
        /// after that line, up to the furthest fold end, so the folded body follows its first line.
        /// A replacement additionally removes line folds around its start position through
        /// UnfoldLevels.
        /// </summary>
        public void HandleDocumentControllerOperation(DocumentControllerTextOperation operation)
        {
            if (operation == null)
                return;

            if (operation is DocumentControllerTextReplacement)
            {
                DocumentController controller = operation.Controller;
                // Writer locks follow the same outer-to-inner order as DoFolding, with the lines
                // lock taken only after the document and text locks.
                using (controller.SyncLock.AcquireWriter())
                {
                    Document document = controller.Document;
                    if (document != null)
                        using (document.SyncLock.AcquireWriter())
                        using (document.Text.SyncLock.AcquireWriter())
                        {
                            ITextLineCollection lines = document.Text.Lines;
                            using (lines.SyncLock.AcquireWriter())
                            {
                                DocumentControllerTextReplacement replacement = (DocumentControllerTextReplacement)operation;

                                // Guards the lookup of lines[replacement.NewEnd.Line] inside
                                // ReconstructOriginalLineContents.
                                if (replacement.NewEnd.Line < lines.Count)
                                {
                                    TextCoordinates start = replacement.NewEnd, atEnd = replacement.NewEnd;
                                    IMarkerSet folds = document.FoldingManager.Folds;
                                    MarkerSetScanner scanner = new MarkerSetScanner(folds, folds.StartIndex.FindNearest(start, true), folds.EndIndex.FindNearest(start, true));
                                    for (LineFoldMarker fold; (fold = NextLineFold(ref scanner)) != null && fold.Start.Line == start.Line; )
                                    {
                                        do
                                        {
                                            TextCoordinates foldEnd = fold.End;
                                            if (foldEnd > atEnd)
                                                atEnd = foldEnd;
                                        }
                                        while ((fold = NextLineFold(ref scanner)) != null && scanner.OpenMarkers > 0);
                                    }

                                    // The edited line already carries its change, so work starts
                                    // on the next line. When no fold opens on the edited line,
                                    // atEnd still equals the original start and the increment
                                    // makes start.Line exceed atEnd.Line, which skips everything
                                    // below.
                                    if (++start.Line <= atEnd.Line)
                                    {
                                        // handle indentation

                                        string contents, replacedText;
                                        // contents receives the edited line as it read before the
                                        // replacement, and replacedText receives the current text
                                        // of line NewEnd.Line. A null from either skips both the
                                        // indentation step and the prefix step.
                                        if ((contents = ReconstructOriginalLineContents(controller, replacement.Start, replacement.End, replacement.NewEnd, replacement.RemovedText, out replacedText)) != null && replacedText != null)
                                        {
                                            // Block operations begin at column 0 of the line after
                                            // the edited one.
                                            start.Character = 0;

                                            int tabStop = document.TabStop;
                                            int indentation1, indentation2, length;
                                            // Only the returned indentation is kept for each line:
                                            // length and the second out value are scratch, and
                                            // indentation2 is then overwritten with the new line's
                                            // indentation. Example: if the old line measures 4
                                            // columns and the new one 8, the following lines are
                                            // shifted by 8 - 4 = 4.
                                            indentation1 = IndentationUtilities.CalcIndentation(contents, tabStop, out length, out indentation2);
                                            indentation2 = IndentationUtilities.CalcIndentation(replacedText, tabStop, out length, out indentation2);

                                            // A negative difference with a one-column step
                                            // makes the block shift left by that amount.
                                            if (indentation1 != indentation2)
                                                controller.ProcessBlockIndent(start, atEnd, false, 1, indentation2 - indentation1, false);

                                            // handle prefixes

                                            string prefix = controller.Document.CommentStrategy.LineComment;
                                            // Occurrences are counted anywhere in the line, not
                                            // only at its start. Each surplus on the new line adds
                                            // the prefix once over the range with SkipBlankLines,
                                            // and each deficit removes it once. Example: old "x"
                                            // and new "// x" with "//" give 0 and 1, so one
                                            // ProcessTextPrefix call adds "//".
                                            int numComments1 = CountLineComments(contents, prefix), numComments2 = CountLineComments(replacedText, prefix);
                                            if (numComments1 != numComments2)
                                            {
                                                for (; numComments1 < numComments2; ++numComments1)
                                                    controller.ProcessTextPrefix(start, atEnd, prefix, false, ProcessTextPrefixOptions.SkipBlankLines, ProcessTextOptions.NoSelectionChanges);
                                                for (; numComments1 > numComments2; --numComments1)
                                                    controller.ProcessTextPrefix(start, atEnd, prefix, true, ProcessTextPrefixOptions.SkipBlankLines, ProcessTextOptions.NoSelectionChanges);
                                            }
                                        }
                                    }
                                }


                                // if the replacement operation is not a new text instertion, try to unfold the affected folds

                                TextCoordinates atStart = replacement.Start;
                                // Runs only when the start column lies before the end of an
                                // existing line; a start at or past the line length leaves the
                                // folds alone.
                                if (atStart.Line < lines.Count && atStart.Character < lines[atStart.Line].Length)
                                {
                                    List<LineFoldMarker> foldsToClear = new List<LineFoldMarker>();
                                    IMarkerSet folds = document.FoldingManager.Folds;
                                    // From the replacement start, the scanner moves forward while
                                    // any marker is open and skips openings. Each closing marker
                                    // reached that belongs to a LineFoldMarker is collected. This
                                    // gathers the folds still open at the start, plus any fold
                                    // that opens and closes after it before those enclosing folds
                                    // close.
                                    MarkerSetScanner scanner = new MarkerSetScanner(folds, folds.StartIndex.FindNearest(atStart, true), folds.EndIndex.FindNearest(atStart, true));
                                    for (; scanner.OpenMarkers > 0; )
                                    {
                                        AbstractMarker marker;
                                        bool isOpened;
                                        while ((marker = scanner.MoveForward(out isOpened)) != null && isOpened)
                                            ;

                                        LineFoldMarker fold = marker as LineFoldMarker;
                                        if (fold != null)
                                            foldsToClear.Add(fold);
                                    }
                                    // The removals are reported to the operation's own undo/redo
                                    // controller; UnfoldLevels skips reporting when that
                                    // controller is null.
                                    UnfoldLevels(operation.UndoRedoBufferController, document, foldsToClear.ToArray(), foldsToClear.Count);
                                }
                            }
                        }
                }
            }
            else if (operation is DocumentControllerTextIndentation)
            {
                // After a block indent, the lines inside folds that open on the last indented line
                // receive that line's indentation delta as well.
                DocumentController controller = operation.Controller;
                using (controller.SyncLock.AcquireWriter())
                {
                    Document document = controller.Document;
                    if (document != null)
                        using (document.SyncLock.AcquireWriter())
                        using (document.Text.SyncLock.AcquireWriter())
                        {
                            DocumentControllerTextIndentation indentation = (DocumentControllerTextIndentation)operation;
                            if (indentation.Count > 0)
                            {
                                int lastIndentation = indentation[indentation.Count - 1];
                                if (lastIndentation != 0)
                                {
                                    ITextLineCollection lines = document.Text.Lines;
                                    using (lines.SyncLock.AcquireWriter())
                                    {
                                        TextCoordinates start = new TextCoordinates(indentation.StartLine + indentation.Count - 1, 0), atEnd = start;
                                        IMarkerSet folds = document.FoldingManager.Folds;
                                        MarkerSetScanner scanner = new MarkerSetScanner(folds, folds.StartIndex.FindNearest(start, true), folds.EndIndex.FindNearest(start, true));
                                        for (LineFoldMarker fold; (fold = NextLineFold(ref scanner)) != null && fold.Start.Line == start.Line; )
                                        {
                                            do
                                            {
                                                TextCoordinates foldEnd = fold.End;
                                                if (foldEnd > atEnd)
                                                    atEnd = foldEnd;
                                            }
                                            while ((fold = NextLineFold(ref scanner)) != null && scanner.OpenMarkers > 0);
                                        }

                                        if (++start.Line <= atEnd.Line)
                                        {
                                            controller.ProcessBlockIndent(start, atEnd, indentation.UseTabsInIndent, 1, lastIndentation, false);
                                        }
                                    }
                                }
                            }
                        }
                }
            }
            else if (operation is DocumentControllerTextPrefixing)
            {
                DocumentController controller = operation.Controller;
                using (controller.SyncLock.AcquireWriter())
                {
                    Document document = controller.Document;
                    if (document != null)
                        using (document.SyncLock.AcquireWriter())
                        using (document.Text.SyncLock.AcquireWriter())
                        {
                            DocumentControllerTextPrefixing prefixing = (DocumentControllerTextPrefixing)operation;
                            // Runs only when the entry for the last processed line is true. The
                            // lines inside folds opening on that line then get the same prefix
                            // added or removed.
                            if (prefixing.Count > 0 && prefixing[prefixing.Count - 1])
                            {
                                ITextLineCollection lines = document.Text.Lines;
                                using (lines.SyncLock.AcquireWriter())
                                {
                                    TextCoordinates start = new TextCoordinates(prefixing.StartLine + prefixing.Count - 1, 0), atEnd = start;
                                    IMarkerSet folds = document.FoldingManager.Folds;
                                    MarkerSetScanner scanner = new MarkerSetScanner(folds, folds.StartIndex.FindNearest(start, true), folds.EndIndex.FindNearest(start, true));
                                    for (LineFoldMarker fold; (fold = NextLineFold(ref scanner)) != null && fold.Start.Line == start.Line; )
                                    {
                                        do
                                        {
                                            TextCoordinates foldEnd = fold.End;
                                            if (foldEnd > atEnd)
                                                atEnd = foldEnd;
                                        }
                                        while ((fold = NextLineFold(ref scanner)) != null && scanner.OpenMarkers > 0);
                                    }

                                    if (++start.Line <= atEnd.Line)
                                    {
                                        // The Incremental flag is cleared and NoSelectionChanges
                                        // is set, while the rest of the caller's options are kept.
                                        controller.ProcessTextPrefix(start, atEnd, prefixing.Prefix, prefixing.Removing, prefixing.PrefixOptions, prefixing.Options & ~ProcessTextOptions.Incremental | ProcessTextOptions.NoSelectionChanges);
                                    }
                                }
                            }
                        }
                }
            }
        }

        /// <summary>
        /// Registers listener for outline updates of document, reusing that document's Outliner
        /// when one already exists. Otherwise a new Outliner is built, gets the listener, and is
        /// then added to outliners. If the list add throws, the listener is removed again so the
        /// Outliner detaches from the text Changed event before the exception propagates. A
        /// listener on a new Outliner is first called with Outline.Empty.
        /// </summary>
        public void AddOutlinerListener(Document document, FoldingOutlineEventHandler listener)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            if (listener == null)
                throw new ArgumentNullException("listener");

            using (SyncLock.AcquireWriter())
            {
                foreach (Outliner outliner in outliners)
                    lock (outliner.SyncRoot)
                        if (outliner.Document == document)
                        {
                            outliner.AddListener(listener);
                            return;
                        }

                Outliner newInst = new Outliner(this, document);
                newInst.AddListener(listener);
                try
                {
                    outliners.Add(newInst);
                }
                catch
                {
                    newInst.RemoveListener(listener);
                    throw;
                }
            }
        }

        /// <summary>
        /// Unregisters listener from the Outliner of document, and the Outliner leaves the list
        /// when that was its last listener. The return right after Remove ends the foreach at once,
        /// so the list is never enumerated again after being changed. A document with no Outliner
        /// is ignored.
        /// </summary>
        public void RemoveOutlinerListener(Document document, FoldingOutlineEventHandler listener)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            if (listener == null)
                throw new ArgumentNullException("listener");

            using (SyncLock.AcquireWriter())
                foreach (Outliner outliner in outliners)
                    lock (outliner.SyncRoot)
                        if (outliner.Document == document)
                        {
                            if (outliner.RemoveListener(listener))
                                outliners.Remove(outliner);
                            return;
                        }
        }

        /// <summary>
        /// Returns true for any fold that is not a LineFoldMarker. A line fold counts as copied
        /// only when both copy bounds sit at column 0. Example: 3:0..8:0 returns true, while
        /// 3:2..8:0 returns false for a LineFoldMarker.
        /// </summary>
        public bool ClipboardCopyFold(Document document, TextCoordinates copyStart, TextCoordinates copyEnd, FoldMarker fold)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            if (fold == null)
                throw new ArgumentNullException("fold");

            // if the fold is not copied, fail

            return copyStart.Character == 0 && copyEnd.Character == 0 || !(fold is LineFoldMarker);
        }

        /// <summary>
        /// Recreates only LineFoldMarker folds, and only when the paste starts at column 0;
        /// otherwise it returns null. The marker takes foldStart and foldEnd as given and is not
        /// added to any marker set here.
        /// </summary>
        public FoldMarker ClipboardPasteFold(Document document, TextCoordinates pasteStart, Type foldType, TextCoordinates foldStart, TextCoordinates foldEnd)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            if (foldType == null)
                throw new ArgumentNullException("foldType");

            if (pasteStart.Character != 0 || foldType != typeof(LineFoldMarker))
                return null;

            return new LineFoldMarker(document.MarkerGroup, foldStart, foldEnd);
        }

        #region Private/Internal members

        #region NextLineFold

        /// <summary>
        /// Returns the next opening LineFoldMarker from the scanner, skipping closings while
        /// markers are still open and skipping openings of other marker types. Returns null at the
        /// end of the set, or when a closing leaves no open markers, so repeated calls stop once
        /// the scanner's open count drops to zero.
        /// </summary>
        private LineFoldMarker NextLineFold(ref MarkerSetScanner scanner)
        {
            AbstractMarker marker;
            bool isOpened;
            for (; ; )
            {
                while ((marker = scanner.MoveForward(out isOpened)) != null && !isOpened && scanner.OpenMarkers > 0)
                    ;

                if (marker == null || !isOpened)
                    return null;

                LineFoldMarker fold = marker as LineFoldMarker;
                if (fold != null)
                    return fold;
            }
        }

        #endregion

        #region ReconstructOriginalLineContents

        /// <summary>
        /// Rebuilds one line's text as it read before a replacement, and returns the current text
        /// of line newEnd.Line through currentContents. When the removed span lay on one line, the
        /// result is the text of start.Line before start.Character, then replacedText, then the
        /// current line from newEnd.Character on. Example: current "abXYef", start 0:2, newEnd 0:4
        /// and removed "cd" rebuild "abcdef".
        /// </summary>
        private string ReconstructOriginalLineContents(DocumentController controller, TextCoordinates start, TextCoordinates end, TextCoordinates newEnd, string replacedText, out string currentContents)
        {
            currentContents = controller.Document.Text.Lines[newEnd.Line].Contents;

            if (start.Line == end.Line)
            {
                StringBuilder originalContents = new StringBuilder();
                originalContents.Append(controller.Document.Text.Lines[start.Line].Substring(0, start.Character));
                originalContents.Append(replacedText);
                originalContents.Append(currentContents, newEnd.Character, currentContents.Length - newEnd.Character);

                return originalContents.ToString();
            }
            
            // The removed text spanned lines, so only its part after the last delimiter found is
            // joined with the current text from newEnd.Character on.
            ILineDelimiterService finder = controller.Document.Text.LineDelimiterFinder;
            int leading = 0, trailing, traversed = 0;
            // After each hit, traversed becomes leading + trailing, and the empty-bodied loop
            // stops at the first failed search; with no hit traversed stays 0 and the whole
            // removed text is used.
            for (; finder.FindDelimiter(replacedText, traversed, out leading, out trailing); traversed = leading + trailing) ;
            return replacedText.Substring(traversed) + currentContents.Substring(newEnd.Character);
        }

        #endregion

        #region CountLineComments

        /// <summary>
        /// Counts non-overlapping occurrences of lineCommentMark anywhere in text; a null or empty
        /// mark gives 0. Example: "/// a // b" with "//" counts 2, since each search resumes after
        /// the previous match.
        /// </summary>
        private int CountLineComments(string text, string lineCommentMark)
        {
            if (string.IsNullOrEmpty(lineCommentMark))
                return 0;

            int count = 0, index = 0, length = lineCommentMark.Length;
            while ((index = text.IndexOf(lineCommentMark, index)) >= 0)
            {
                ++count;
                index += length;
            }
            return count;
        }

        #endregion

        #region Fold folding

        /// <exception cref="ArgumentNullException">Thrown when <paramref name="folds">folds</paramref> param is null.</exception>
        private bool FindFoldingBlock(ITextLineCollection lines, IMarkerSet folds, int underLineIndex, int documentTabStop, out TextCoordinates start, out TextCoordinates end)
        {
            // An upToDepth of 0 lets only levels at or below 0 be entered, and deepest-only mode
            // is off. Buffer[0] is therefore the first multi-line block recorded by the walk from
            // underLineIndex.
            FoldLevelAnalyzer analyzer = new FoldLevelAnalyzer(lines, folds, documentTabStop, blankLinesHandling, 0, false);
            analyzer.Walk(underLineIndex);
            if (analyzer.BufferCount > 0)
            {
                FoldLevelRecord rec = analyzer.Buffer[0];
                start = rec.Start;
                end = rec.End;
                return true;
            }

            start = end = TextCoordinates.Zero;
            return false;
        }

        /// <exception cref="ArgumentNullException">Thrown when <paramref name="controller">controller</paramref> param is null.</exception>
        private bool DoFolding(DocumentController controller, IUndoRedoBufferController undoRedoBuffer, TextCoordinates atTextCoords, FoldingMode mode, bool global)
        {
            // The lock order matches GetFoldingMotion, with writer locks because FoldLevels
            // changes the fold set.
            if (controller == null)
                throw new ArgumentNullException("controller");

            using (controller.SyncLock.AcquireWriter())
            {
                Document document = controller.Document;
                if (document != null)
                    using (document.SyncLock.AcquireWriter())
                    using (document.Text.SyncLock.AcquireWriter())
                    {
                        // The position is replaced by the result of GetFoldedLineStart for its
                        // line, and only that line is checked against lines.Count.
                        atTextCoords = document.CoordinatesTranslator.GetFoldedLineStart(atTextCoords.Line);

                        ITextLineCollection lines = document.Text.Lines;
                        using (lines.SyncLock.AcquireWriter())
                            if (atTextCoords.Line < lines.Count)
                                using (document.FoldingManager.SyncLock.AcquireWriter())
                                {
                                    // FoldingMode.None limits entered levels to 0, any other mode
                                    // allows every level, and DeepestLevels also turns on
                                    // deepest-only collection.
                                    FoldLevelAnalyzer analyzer = new FoldLevelAnalyzer(lines, document.FoldingManager.Folds, document.TabStop, blankLinesHandling, mode == FoldingMode.None ? 0 : int.MaxValue, mode == FoldingMode.DeepestLevels);
                                    if (global)
                                        analyzer.Walk();
                                    else
                                        analyzer.Walk(atTextCoords.Line);
                                    return FoldLevels(undoRedoBuffer, document, analyzer.Buffer, analyzer.BufferCount);
                                }
                    }

                return false;
            }
        }

        /// <summary>
        /// Applies analyzer records from last to first. A record with a Fold moves that existing
        /// marker to the record bounds and reports Refolding. A record without one creates a
        /// LineFoldMarker in document.MarkerGroup, adds it and reports Folding. If a report throws,
        /// only that record's marker change is undone before rethrowing, and records already
        /// applied stay. More than one record is wrapped in BeginMassiveChanges, with
        /// EndMassiveChanges in finally. Returns true whenever levelCount is above zero.
        /// </summary>
        private bool FoldLevels(IUndoRedoBufferController undoRedoBuffer, Document document, FoldLevelRecord[] levels, int levelCount)
        {
            if (levelCount > 0)
            {
                bool massiveChange = levelCount > 1;
                if (massiveChange)
                    document.BeginMassiveChanges();
                try
                {
                    IMarkerSet folds = document.FoldingManager.Folds;

                    while (levelCount-- > 0)
                    {
                        FoldLevelRecord level = levels[levelCount];
                        if (level.Fold != null)
                        {
                            TextCoordinates oldStart, oldEnd;
                            using (level.Fold.SyncLock.AcquireWriter())
                            {
                                oldStart = level.Fold.Start;
                                oldEnd = level.Fold.End;
                                // The move comes before the report so the buffer receives both the
                                // old and the new bounds; on failure the captured old bounds
                                // restore the marker.
                                level.Fold.Move(level.Start, level.End);
                                try
                                {
                                    if (undoRedoBuffer != null)
                                        undoRedoBuffer.Refolding(level.Fold, oldStart, oldEnd, level.Start, level.End);
                                }
                                catch
                                {
                                    level.Fold.Move(oldStart, oldEnd);
                                    throw;
                                }
                            }
                        }
                        else
                        {
                            LineFoldMarker fold = new LineFoldMarker(document.MarkerGroup, level.Start, level.End);
                            folds.Add(fold);
                            try
                            {
                                if (undoRedoBuffer != null)
                                    undoRedoBuffer.Folding(fold, level.Start, level.End);
                            }
                            catch
                            {
                                folds.Remove(fold);
                                throw;
                            }
                        }
                    }
                }
                finally
                {
                    if (massiveChange)
                        document.EndMassiveChanges();
                }
                return true;
            }
            return false;
        }

        /// <exception cref="ArgumentNullException">Thrown when <paramref name="controller">controller</paramref> param is null.</exception>
        private bool DoUnfolding(DocumentController controller, IUndoRedoBufferController undoRedoBuffer, TextCoordinates atTextCoords, FoldingMode mode, bool global)
        {
            // Mirrors DoFolding, with the same locks and mode mapping, but UnfoldLevelAnalyzer
            // collects existing line folds and UnfoldLevels removes them.
            if (controller == null)
                throw new ArgumentNullException("controller");

            using (controller.SyncLock.AcquireWriter())
            {
                Document document = controller.Document;
                if (document != null)
                    using (document.SyncLock.AcquireWriter())
                    using (document.Text.SyncLock.AcquireWriter())
                    {
                        atTextCoords = document.CoordinatesTranslator.GetFoldedLineStart(atTextCoords.Line);

                        ITextLineCollection lines = document.Text.Lines;
                        using (lines.SyncLock.AcquireWriter())
                            if (atTextCoords.Line < lines.Count)
                                using (document.FoldingManager.SyncLock.AcquireWriter())
                                {
                                    UnfoldLevelAnalyzer analyzer = new UnfoldLevelAnalyzer(lines, document.FoldingManager.Folds, document.TabStop, blankLinesHandling, mode == FoldingMode.None ? 0 : int.MaxValue, mode == FoldingMode.DeepestLevels);
                                    if (global)
                                        analyzer.Walk();
                                    else
                                        analyzer.Walk(atTextCoords.Line);
                                    return UnfoldLevels(undoRedoBuffer, document, analyzer.Buffer, analyzer.BufferCount);
                                }
                    }

                return false;
            }
        }

        /// <summary>
        /// Removes the given folds from last to first, reporting each as Unfolding with its Start
        /// and End read after removal. A failing report puts that fold back into the set and
        /// rethrows. Batching and the return value follow FoldLevels.
        /// </summary>
        private bool UnfoldLevels(IUndoRedoBufferController undoRedoBuffer, Document document, LineFoldMarker[] levels, int levelCount)
        {
            if (levelCount > 0)
            {
                bool massiveChange = levelCount > 1;
                if (massiveChange)
                    document.BeginMassiveChanges();
                try
                {
                    IMarkerSet folds = document.FoldingManager.Folds;

                    while (levelCount-- > 0)
                    {
                        LineFoldMarker fold = levels[levelCount];
                        using (fold.SyncLock.AcquireWriter())
                        {
                            folds.Remove(fold);
                            try
                            {
                                if (undoRedoBuffer != null)
                                    undoRedoBuffer.Unfolding(fold, fold.Start, fold.End);
                            }
                            catch
                            {
                                folds.Add(fold);
                                throw;
                            }
                        }
                    }
                }
                finally
                {
                    if (massiveChange)
                        document.EndMassiveChanges();
                }
                return true;
            }
            return false;
        }

        #endregion

        #region Nested class: LevelAnalyzer

        /// <summary>
        /// Base for both analyzers. It keeps a forward-only scanner over the fold set in step with
        /// the indentation walk, so each entered level can be paired with the LineFoldMarker that
        /// opens exactly at the level start. Levels deeper than upToDepth are not entered.
        /// </summary>
        private abstract class LevelAnalyzer : IndentLevelAnalyzer
        {
            private readonly int upToDepth;
            private readonly IMarkerSet folds;

            private MarkerSetScanner foldsScanner;
            /// <summary>
            /// The next opening line fold not yet passed by the walk, or null once the scanner has
            /// no more markers.
            /// </summary>
            protected LineFoldMarker foldCurrent;

            /// <exception cref="ArgumentNullException">Thrown when <paramref name="folds">folds</paramref> param is null.</exception>
            public LevelAnalyzer(ITextLineCollection lines, IMarkerSet folds, int documentTabStop, IndentLevelBlankLinesHandling blankLinesHandling, int upToDepth)
                : base(lines, documentTabStop, blankLinesHandling)
            {
                if (folds == null)
                    throw new ArgumentNullException("folds");

                this.upToDepth = upToDepth;
                this.folds = folds;
            }

            protected override void OnWalkInitialize(int lineIndex)
            {
                using (DocumentSyncLock.AcquireReader())
                {
                    if (lineIndex > 0)
                    {
                        TextCoordinates start = new TextCoordinates(lineIndex, 0);
                        foldsScanner = new MarkerSetScanner(folds, folds.StartIndex.FindNearest(start, true), folds.EndIndex.FindNearest(start, true));
                        for (; foldsScanner.OpenMarkers > 0; )
                            foldsScanner.MoveForward();
                    }
                    else
                        foldsScanner = new MarkerSetScanner(folds, 0, 0);

                    NextFold();
                }
            }

            /// <summary>
            /// Resets the scanner to its default value and clears foldCurrent before the base
            /// finalization runs.
            /// </summary>
            protected override void OnWalkFinalize()
            {
                foldsScanner = new MarkerSetScanner();
                foldCurrent = null;
                base.OnWalkFinalize();
            }

            protected override bool OnLevelEnter(int level, TextCoordinates start, out object enterData)
            {
                if (level <= upToDepth)
                {
                    MoveToFoldAt(start);
                    enterData = (foldCurrent == null || foldCurrent.Start != start) ? null : foldCurrent;
                    return true;
                }
                enterData = null;
                return false;
            }

            /// <summary>
            /// Advances past every fold that opens before start. A start earlier than
            /// foldCurrent.Start leaves foldCurrent unchanged, since the scanner never moves back.
            /// </summary>
            protected void MoveToFoldAt(TextCoordinates start)
            {
                using (DocumentSyncLock.AcquireReader())
                {
                    while (foldCurrent != null && foldCurrent.Start < start)
                        NextFold();
                }
            }

            /// <summary>
            /// Skips closing markers and openings of other marker types. It stops on an opening
            /// LineFoldMarker, or when MoveForward returns null, which leaves foldCurrent null.
            /// </summary>
            private void NextFold()
            {
                for (; ; )
                {
                    AbstractMarker marker;
                    bool isOpened;
                    if ((marker = foldsScanner.MoveForward(out isOpened)) != null && !isOpened)
                        continue;

                    foldCurrent = marker as LineFoldMarker;
                    if (marker == null || foldCurrent != null)
                        break;
                }
            }
        }

        #endregion

        #region Nested Class: FoldLevelAnalyzer

        /// <summary>
        /// One foldable block. Start and End are its bounds, and Fold is the existing marker found
        /// at its start, or null when FoldLevels must create a new one.
        /// </summary>
        private struct FoldLevelRecord
        {
            public readonly AbstractMarker Fold;
            public readonly TextCoordinates Start;
            public readonly TextCoordinates End;

            public FoldLevelRecord(AbstractMarker fold, TextCoordinates start, TextCoordinates end)
            {
                Fold = fold;
                Start = start;
                End = end;
            }
        }

        /// <summary>
        /// Collects multi-line indentation blocks in Buffer as each level is left. With
        /// deepestLevelOnly, a level that already has a fold is entered but nothing below it is. A
        /// block whose existing fold already reaches its end is skipped, and only blocks at the
        /// highest level number seen survive.
        /// </summary>
        private class FoldLevelAnalyzer : LevelAnalyzer
        {
            private const int BufferIncreaseFactor = 8;

            private readonly bool deepestLevelOnly;
            /// <summary>
            /// Highest level number recorded so far in deepest-only mode; reset to 0 at the start
            /// of each walk.
            /// </summary>
            private int deepestLevel;

            /// <summary>
            /// Grows by BufferIncreaseFactor entries. Only the first BufferCount entries are valid,
            /// and later slots may hold stale records from before a ClearBuffer.
            /// </summary>
            public FoldLevelRecord[] Buffer;
            /// <summary>
            /// Holds -1 outside any already-folded level in deepest-only mode; otherwise it holds
            /// the level whose existing fold stopped deeper levels from being entered.
            /// </summary>
            private int foldAtLevel = -1;
            public int BufferCount;

            /// <exception cref="ArgumentNullException">Thrown when <paramref name="folds">folds</paramref> param is null.</exception>
            public FoldLevelAnalyzer(ITextLineCollection lines, IMarkerSet folds, int documentTabStop, IndentLevelBlankLinesHandling blankLinesHandling, int upToDepth, bool deepestLevelOnly)
                : base(lines, folds, documentTabStop, blankLinesHandling, upToDepth)
            {
                Buffer = null;
                BufferCount = 0;

                this.deepestLevelOnly = deepestLevelOnly;
            }

            /// <summary>
            /// The buffer is cleared before the base positions the fold scanner, and deepestLevel
            /// is reset afterwards.
            /// </summary>
            protected override void OnWalkInitialize(int lineIndex)
            {
                ClearBuffer();

                base.OnWalkInitialize(lineIndex);

                deepestLevel = 0;
            }

            protected override bool OnLevelEnter(int level, TextCoordinates start, out object enterData)
            {
                if (base.OnLevelEnter(level, start, out enterData))
                {
                    if (!deepestLevelOnly)
                        return true;

                    // In deepest-only mode, once a level with an existing fold is entered,
                    // foldAtLevel blocks entry into deeper levels until that level is left.
                    if (foldAtLevel < 0)
                    {
                        if (enterData != null)
                            foldAtLevel = level;
                        return true;
                    }
                }
                return false;
            }

            protected override void OnLevelLeave(int level, TextCoordinates start, TextCoordinates end, object enterData)
            {
                base.OnLevelLeave(level, start, end, enterData);

                // Single-line blocks are never recorded. Example: a level from 4:0 to 4:20 is
                // ignored, while one from 4:0 to 9:3 is recorded.
                if (start.Line < end.Line)
                {
                    if (deepestLevelOnly)
                    {
                        // Leaving the folded level clears foldAtLevel. Its block is dropped when
                        // the existing fold already ends at or after the block end. Example: block
                        // 5:0..12:3 with a fold ending at 12:3 is skipped, but with a fold ending
                        // at 10:0 it is kept so that FoldLevels moves the fold to 12:3.
                        if (foldAtLevel >= 0)
                        {
                            if (level > foldAtLevel)
                                return;
                            foldAtLevel = -1;
                            if (enterData != null && ((LineFoldMarker)enterData).End >= end)
                                return;
                        }

                        // A higher level discards everything recorded before it, and a lower one
                        // is ignored. Example: blocks left at levels 2, 1, 2 keep only the two
                        // level-2 blocks, and the first of them clears anything recorded at level
                        // 0.
                        if (level > deepestLevel)
                        {
                            ClearBuffer();
                            deepestLevel = level;
                        }
                        else if (level != deepestLevel)
                            return;
                    }

                    AppendToBuffer(start, end, enterData as LineFoldMarker);
                }
            }

            /// <summary>
            /// Capacity starts at 8 and grows by 8 when full. Example: the ninth append copies the
            /// 8 records into a 16-slot array.
            /// </summary>
            private void AppendToBuffer(TextCoordinates start, TextCoordinates end, LineFoldMarker fold)
            {
                if (Buffer == null)
                    Buffer = new FoldLevelRecord[BufferIncreaseFactor];
                else if (BufferCount == Buffer.Length)
                {
                    FoldLevelRecord[] newBuffer = new FoldLevelRecord[Buffer.Length + BufferIncreaseFactor];
                    Array.Copy(Buffer, newBuffer, Buffer.Length);
                    Buffer = newBuffer;
                }

                // The record is written in place through a reference to the array slot.
                ref FoldLevelRecord rec = ref Buffer[BufferCount];
                rec = new FoldLevelRecord(fold, start, end);
                ++BufferCount;
            }

            /// <summary>
            /// Only resets the count; the array and its stale records are kept for reuse.
            /// </summary>
            private void ClearBuffer()
            {
                BufferCount = 0;
            }
        }

        #endregion

        #region Nested class: UnfoldLevelAnalyzer

        /// <summary>
        /// Collects existing LineFoldMarker objects met during the walk, at level entries and on
        /// blank lines. Without deepest-only mode every fold found is taken and its level entered,
        /// so nested folds are taken too. With it, a found fold's level is not entered, and only
        /// the folds at the lowest level number met remain.
        /// </summary>
        private class UnfoldLevelAnalyzer : LevelAnalyzer
        {
            private const int BufferIncreaseFactor = 8;

            private readonly bool deepestLevelOnly;
            /// <summary>
            /// In deepest-only mode, the level number of the folds currently held; after the first
            /// fold is taken it can only decrease during a walk.
            /// </summary>
            private int deepestLevel;

            public LineFoldMarker[] Buffer;
            public int BufferCount;

            /// <exception cref="ArgumentNullException">Thrown when <paramref name="folds">folds</paramref> param is null.</exception>
            public UnfoldLevelAnalyzer(ITextLineCollection lines, IMarkerSet folds, int documentTabStop, IndentLevelBlankLinesHandling blankLinesHandling, int upToDepth, bool deepestLevelOnly)
                : base(lines, folds, documentTabStop, blankLinesHandling, upToDepth)
            {
                Buffer = null;
                BufferCount = 0;

                this.deepestLevelOnly = deepestLevelOnly;
            }

            protected override void OnWalkInitialize(int lineIndex)
            {
                ClearBuffer();

                base.OnWalkInitialize(lineIndex);

                deepestLevel = 0;
            }

            protected override bool OnLevelEnter(int level, TextCoordinates start, out object enterData)
            {
                // A level is entered only when the base accepts it and HandleFold allows it.
                return base.OnLevelEnter(level, start, out enterData) && HandleFold(enterData as LineFoldMarker, level);
            }

            /// <summary>
            /// Blank lines get no level entry, so a fold opening on a blank line is looked up here.
            /// The return value of HandleFold is ignored.
            /// </summary>
            protected override void OnBlankLine(int level, TextCoordinates start)
            {
                MoveToFoldAt(start);
                if (foldCurrent != null && foldCurrent.Start.Line == start.Line)
                    HandleFold(foldCurrent, level);
            }

            /// <summary>
            /// Returns true when the walk may enter the level: always for a null fold or outside
            /// deepest-only mode, never for a fold in deepest-only mode. Example in deepest-only
            /// mode: folds met at levels 3, 2, 2 leave only the two level-2 folds, because the
            /// first level-2 fold clears the level-3 entry.
            /// </summary>
            private bool HandleFold(LineFoldMarker fold, int level)
            {
                if (fold != null)
                {
                    if (deepestLevelOnly)
                    {
                        if (BufferCount > 0)
                        {
                            if (level <= deepestLevel)
                            {
                                if (level < deepestLevel)
                                {
                                    ClearBuffer();
                                    deepestLevel = level;
                                }
                                AppendToBuffer(fold);
                            }
                        }
                        else
                        {
                            deepestLevel = level;
                            AppendToBuffer(fold);
                        }
                        return false;
                    }

                    AppendToBuffer(fold);
                }
                return true;
            }

            /// <summary>
            /// Grows the same way as FoldLevelAnalyzer.AppendToBuffer: 8 slots first, then 8 more
            /// whenever the buffer is full.
            /// </summary>
            private void AppendToBuffer(LineFoldMarker fold)
            {
                if (Buffer == null)
                    Buffer = new LineFoldMarker[BufferIncreaseFactor];
                else if (BufferCount == Buffer.Length)
                {
                    LineFoldMarker[] newBuffer = new LineFoldMarker[Buffer.Length + BufferIncreaseFactor];
                    Array.Copy(Buffer, newBuffer, Buffer.Length);
                    Buffer = newBuffer;
                }
                Buffer[BufferCount] = fold;
                ++BufferCount;
            }

            private void ClearBuffer()
            {
                BufferCount = 0;
            }
        }

        #endregion

        #region Nested class: Outliner

        /// <summary>
        /// Maintains the outline of one document for the strategy's listeners. It subscribes to
        /// Document.Text.Changed when its first listener arrives, unsubscribes when the last one
        /// leaves, and calls Invalidate on each change. The latest outline is kept so that new
        /// listeners get it at once, and SyncRoot from the base guards the listeners and
        /// recentOutline.
        /// </summary>
        private class Outliner : AbstractUpdater
        {
            private readonly LineFoldingStrategy strategy;
            public readonly Document Document;

            /// <summary>
            /// Null exactly when no listener is registered; AddListener and RemoveListener both use
            /// that as their test.
            /// </summary>
            private event FoldingOutlineEventHandler listeners;
            /// <summary>
            /// The last published outline; it stays Outline.Empty until ThreadProcess completes a
            /// walk.
            /// </summary>
            private Outline recentOutline = Outline.Empty;

            /// <summary>
            /// One delegate is created and kept so that subscribing and unsubscribing use the same
            /// instance.
            /// </summary>
            private readonly TextReplaceEventHandler document_Text_Changed_Handler;

            public Outliner(LineFoldingStrategy strategy, Document document)
            {
                this.strategy = strategy;
                Document = document;

                document_Text_Changed_Handler = new TextReplaceEventHandler(document_Text_Changed);

                // Invalidate is called once here, just as document_Text_Changed calls it after
                // each text change.
                Invalidate();
            }

            /// <summary>
            /// The text Changed handler is attached only for the first listener. The new listener
            /// is called right away with recentOutline while SyncRoot is still held, so that call
            /// never runs at the same time as a publish from ThreadProcess.
            /// </summary>
            public void AddListener(FoldingOutlineEventHandler listener)
            {
                bool wasEmpty;

                lock (SyncRoot)
                {
                    wasEmpty = listeners == null;
                    listeners += listener;

                    if (wasEmpty)
                        Document.Text.Changed += document_Text_Changed_Handler;
                    listener(strategy, new FoldingOutlineEventArgs(Document, recentOutline));
                }
            }

            /// <summary>
            /// Returns true when listener was the last one, after detaching the text Changed
            /// handler; the strategy then drops this Outliner from its list.
            /// </summary>
            public bool RemoveListener(FoldingOutlineEventHandler listener)
            {
                lock (SyncRoot)
                {
                    listeners -= listener;
                    if (listeners == null)
                    {
                        Document.Text.Changed -= document_Text_Changed_Handler;
                        return true;
                    }
                    return false;
                }
            }

            /// <summary>
            /// RestartSignalled is cleared first, so a restart signalled during the walk makes
            /// OnWorking throw StopException. The analyzer is built under the document's reader
            /// lock and walks every line at unlimited depth, keeping all multi-line blocks. A
            /// stopped walk publishes nothing and keeps the previous outline, while any other
            /// exception publishes Outline.Empty.
            /// </summary>
            protected override void ThreadProcess()
            {
                RestartSignalled = false;

                StopableFoldLevelAnalyzer analyzer;
                using (Document.SyncLock.AcquireReader())
                    analyzer = new StopableFoldLevelAnalyzer(this, Document.Text.Lines, Document.FoldingManager.Folds, Document.TabStop, strategy.blankLinesHandling, int.MaxValue, false);

                Outline outline;
                try
                {
                    analyzer.Walk();
                    FoldLevelRecord rec;
                    if (analyzer.BufferCount > 0)
                    {
                        // Records come out in the order their levels were left, so the motions are
                        // sorted with the FoldingMotion ordering before the outline is built.
                        FoldingMotion[] foldings = new FoldingMotion[analyzer.BufferCount];
                        for (int i = 0, iter = analyzer.BufferCount; i < iter; ++i)
                        {
                            rec = analyzer.Buffer[i];
                            ref FoldingMotion foldingPair = ref foldings[i];
                            foldingPair = new FoldingMotion(rec.Start, rec.End);
                        }
                        Array.Sort(foldings);
                        outline = new Outline(foldings, foldings.Length);
                    }
                    else
                        outline = Outline.Empty;
                }
                catch (StopException)
                {
                    // The walk was stopped by a restart request, so recentOutline and the
                    // listeners are left untouched.
                    return;
                }
                catch (Exception)
                {
                    outline = Outline.Empty;
                }

                // Publishing under SyncRoot keeps it from interleaving with AddListener and
                // RemoveListener, and the listeners are invoked while the lock is held.
                lock (SyncRoot)
                {
                    recentOutline = outline;
                    if (listeners != null)
                    {
                        listeners(strategy, new FoldingOutlineEventArgs(Document, recentOutline));
                    }
                }
            }

            private void document_Text_Changed(object sender, TextReplaceEventArgs e)
            {
                Invalidate();
            }

            #region Stopable analyzer

            /// <summary>
            /// Stops the walk by throwing StopException from OnWorking whenever the owner's
            /// RestartSignalled is set.
            /// </summary>
            private class StopableFoldLevelAnalyzer : FoldLevelAnalyzer
            {
                private readonly Outliner owner;

                /// <exception cref="ArgumentNullException">Thrown when <paramref name="folds">folds</paramref> param is null.</exception>

                #region StopableFoldLevelAnalyzer(Outliner, ITextLineCollection, IMarkerSet, int, IndentLevelBlankLinesHandling, int, bool)

                public StopableFoldLevelAnalyzer(Outliner owner, ITextLineCollection lines, IMarkerSet folds, int documentTabStop, IndentLevelBlankLinesHandling blankLinesHandling, int upToDepth, bool deepestLevelOnly)
                    : base(lines, folds, documentTabStop, blankLinesHandling, upToDepth, deepestLevelOnly)
                {
                    this.owner = owner;
                }

                #endregion

                #region OnWorking()

                protected override void OnWorking()
                {
                    if (owner.RestartSignalled)
                        throw new StopException();
                }

                #endregion
            }

            /// <summary>
            /// Used only as a signal, which ThreadProcess catches to drop the interrupted rebuild.
            /// </summary>
            private class StopException : Exception
            {
                public StopException()
                {
                }
            }

            #endregion

            #region Nested class: IFoldOutline

            /// <summary>
            /// Read-only view over the first count entries of a FoldingMotion array; Empty has a
            /// null array and a count of 0.
            /// </summary>
            private class Outline : IFoldingOutline
            {
                private readonly FoldingMotion[] motionsBuffer;
                private readonly int count;

                #region Public interface

                public static readonly Outline Empty = new Outline(null, 0);

                /// <exception cref="ArgumentNullException">Thrown when <paramref name="motionsBuffer">motionsBuffer</paramref> param is null.</exception>

                #region Outline(FoldingMotion[], int)

                public Outline(FoldingMotion[] motionsBuffer, int count)
                {
                    // A null array is accepted only when count is 0.
                    if (count > 0 && motionsBuffer == null)
                        throw new ArgumentNullException("motionsBuffer");

                    this.motionsBuffer = motionsBuffer;
                    this.count = count;
                }

                #endregion
                #region Count

                public int Count
                {
                    get { return count; }
                }

                #endregion

                /// <exception cref="ArgumentOutOfRangeException">Thrown when <paramref name="index">index</paramref> param is greater than or equals to <see cref="Count"/></exception>

                #region this[int]

                public FoldingMotion this[int index]
                {
                    get
                    {
                        // Rejects indices from count upward, so slots past count are never read
                        // even when the array is longer.
                        if (index >= count)
                            throw new ArgumentOutOfRangeException("index");
                        return motionsBuffer[index];
                    }
                }

                #endregion

                #endregion
            }

            #endregion
        }

        #endregion

        #endregion
    }
}
