/*
 * Connects one document editor at a time to a gutter bar's text editor and draws that editor's
 * syntax errors as red wavy underlines. When DocumentEditor is set, TextEditorDocumentEditorSlot
 * marks the editor as taken. It copies the editor's read-only state, text document, undo buffer
 * and completion provider into the text editor, and it redraws markers whenever
 * SyntaxErrorsChanged fires. ErrorMarkerManager owns those markers. Each marker is added both to
 * the manager's own list and to the bound document's effects, so Clear can take it out again, and
 * every change of state is made under a lock on the manager itself.
 */
namespace MELMEREN.IDE.TextEditor
{
    using System;
    using System.Drawing;

    using MELMEREN.IDE.DocumentManagement;
    using MELMEREN.SourceCode;
    using MELMEREN.TextDocument;
    using Document = MELMEREN.TextDocument.Document;
    using MELMEREN.Windows.Forms.Editor;
    using MELMEREN.CodeCompletion.TextEditor;

    public class TextEditorDocumentEditorSlot : AbstractTextEditorDocumentEditorSlot
    {
        public TextEditorDocumentEditorSlot(TextPointGutterBar gutterBar) : base(gutterBar)
        {
            this.syntaxErrorMarkers = new ErrorMarkerManager(Color.Red);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing the editor on dispose unhooks the event, frees the editor for another
                // slot, and detaches the text editor and the markers from its document.
                this.DocumentEditor = null;
            }

            base.Dispose (disposing);
        }

        public AbstractTextEditorDocumentEditor DocumentEditor
        {
            get
            {
                return this.documentEditor;
            }

            set
            {
                // An editor already linked to a different slot is rejected with an exception;
                // assigning the editor this slot already holds changes nothing.
                if (value != null && value.documentEditorSlot != null && !object.ReferenceEquals(value.documentEditorSlot, this))
                {
                    throw new ArithmeticException("DocumentEditor already assigned.");
                }

                if (!object.ReferenceEquals(value, this.documentEditor))
                {
                    // A new delegate over the same method is enough to unsubscribe, since
                    // delegates with the same target and method compare equal.
                    EventHandler documentEditor_SyntaxErrorsChangedInvoker =
                        new EventHandler(this.documentEditor_SyntaxErrorsChanged);
                    TextEditorBase textEditor = this.GutterBar.TextEditor as TextEditorBase;

                    if (this.documentEditor != null)
                    {
                        // The old editor's back-link is cleared before switching, so it can be
                        // assigned to another slot later.
                        this.documentEditor.documentEditorSlot = null;
                        this.documentEditor.SyntaxErrorsChanged -= documentEditor_SyntaxErrorsChangedInvoker;
                    }

                    this.documentEditor = value;

                    if (this.documentEditor != null)
                    {
                        this.documentEditor.documentEditorSlot = this;
                        this.documentEditor.SyntaxErrorsChanged += documentEditor_SyntaxErrorsChangedInvoker;
                        // ReadOnly is copied once, at assignment time.
                        this.GutterBar.TextEditor.ReadOnly = this.documentEditor.ReadOnly;
                        this.GutterBar.TextEditor.SetDocument(
                            this.documentEditor.TextDocument,
                            this.documentEditor.UndoRedoBufferController);

                        // The completion provider is handed on only when the text editor is a
                        // TextEditorBase.
                        if (textEditor != null)
                        {
                            textEditor.CCConnectionProvider = this.documentEditor.CCConnectionProvider;
                        }

                        // The marker document must be set before Show, which throws
                        // InvalidOperationException when no document is bound; setting it also
                        // clears markers left on the previous document.
                        this.syntaxErrorMarkers.Document = this.documentEditor.TextDocument;
                        this.syntaxErrorMarkers.Show(this.documentEditor.SyntaxErrors);
                    }
                    else
                    {
                        // With no editor, the text editor becomes writable and empty, and setting
                        // the markers' Document to null removes every marker.
                        this.GutterBar.TextEditor.ReadOnly = false;
                        this.GutterBar.TextEditor.Document = null;

                        if (textEditor != null)
                        {
                            textEditor.CCConnectionProvider = null;
                        }

                        this.syntaxErrorMarkers.Document = null;
                    }
                }
            }
        }

