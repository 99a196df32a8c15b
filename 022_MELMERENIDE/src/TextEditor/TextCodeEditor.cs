using System;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.TextDocument;
using MELMEREN.IDE.TextEditor;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.IDE.TextEditor
{
	/// <summary>
	/// Beschreibt einen Editor für Quellcodes.
	/// </summary>
	public class TextCodeEditor : GenericIDETextEditor
	{
		private MELMEREN.SourceCode.UserData.TextCode textCode;
		private EventHandler updater_Updated_Handler;
		/// <summary>
		/// Nesting counter that is raised while this class sets the document itself; it is not zero
		/// only inside InternalEnabledSetDocument.
		/// </summary>
		private int documentChangeEnabled;

		/// <summary>
		/// Erzeugt eine neue Klasseninstanz.
		/// </summary>
		public TextCodeEditor() : base()
		{
			// Generelle Klassen
			this.HighlightingDecorator = new MELMEREN.TextDocument.DefaultHighlightingDecorator(new CSharpHighlightingProvider());
			this.updater_Updated_Handler = new EventHandler(updater_Updated);

			// Control defaults
			this.BackColor = SystemColors.Window;
		}

		/// <summary>
		/// Der Text-Code-Aktualisierer.
		/// </summary>
		public MELMEREN.SourceCode.UserData.TextCode TextCode
		{
			get	{ return this.textCode; }
			set
			{
				// Assigning the same instance again does nothing, so the Updated handler is never
				// added twice.
				if (this.textCode != value)
				{
					// The handler is removed from the old updater before the field is replaced, so
					// an old updater cannot keep calling this editor.
					if (this.textCode != null)
						this.textCode.Updater.Updated -= this.updater_Updated_Handler;
					this.textCode = value;
					if (this.textCode != null)
					{
						InternalEnabledSetDocument(this.textCode.Document);
						this.textCode.Updater.Updated += this.updater_Updated_Handler;
						// The completion provider is tied to the updater of the current code and
						// is replaced on each switch.
						this.CCConnectionProvider = new MELMEREN.CSharpParser.TextEditor.TextEditorCSharpCCConnectionUpdater(this.textCode.Updater);
					}
					else
					{
						InternalEnabledSetDocument(null);
						this.CCConnectionProvider = null;
					}
				}
			}
		}

		/// <summary>
		/// Gibt die benutzen Resourcen frei.
		/// </summary>
		/// <param name="disposing">Enthält true, wenn die Resourcen verwalteter Objekte freigegeben werden sollen, sonst false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Setting TextCode to null removes the Updated handler and clears the document and
				// the provider.
				this.TextCode = null;
				this.updater_Updated_Handler = null;
			}
			base.Dispose (disposing);
		}

		private void InternalEnabledSetDocument(Document newDocument)
		{
			documentChangeEnabled++;
			try
			{
				Document = newDocument;
			}
			finally
			{
				// Lowered in finally, so a throwing Document setter still leaves the counter
				// balanced.
				documentChangeEnabled--;
			}
		}
		/// <summary>
		/// Wird ausgelöst, wenn sich das Dokument im Editor ändert.
		/// </summary>
		/// <param name="e">Ereignisargumente.</param>
		protected override void OnDocumentChanging(EventArgs e)
		{
			// do nothing - no external document setting possible
		}

		private void updater_Updated(object sender, EventArgs e)
		{
			// A local copy is taken because the field can be set to null between the check and its
			// use.
			MELMEREN.SourceCode.UserData.TextCode tc = this.textCode;
			if (tc != null)
			{
				MELMEREN.Parser.ParserError[] errors = tc.Updater.Errors;
				// Updated may be raised on another thread, so the errors are passed to the UI
				// thread with BeginInvoke.
				if (InvokeRequired)
				{
					BeginInvoke(new DisplayParserErrorsDelegate(DisplayParserErrors), new object[]{errors});
				}
				else
					DisplayParserErrors(errors);
			}
		}

		private delegate void DisplayParserErrorsDelegate(MELMEREN.Parser.ParserError[] errors);
	}
}
