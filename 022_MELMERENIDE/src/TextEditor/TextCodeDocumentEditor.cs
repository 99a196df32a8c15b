/*
 * Bridges a TextCode's background updater to the text editor. The TextCode's document is passed to
 * the base editor, parser errors come straight from the updater, and each Updated event is raised
 * again as SyntaxErrorsChanged on the main form's thread. The code-completion provider is built
 * over the same updater and cached only weakly.
 */
namespace MELMEREN.IDE.TextEditor
{
    using System;
    using System.Windows.Forms;

    using MELMEREN.Collections;
    using MELMEREN.IDE.DocumentManagement;
    using MELMEREN.SourceCode;
    using MELMEREN.SourceCode.UserData;
    using MELMEREN.TextDocument;
    using MELMEREN.Windows.Forms;
    using MELMEREN.Windows.Forms.Editor;
    using MELMEREN.CodeCompletion.TextEditor;
    using MELMEREN.CSharpParser.TextEditor;

    /// <summary>
    /// Summary description for TextCodeDocumentEditor.
    /// </summary>
    public abstract class TextCodeDocumentEditor : AbstractTextEditorDocumentEditor
    {
        #region Construction

        /// <summary>
        /// Runs inside the base-constructor call, so a null textCode raises ArgumentNullException
        /// before its Document is read.
        /// </summary>
        private static TextCode CheckForNull(TextCode textCode)
        {
            if (textCode == null)
            {
                throw new ArgumentNullException ("textCode");
            }
            return textCode;
        }
        public TextCodeDocumentEditor(IDocument document, TextCode textCode) : base (document, CheckForNull (textCode).Document)
        {
            this.textCode = textCode;
            // The subscription lasts until Dispose, so the updater keeps this editor reachable
            // until then.
            this.textCode.Updater.Updated += new EventHandler(textCode_Updater_Updated);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A newly created delegate with the same target and method removes the one added
                // in the constructor.
                this.textCode.Updater.Updated -= new EventHandler(this.textCode_Updater_Updated);
            }

            base.Dispose (disposing);
        }
        #endregion

        public override bool ReadOnly
        {
            get
            {
                // Read-only if either the base editor or the underlying TextCode says so.
                return base.ReadOnly || this.textCode.IsReadOnly;
            }
        }

        public override ICCConnectionProvider CCConnectionProvider
        {
            get
            {
                // The cache holds the provider only weakly. While a caller keeps it, every call
                // returns that same instance; once it has been collected, the next call builds a
                // new one over the same updater.
                if (this.ccConnProvider == null)
                {
                    this.ccConnProvider = new System.WeakReference(null);
                }

                ICCConnectionProvider provider = (ICCConnectionProvider)this.ccConnProvider.Target;

                if (provider == null)
                {
                    provider = new TextEditorCSharpCCConnectionUpdater(this.textCode.Updater);
                    this.ccConnProvider.Target = provider;
                }

                return provider;
            }
        }

        public override MELMEREN.Parser.ParserError[] SyntaxErrors
        {
            get
            {
                return this.textCode.Updater.Errors;
            }
        }

        public override event EventHandler SyntaxErrorsChanged
        {
            // Synchronized accessors lock on this editor instance, so concurrent add and remove
            // calls do not lose handlers.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.syntaxErrorsChanged += value;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.syntaxErrorsChanged -= value;
            }
        }

        #region Private Methods

        public override int GetInterestingLevel(int line, int column, bool designMode)
        {
            CodeLocation codeLocation = this.LocateObjectInTable(designMode, this.textCode);

            if (codeLocation != null)
            {
                Location location = new Location(column, line);

                if (codeLocation.StartLocation <= location &&
                    location <= codeLocation.EndLocation)
                {
                    return 100;
                }
            }

            return 0;
        }

        private void FireSyntaxErrorsChanged()
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot leave a null to invoke.
            EventHandler handler = this.syntaxErrorsChanged;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Updater Event Handling

        private void textCode_Updater_Updated(object sender, System.EventArgs e)
        {
            // If Updated arrives off the main form's thread, the event is queued onto that thread,
            // and it is dropped if the form has no handle yet or is disposed. Without a main form,
            // or when already on its thread, it fires directly.
            Form applicationMainForm = ApplicationManager.ApplicationMainForm;

            if (applicationMainForm != null && applicationMainForm.InvokeRequired)
            {
                if (applicationMainForm.IsHandleCreated && !applicationMainForm.IsDisposed)
                {
                    applicationMainForm.BeginInvoke(new MethodInvoker(this.FireSyntaxErrorsChanged));
                }
            }
            else
            {
                this.FireSyntaxErrorsChanged();
            }
        }
        #endregion

        #region Private Fields

        private readonly TextCode textCode;

        /// <summary>
        /// Created on the first use of CCConnectionProvider.
        /// </summary>
        private System.WeakReference ccConnProvider = null;

        private event EventHandler syntaxErrorsChanged;
        #endregion
    }
}