        protected override bool ToggleBreakpoint(int bpTextCoordsLine)
        {
            // The field is read once into a local. True tells the caller the toggle was forwarded
            // to an editor; false means the slot is empty.
            AbstractTextEditorDocumentEditor documentEditor = this.documentEditor;

            if (documentEditor != null)
            {
                documentEditor.ToggleBreakpoint(bpTextCoordsLine);
                return true;
            }

            return false;
        }

        private void documentEditor_SyntaxErrorsChanged(object sender, EventArgs e)
        {
            // Show clears all markers first, so each change redraws the full error list instead of
            // adding to it.
            this.syntaxErrorMarkers.Show(this.documentEditor.SyntaxErrors);
        }

        private AbstractTextEditorDocumentEditor documentEditor;
        private readonly ErrorMarkerManager syntaxErrorMarkers;
    }

        /// <summary>
    /// Summary description for ErrorMarkerManager.
    /// </summary>
    public class ErrorMarkerManager
    {
        #region Construction

        public ErrorMarkerManager(Color markerColor)
        {
            this.markerColor = markerColor;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The manager locks on itself. Monitor locks are reentrant, so the Add overloads and Clear
        /// can call each other while the lock is held.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return this;
            }
        }

        public Document Document
        {
            get
            {
                lock (this.SyncRoot)
                {
                    return this.document;
                }
            }

            set
            {
                // A different document first removes all markers from the old one; assigning the
                // same document keeps them.
                lock (this.SyncRoot)
                {
                    if (!object.ReferenceEquals(value, this.document))
                    {
                        this.Clear();
                        this.document = value;
                    }
                }
            }
        }

        /// <summary>
        /// When null, single-point errors get a one-character marker; when set, the Add overload
        /// taking only a start position widens them to word boundaries.
        /// </summary>
        public IWordBoundaryStrategy WordBoundaryStrategy
        {
            get
            {
                lock (this.SyncRoot)
                {
                    return this.wordBoundaryStrategy;
                }
            }

            set
            {
                lock (this.SyncRoot)
                {
                    this.wordBoundaryStrategy = value;
                }
            }
        }

        public Color MarkerColor
        {
            get
            {
                lock (this.SyncRoot)
                {
                    return this.markerColor;
                }
            }

            set
            {
                lock (this.SyncRoot)
                {
                    // Existing markers are recoloured in place, not recreated.
                    if (value != this.markerColor)
                    {
                        this.markerColor = value;

                        if (this.markers != null)
                        {
                            foreach (WaveLineMarker waveLineMarker in this.markers)
                            {
                                waveLineMarker.WaveColor = this.markerColor;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Public Methods

        public void Clear()
        {
            lock (this.SyncRoot)
            {
                if (this.markers != null)
                {
                    foreach (AbstractMarker marker in this.markers)
                    {
                        // Each marker is removed through its own group's document effects; the
                        // list object is then emptied and kept for later Adds.
                        marker.Group.Document.Effects.Remove(marker);
                    }

                    this.markers.Clear();
                }
            }
        }

        /// <summary>
        /// Replaces every current marker with one per compiler error. A null array throws
        /// ArgumentNullException, and an unbound document throws InvalidOperationException, checked
        /// in that order. An empty array just clears.
        /// </summary>
        public void Show(System.CodeDom.Compiler.CompilerError[] errors)
        {
            if (errors == null)
            {
                throw new ArgumentNullException("errors");
            }

            lock (this.SyncRoot)
            {
                if (this.document == null)
                {
                    throw new InvalidOperationException();
                }

                this.Clear();

                foreach (System.CodeDom.Compiler.CompilerError error in errors)
                {
                    this.Add(error);
                }
            }
        }

        /// <summary>
        /// Same as the compiler-error overload, but each parser error carries a full start and end
        /// region.
        /// </summary>
        public void Show(MELMEREN.Parser.ParserError[] errors)
        {
            if (errors == null)
            {
                throw new ArgumentNullException("errors");
            }

            lock (this.SyncRoot)
            {
                if (this.document == null)
                {
                    throw new InvalidOperationException();
                }

                this.Clear();

                foreach (MELMEREN.Parser.ParserError error in errors)
                {
                    this.Add(error);
                }
            }
        }

        /// <summary>
        /// Compiler errors give only a start point, so the marker's extent comes from the word
        /// boundary strategy or defaults to one character. They use ZOrderCompilerError, while
        /// parser errors use ZOrderParserError.
        /// </summary>
        public void Add(System.CodeDom.Compiler.CompilerError error)
        {
            if (error == null)
            {
                throw new ArgumentNullException("error");
            }

            this.Add(
                error.ErrorText, 
                ZOrderCompilerError, 
                new TextCoordinates(error.Line, error.Column));
        }

        public void Add(MELMEREN.Parser.ParserError error)
        {
            // The parser region supplies both ends, so no word boundary lookup is needed.
            MELMEREN.Parser.ParseLocation start = error.Region.Start;
            MELMEREN.Parser.ParseLocation end = error.Region.End;

            this.Add(
                error.ErrorText, 
                ZOrderParserError, 
                new TextCoordinates(start.Line, start.Character), 
                new TextCoordinates(end.Line, end.Character));
        }

        public void Add(string errorText, int zOrder, TextCoordinates start)
        {
            lock (this.SyncRoot)
            {
                if (this.document == null)
                {
                    throw new InvalidOperationException();
                }

                // The strategy is read once under the lock. Without one, start is passed as both
                // ends, which the four-argument overload widens to one character.
                IWordBoundaryStrategy strategy = this.wordBoundaryStrategy;

                if (strategy == null)
                {
                    this.Add(errorText, zOrder, start, start);
                }
                else
                {
                    // Under the document's writer lock, start is moved left to a word boundary.
                    // The end is then looked up rightwards from that new start with the
                    // StopAtWhitespace option.
                    using (this.document.SyncLock.AcquireWriter())
                    {
                        start = strategy.GetWordBoundaryOnLeft(this.document, start, WordBoundaryOptions.RelativeToTextCoords);
                        TextCoordinates end = strategy.GetWordBoundaryOnRight(this.document, start, WordBoundaryOptions.StopAtWhitespace);
                        this.Add(errorText, zOrder, start, end);
                    }
                }
            }
        }

        public void Add(string errorText, int zOrder, TextCoordinates start, TextCoordinates end)
        {
            if (errorText == null)
            {
                throw new ArgumentNullException("errorText");
            }

            WaveLineMarker waveLineMarker;

            lock (this.SyncRoot)
            {
                if (this.document == null)
                {
                    throw new InvalidOperationException();
                }

                if (this.markers == null)
                {
                    this.markers = new System.Collections.ArrayList();
                }

                // An empty or reversed range is replaced by one character from start, so every
                // marker has width. For example, (5,10) to (5,10) becomes (5,10) to (5,11).
                if (end <= start)
                {
                    end = new TextCoordinates(start.Line, start.Character + 1);
                }

                // The marker belongs to the document's marker group and is kept in both the list
                // and the document's effects; Clear undoes both.
                waveLineMarker = new WaveLineMarker(this.document.MarkerGroup, start, end, zOrder, this.markerColor, errorText);
                this.markers.Add(waveLineMarker);
                this.document.Effects.Add(waveLineMarker);
            }
        }
        #endregion

        #region Private Fields

        /// <summary>
        /// Z-order values passed to WaveLineMarker: 0 for parser errors and 1 for compiler errors.
        /// </summary>
        public static readonly int ZOrderParserError = 0;

        public static readonly int ZOrderCompilerError = 1;

        private Document document;

        private IWordBoundaryStrategy wordBoundaryStrategy;

        private Color markerColor;

        /// <summary>
        /// Created on the first Add and null until then, which Clear and MarkerColor both allow
        /// for.
        /// </summary>
        private System.Collections.ArrayList markers;
        #endregion
    }
}
