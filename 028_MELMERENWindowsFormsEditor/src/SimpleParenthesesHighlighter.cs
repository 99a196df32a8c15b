/*
 * Highlights the bracket pair that touches the text cursor in a TextEditor. After a cursor move or
 * text edit it matches the closing bracket just before the cursor and the opening bracket at the
 * cursor, and puts gray markers on each matched pair. Updates are queued onto the editor's UI
 * thread with BeginInvoke, and a lock-guarded flag merges all requests that arrive before the
 * queued call runs into one Update. Markers exist only while a document is attached: Activate
 * creates them and subscribes to document events, Deactivate removes them, and a null
 * lefthand.Left marks the helper as inactive. While the document reports massive changes in
 * progress, notifications are ignored, and one update is scheduled when they end.
 */
using System;

using MELMEREN.TextDocument;
using MELMEREN.SourceCode;

using Drawing = System.Drawing;
using WinForms = System.Windows.Forms;

namespace MELMEREN.Windows.Forms.Editor
{
    /// <summary>
    /// Simple helper for highlighting matched parentheses within a <see cref="TextEditor"/>.
    /// </summary>
    public class SimpleParenthesesHighlighter
    {
        #region State
        /// <summary>
        /// Editor control, used to marshal Update onto its UI thread with BeginInvoke.
        /// </summary>
        private readonly WinForms.Control control;
        /// <summary>
        /// Supplies the current document and the text cursor; Activate, Deactivate and Update lock
        /// it before the document.
        /// </summary>
        private readonly DocumentController controller;
        // \/ marker for defered update of highlighting, guarded by updateRegistrationLock
        private           bool              updateRegistered = false;
        // \/ states of the known parentheses
        private readonly static char[]      Parentheses      = new char[] {'(', ')', '{', '}', '[', ']', '<', '>'};
        private readonly static char[]      BeginParentheses = new char[] {'(', '{', '[', '<'               };
        private readonly static char[]      CloseParentheses = new char[] {')', '}', ']', '>'               };
        // \/ internal structure containing information about currently-highlighted-parenthesis-matching
        /// <summary>
        /// Information about currently shown pair of highlight marks for matched
        /// parenthesis characters.
        /// </summary>
        private MarkerPair lefthand = new MarkerPair(), righthand = new MarkerPair();
        // \/ object locking updateRegistered
        private readonly object updateRegistrationLock = new object();
        #endregion // State
        #region Search logic
        /// <summary>
        /// Walks backward to find the opener for the closer just before the cursor. Parentheses
        /// keeps each opener at an even index and its closer at the next odd one, so i &amp; ~1
        /// maps a closer to its opener: ')' at 1 gives 0, '('.
        /// </summary>
        private struct SearcherLeft
        {
            private readonly ITextLineCollection lines;
            public TextCoordinates coords;
            private string currentLine;
            public SearcherLeft(ITextLineCollection lines, TextCoordinates coords, string currentLine)
            {
                this.lines = lines;
                this.coords = coords;
                this.currentLine = currentLine;
            }
            public bool Search()
            {
                // The post-decrement tests the original column, then leaves coords on the
                // character before the cursor; at column 0 the result is false.
                if (coords.Character-- > 0)
                {
                    int i = Array.IndexOf(Parentheses, currentLine[coords.Character]);
                    if (i >= 0 && (i & 1) != 0)
                        return Search(i & ~1);
                }
                return false;
            } // Search
            /// <summary>
            /// Scans left for the opener at stopParenthesisIndex, skipping nested blocks by
            /// recursion and moving to earlier lines when a line runs out. On "f(a[1])" with the
            /// cursor after the last ')', it starts at column 6, meets ']' at 5, recurses to '[' at
            /// 3, resumes there and stops on '(' at 1.
            /// </summary>
            private bool Search(int stopParenthesisIndex)
            {
                while (true)
                {
                    if (coords.Character > 0)
                    {
                        // Covers columns 0 to Character - 1, everything left of the current
                        // position.
                        int i = currentLine.LastIndexOfAny(Parentheses, coords.Character - 1, coords.Character);
                        if (i >= 0)
                        {
                            int k = Array.IndexOf(Parentheses, currentLine[i]);
                            if (k == stopParenthesisIndex)
                            {
                                coords.Character = i;
                                return true;
                            }
                            else if ((k & 1) == 0)
                                // We got into some other parenthesis block, we should
                                // be outside the block by now.
                                return false;
                            // Another closer opens a nested block: find its opener first, then
                            // resume the outer search from that opener's column.
                            coords.Character = i;
                            if (Search(k & ~1))
                                continue;
                            return false;
                        } // if
                    } // if
                    if (coords.Line == 0)
                        return false;
                    // Moves to the end of the previous line so the next pass scans all of it.
                    currentLine = lines[--coords.Line].Contents;
                    coords.Character = currentLine.Length;
                } // while
            } // Search
        } // struct SearcherLeft

