using System.Drawing;

using MELMEREN.Windows.Forms.Editor;
using MELMEREN.TextDocument;
using MELMEREN.TextDocument.Editor;
using MELMEREN.IDE.Services;
using MELMEREN.XUtility;

namespace MELMEREN.IDE.TextEditor
{
	/// <summary>
	/// Generischer Code-Editor für die IDE.
	/// </summary>
	public class GenericIDETextEditor : TextEditorBase
	{
		readonly TextPointGutterBar standardGutterBar;
		IStatusBarService statusBarService;

		/// <summary>
		/// Erzeugt eine neue Klasseninstanz.
		/// </summary>
		public GenericIDETextEditor() : base()
		{
			// Standard-Einstellungen
			LineHighlightColor = Color.FromArgb(255, 255, 200);
			Controller.FoldingStrategy = LineFoldingStrategy.Default;

			// GutterBars
			standardGutterBar = new TextPointGutterBar(18, true);
			// The line-marker gutter goes in at index 0 so it sits leftmost, with the folding
			// gutter right after it at index 1.
			GutterBars.Insert(0, this.standardGutterBar);
			GutterBars.Insert(1, new FoldingGutterBar(false));
			GutterSeparatorSpace = 2;

			// Kontrolle
			AddKeyboardController(new LineFoldingKeyboardController(Controller, this), - 10);
				// kimmt den FormattedEditKontroller und dem DefaultKontroller zuvor

			// Einstellungen
			this.statusBarService = (IStatusBarService)XServiceManager.Services[typeof(IStatusBarService)];
			// The cursor handler is hooked up only when a status bar service exists, so the
			// handler can call it without a null check.
			if (statusBarService != null)
				Controller.TextCursor.CoordinatesChanged += new TextPointCoordinatesEventHandler(textCursor_CoordinatesChanged);
			// Registration with the shared settings instance must be undone in Dispose; otherwise
			// that instance keeps a reference to this editor.
			TextEditorSettings.DefaultInstance.Register(this);
		}
		/// <summary>
		/// Gibt die benutzen Resourcen frei.
		/// </summary>
		/// <param name="disposing">Enthält true, wenn die Resourcen verwalteter Objekte freigegeben werden sollen, sonst false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				standardGutterBar.Clear();
				// Same condition as in the constructor, so a handler is removed only if one was
				// added.
				if (this.statusBarService != null)
					Controller.TextCursor.CoordinatesChanged -= new TextPointCoordinatesEventHandler(textCursor_CoordinatesChanged);
				TextEditorSettings.DefaultInstance.UnRegister(this);
				this.statusBarService = null;
			}
			base.Dispose (disposing);
		}

		/// <summary>
		/// Die Standard-Gutter-Bar.
		/// </summary>
		public TextPointGutterBar StandardGutterBar { get { return standardGutterBar; } }

		private void textCursor_CoordinatesChanged(object sender, TextPointCoordinatesEventArgs e)
		{
			// 1. Zeile, Spalte in Status-Bar anzeigen
			MELMEREN.SourceCode.TextCoordinates tc = e.NewCoordinates;
			// The cursor coordinates are zero-based but the status bar shows one-based values, so
			// line 0, character 4 is shown as line 1, column 5.
			statusBarService.SetLineColumn(tc.Line + 1, tc.Character + 1);
		}
	}
}