        /// <summary>
        /// Mirror of SearcherLeft: starts on an opener at the cursor and walks forward; i | 1 maps
        /// an opener to its closer, so '{' at 2 gives 3, '}'.
        /// </summary>
        private struct SearcherRight
        {
            private readonly ITextLineCollection lines;
            public TextCoordinates coords;
            private string currentLine;
            public SearcherRight(ITextLineCollection lines, TextCoordinates coords, string currentLine)
            {
                this.lines = lines;
                this.coords = coords;
                this.currentLine = currentLine;
            }
            public bool Search()
            {
                if (coords.Character < currentLine.Length)
                {
                    // Reads the character at the cursor and leaves coords just after it, where
                    // scanning resumes; an empty line or a cursor at line end gives false.
                    int i = Array.IndexOf(Parentheses, currentLine[coords.Character++]);
                    if (i >= 0 && (i & 1) == 0)
                        return Search(i | 1);
                } // if
                return false;
            } // Search
            private bool Search(int stopParenthesisIndex)
            {
                while (true)
                {
                    if (coords.Character < currentLine.Length)
                    {
                        int i = currentLine.IndexOfAny(Parentheses, coords.Character);
                        if (i >= 0)
                        {
                            int k = Array.IndexOf(Parentheses, currentLine[i]);
                            if (k == stopParenthesisIndex)
                            {
                                // Stopping just past the closer lets Update mark it as the range
                                // from Character - 1 to Character.
                                coords.Character = i + 1;
                                return true;
                            }
                            else if ((k & 1) != 0)
                                // We got into some other parenthesis block, we should
                                // be outside the block by now.
                                return false;
                            // A nested opener: skip its whole block by finding its closer, then
                            // continue just after it.
                            coords.Character = i + 1;
                            if (Search(k | 1))
                                continue;
                            return false;
                        } // if
                    } // if
                    // Past the last line there is no match; otherwise scanning restarts at column
                    // 0 of the next line.
                    if (++coords.Line >= lines.Count)
                        return false;
                    currentLine = lines[coords.Line].Contents;
                    coords.Character = 0;
                } // while
            } // Search
        } // struct SearcherRight
        #endregion // Search logic
        /// <summary>
        /// Initializes the helper and configures it to operate over a text editor.
        /// </summary>
        /// <param name="editor">The <see cref="TextEditor"/> to be configured.</param>
        /// <exception cref="ArgumentNullException">
        /// The value of <paramref name="editor"/> is a null reference.
        /// </exception>
        public SimpleParenthesesHighlighter(TextEditor editor)
        {
            if (editor == null)
                throw new ArgumentNullException("editor");
            // A controller is required as well as the editor; without one an ArgumentException is
            // raised for the editor parameter.
            this.controller = editor.Controller;
            if (controller == null)
                throw new ArgumentException(String.Empty, "editor");
            this.control    = editor;
            // \/ bind the events to get notified of cursor & text changes
            this.controller.DocumentChanging += new EventHandler(controller_DocumentChanging);
            // DocumentChanging tears down markers on the old document and DocumentChanged builds
            // them on the new one.
            this.controller.DocumentChanged  += new EventHandler(controller_DocumentChanged);
            this.controller.TextCursor.CoordinatesChanged += new TextPointCoordinatesEventHandler(
                controller_TextCursor_CoordinatesChanged
            );
            // Activating at once highlights a document the editor already holds.
            Activate();
        } // .ctor
        #region Update managment
        /// <summary>
        /// Creates both marker pairs in the document's marker group, subscribes to its text and
        /// massive-change events and runs a first Update under the same locks. It does nothing when
        /// already active or when the controller has no document.
        /// </summary>
        private void Activate()
        {
            if (lefthand.Left == null)
            {
                using (controller.SyncLock.AcquireWriter())
                {
                    Document           document = controller.Document;
                    IMarkerGroup       markers;
                    if (document != null)
                    using (document.SyncLock.AcquireWriter())
                    {
                        // If marker creation throws, both pairs are reset before rethrowing, so
                        // lefthand.Left stays null and a later DocumentChanged can try again.
                        try
                        {
                            markers   = document.MarkerGroup;
                            lefthand  = new MarkerPair(markers);
                            righthand = new MarkerPair(markers);
                        }
                        catch
                        {
                            lefthand  = new MarkerPair();
                            righthand = new MarkerPair();
                            throw;
                        }
                        document.Text.Changed += new TextReplaceEventHandler(document_Text_Changed);
                        document.MassiveChangesNotification += new MassiveChangesEventHandler(document_MassiveChangesNotification);
                        Update();
                    } // using (doc writer)
                } // using (top-level writer)
            } // if
        } // Activate

        /// <summary>
        /// Removes every HighlighterMarker from the document's effects and resets the pairs, so
        /// Update does nothing until Activate runs again.
        /// </summary>
        private void Deactivate()
        {
            if (lefthand.Left != null)
            {
                using (controller.SyncLock.AcquireWriter())
                {
                    Document document = controller.Document;
                    using (document.SyncLock.AcquireWriter())
                    {
                        document.Effects.Remove(typeof(HighlighterMarker));
                        // A new delegate over the same target and method compares equal, so this
                        // removes the handler added in Activate.
                        document.Text.Changed -= new TextReplaceEventHandler(document_Text_Changed);
                        lefthand  = new MarkerPair();
                        righthand = new MarkerPair();
                    } // using (doc writer)
                } // using (top-level writer)
            } // if
        } // Deactivate

        /// <summary>
        /// This method performs the actual update.
        /// </summary>
        private void Update()
        {
            try
            {
                // Does nothing while inactive, such as between DocumentChanging and
                // DocumentChanged.
                if (lefthand.Left != null)
                {
                    // Locks go in the order controller, document, text, lines, marker set.
                    using (controller.SyncLock.AcquireWriter())
                    {
                        TextCoordinates coords = controller.TextCursor.Coordinates;
                        Document        document = controller.Document;
                        using (document.SyncLock.AcquireWriter())
                        using (document.Text.SyncLock.AcquireWriter())
                        {
                            ITextLineCollection lines;
                            using ((lines = document.Text.Lines).SyncLock.AcquireWriter())
                            {
                                int lineCount = lines.Count;
                                // A cursor line outside the document leaves nothing to match, so
                                // all highlight markers are cleared instead.
                                if (coords.Line >= 0 && coords.Line < lineCount)
                                {
                                    string currentLine = lines[coords.Line].Contents;
                                    IMarkerSet markers;
                                    using ((markers = document.Effects).SyncLock.AcquireWriter())
                                    {
                                        // Processing lefthand highlighting
                                        SearcherLeft leftSearcher = new SearcherLeft(lines, coords, currentLine);
                                        // In the left pair, Left marks the found opener and Right
                                        // the closer before the cursor, each a one-character
                                        // range.
                                        if (leftSearcher.Search())
                                        {
                                            lefthand.Left.Move(
                                                leftSearcher.coords,
                                                new TextCoordinates(leftSearcher.coords.Line, leftSearcher.coords.Character + 1)
                                            );
                                            lefthand.Right.Move(
                                                new TextCoordinates(coords.Line, coords.Character - 1),
                                                coords
                                            );
                                            markers.Add(lefthand.Left);
                                            markers.Add(lefthand.Right);
                                        } // if
                                        else
                                        {
                                            // Without a match, both markers leave the effects so
                                            // no stale highlight remains.
                                            markers.Remove(lefthand.Left);
                                            markers.Remove(lefthand.Right);
                                        } // else
                                        // Processing righthand highlighting
                                        SearcherRight rightSearcher = new SearcherRight(lines, coords, currentLine);
                                        // In the right pair, Left marks the opener at the cursor
                                        // and Right the closer ending at the searcher's column.
                                        // Both pairs can show at once: in "(a)(b)" with the cursor
                                        // at 3, columns 0 and 2 and columns 3 and 5 are marked.
                                        if (rightSearcher.Search())
                                        {
                                            righthand.Left.Move(
                                                coords,
                                                new TextCoordinates(coords.Line, coords.Character + 1)
                                            );
                                            righthand.Right.Move(
                                                new TextCoordinates(rightSearcher.coords.Line, rightSearcher.coords.Character - 1),
                                                rightSearcher.coords
                                            );
                                            markers.Add(righthand.Left);
                                            markers.Add(righthand.Right);
                                        } // if
                                        else
                                        {
                                            markers.Remove(righthand.Left);
                                            markers.Remove(righthand.Right);
                                        } // else
                                    } // syncw markers
                                } // if
                                else
                                    // Element list invalid, well remove markers
                                    document.Effects.Remove(typeof(HighlighterMarker));
                            } // syncw text.lines
                        } // syncw doc
                    } // syncw top-level
                } // if
            } // try
            finally
            {   // finally as insurance against unbreakable silent deadlocks...
                // Clearing the flag even when Update throws lets RegisterUpdate queue later
                // updates; a flag left true would stop all highlighting.
                lock (this.updateRegistrationLock)
                    this.updateRegistered = false;
            }
        } // Update

        /// <summary>
        /// Registers an opportunity to update. Only if there's no different update waiting
        /// to be processed, the Update() function is marked to be invoked.
        /// </summary>
        private void RegisterUpdate()
        {
            lock (this.updateRegistrationLock)
            {
                if (!this.updateRegistered)
                {
                    // Handlers may run on any thread, so Update is queued on the UI thread; until
                    // it clears the flag, further requests merge into it.
                    this.control.BeginInvoke(new WinForms.MethodInvoker(Update));
                    this.updateRegistered = true;
                } // if
            } // lock
        } // RegisterUpdate
        #endregion // Update managment

        /// <summary>
        /// The old document's markers are removed before the controller switches documents.
        /// </summary>
        private void controller_DocumentChanging(object sender, EventArgs e)
        {
            Deactivate();
        } // controller_DocumentChanging

        private void controller_DocumentChanged(object sender, EventArgs e)
        {
            // With no new document the helper stays inactive.
            Activate();
        } // controller_DocumentChanged

        private void controller_TextCursor_CoordinatesChanged(
            object                    sender,
            TextPointCoordinatesEventArgs e
        )
        {
            Document document = controller.Document;
            // Cursor moves during a massive change are skipped; its end notification schedules the
            // update instead.
            if (document != null && !document.MassiveChangesActive)
                RegisterUpdate();
        } // controller_TextCursor_CoordinatesChanged

        private void document_Text_Changed(object sender, TextReplaceEventArgs e)
        {
            Document document = controller.Document;
            // Edits can shift or break bracket pairs, so they schedule an update too, with the
            // same massive-change rule.
            if (document != null && !document.MassiveChangesActive)
                RegisterUpdate();
        } // document_Text_Changed

        private void document_MassiveChangesNotification(
            object                   sender,
            MassiveChangesEventArgs e
        )
        {
            // Only the End event schedules an update, and only once MassiveChangesActive is false.
            if (e.Event == MassiveChangesEvent.End)
            {
                Document document = controller.Document;
                if (!document.MassiveChangesActive)
                    RegisterUpdate();
            } // if
        } // document_MassiveChangesNotification

        #region HighligherMarker class
        /// <summary>
        /// Marker type for every highlighted bracket, created as an empty range at
        /// TextCoordinates.Zero and placed by Move in Update. Its type is the key Deactivate and
        /// Update use to remove all highlights from the effects.
        /// </summary>
        private class HighlighterMarker : ColorOverridingMarker
        {
            public HighlighterMarker(IMarkerGroup group)
                : base(
                    group, TextCoordinates.Zero, TextCoordinates.Zero, 0,
                    ColorConf
                )
            { } // .ctor
            /// <summary>
            /// One colour configuration, Transparent and LightGray, shared by all instances.
            /// </summary>
            private readonly static TextColorConfiguration ColorConf = new TextColorConfiguration(
                System.Drawing.Color.Transparent, System.Drawing.Color.LightGray
            );
        } // class HighlighterMarker
        #endregion // HighlighterMarker class

        /// <summary>
        /// The default value has both markers null, which the class treats as inactive; the group
        /// constructor creates Left for the opening bracket and Right for the closing one.
        /// </summary>
        private struct MarkerPair
        {
            public AbstractMarker Left, Right;
            public MarkerPair(IMarkerGroup group)
            {
                this.Left  = new HighlighterMarker(group);
                this.Right = new HighlighterMarker(group);
            } // .ctor
            public void Show(TextCoordinates left, TextCoordinates right)
            {
            } // Show
            public void Hide()
            {
            } // Hide
        } // struct MarkerPair
    } // class SimpleParenthesesHighlighter
} // namespace MELMEREN.Windows.Forms.Editor
