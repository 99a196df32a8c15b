/*
 * Provides the shared behaviour of editors that show a text document in a text editor control
 * reached through a slot. The editor holds that slot in documentEditorSlot and detaches from it on
 * disposal. Activation, read-only state and navigation are forwarded to the slot's control, and do
 * nothing while no slot is attached. Positions given in file coordinates are mapped into local
 * document coordinates, and back, through the code location returned by LocateObjectInTable, and
 * are clamped to that location's range and to the document's real lines. Compiler errors go
 * through the same mapping and become markers in a lazily created ErrorMarkerManager, which is
 * cleared on each new batch of errors and on disposal.
 */
#region Using directives

using System;
using System.Drawing;
using System.CodeDom.Compiler;

using MELMEREN.SourceCode;
using MELMEREN.TextDocument;
using Document = MELMEREN.TextDocument.Document;
using MELMEREN.Windows.Forms.Editor;
using MELMEREN.CodeCompletion.TextEditor;
using MELMEREN.IDE.DocumentManagement;

#endregion

namespace MELMEREN.IDE.TextEditor
{
	public abstract class AbstractTextEditorDocumentEditor : AbstractTextDocumentEditor
	{
		#region Fields

		/// <summary>
		/// Never assigned in this class, so it may be null; every member reads it once into a local
		/// and checks that local for null before use.
		/// </summary>
		internal TextEditorDocumentEditorSlot documentEditorSlot;
		/// <summary>
		/// Stays null until the first compiler error that maps to a position at or after the region
		/// start; it is then created with blue markers and bound to TextDocument.
		/// </summary>
		private ErrorMarkerManager errorManager;
		private bool readOnly;

		#endregion

		#region Constructors

		public AbstractTextEditorDocumentEditor(IDocument document, Document textDocument)
			: base(document, textDocument)
		{
		}

		#endregion

		#region Destructor, Dispose

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (errorManager != null)
				{
					// The markers are cleared and unbound from TextDocument before the manager is
					// dropped, so none are left attached to the document.
					errorManager.Clear();
					errorManager.Document = null;
					errorManager = null;
				}

				TextEditorDocumentEditorSlot dv = this.documentEditorSlot;
				if (dv != null)
				{
					// Breaks the slot's back-reference to this editor.
					dv.DocumentEditor = null;
				}
			}

			base.Dispose(disposing);
		}

		#endregion

		#region Public properties

		/// <summary>
		/// These are defaults for editors without code completion or syntax checking: no connection
		/// provider and an empty error list. The event's add and remove ignore handlers, so
		/// SyntaxErrorsChanged never fires here.
		/// </summary>
		public virtual ICCConnectionProvider CCConnectionProvider
		{
			get { return null; }
		}

		public virtual MELMEREN.Parser.ParserError[] SyntaxErrors
		{
			get { return MELMEREN.Parser.ParserError.Empty; }
		}

		public virtual event EventHandler SyntaxErrorsChanged
		{
			add { }
			remove { }
		}

		#endregion

		#region Public methods

		public override void Activate()
		{
			TextEditorDocumentEditorSlot dv = this.documentEditorSlot;
			if (dv != null)
			{
				// The containing form is activated first and keyboard focus then moves to the
				// editor control; if the control has no form, activation is skipped.
				System.Windows.Forms.Form activeForm = dv.GutterBar.TextEditor.FindForm();
				if (activeForm != null)
					activeForm.Activate();
				dv.GutterBar.TextEditor.Focus();
			}
		}

		public override bool ReadOnly
		{
			get { return readOnly; }
			set
			{
				// Only a real change is stored and forwarded; with no slot attached, the value is
				// kept in the field alone.
				if (value != readOnly)
				{
					readOnly = value;

					TextEditorDocumentEditorSlot dv = this.documentEditorSlot;
					if (dv != null)
					{
						dv.GutterBar.TextEditor.ReadOnly = this.readOnly;
					}
				}
			}
		}

		public override void NavigateTo(int line, int column)
		{
			TextEditorDocumentEditorSlot dv = this.documentEditorSlot;
			if (dv != null)
			{
				// TextCoordinates takes the line first, whereas Location takes the column first.
				dv.SetCursorCoordinates(new TextCoordinates(line, column));
			}
		}

		#endregion

		#region Goto Declaration-Functionality

		/// <summary>
		/// Returns 100 when (line, column) lies inclusively between the located region's start and
		/// end, and 0 when it lies outside or when there is no region.
		/// </summary>
		public override int GetInterestingLevel(int line, int column, bool designMode)
		{
			CodeLocation baseCodeLoc = LocateObjectInTable(designMode, this.TextDocument);
			if (baseCodeLoc != null)
			{
				Location pos = new Location(column, line);
				if (baseCodeLoc.StartLocation <= pos && pos <= baseCodeLoc.EndLocation)
				{
					return +100;
				}
			}
			return 0;
		}

		public override Point ConvertToLocalCoordinates(int line, int column, bool designMode, out int fileLine, out int fileColumn)
		{
			// Without a located region, the input is passed through unchanged as file coordinates
			// and an empty point is returned; the helper's outside flag is discarded.
			CodeLocation baseCodeLoc = LocateObjectInTable(designMode, this.TextDocument);
			if (baseCodeLoc != null)
			{
				int outside;
				return ConvertToLocalCoordinates(baseCodeLoc, line, column, out fileLine, out fileColumn, out outside);
			}
			else
			{
				fileLine = line;
				fileColumn = column;
				return Point.Empty;
			}
		}

		/// <summary>
		/// The ref line and column are left unchanged. The result always holds exactly one point,
		/// with X as the file column and Y as the file line, or (-1, -1) when no region is found.
		/// </summary>
		public override Point[] ConvertToFileCoordinates(ref int line, ref int column, bool designMode)
		{
			CodeLocation baseCodeLoc = LocateObjectInTable(designMode, this.TextDocument);

			Point point;
			Location location;
			if (baseCodeLoc != null)
			{
				location = baseCodeLoc.ToFile(line, column);
				point = new Point(location.Column, location.Line);
			}
			else
			{
				point = new Point(-1, -1);
			}

			return new Point[] { point };
		}

		/// <summary>
		/// Replaces all previous compiler markers with markers for the given errors; an empty array
		/// only clears them.
		/// </summary>
		public override void HighlightCompilerError(CompilerError[] errors)
		{
			if (errors == null)
				throw new ArgumentNullException("errors");

			if (errorManager != null)
				errorManager.Clear();

			if (this.TextDocument != null)
			{
				CodeLocation baseCodeLoc = LocateObjectInTable(false, this.TextDocument);

				if (baseCodeLoc != null)
				{
					// Insert error markers into code:

					int fileLine, fileColumn, outside;
					Point errorPos;

					foreach (CompilerError error in errors)
					{
						errorPos = ConvertToLocalCoordinates(baseCodeLoc, error.Line, error.Column, out fileLine, out fileColumn, out outside);

						// An error before the region start, or one clamped to the document's last
						// line or a line end, reports -1 and gets no marker. An error past the
						// region end reports +1, is pinned to the end, and is still marked.
						if (outside >= 0)
						{
							if (errorManager == null)
							{
								errorManager = new ErrorMarkerManager(Color.Blue);
								errorManager.WordBoundaryStrategy = DefaultWordBoundaryStrategy.CSharpWordFinder;
								errorManager.Document = this.TextDocument;
							}

							// The Point holds X = column and Y = line, so the two are swapped back
							// into TextCoordinates order.
							errorManager.Add(error.ErrorText, ErrorMarkerManager.ZOrderCompilerError, new TextCoordinates(errorPos.Y, errorPos.X));
						}
					}
				}
			}
		}

		protected override bool GetBreakpointTextRegion(int textLineIndex, out TextCoordinates start, out TextCoordinates end)
		{
			// The breakpoint region is looked up from column 0 of the given line.
			return BreakpointMarker.GetBreakpointRegion(this.TextDocument, new TextCoordinates(textLineIndex, 0), out start, out end);
		}

		/// <summary>
		/// Returns local coordinates as a Point and the file coordinates of that same clamped
		/// position. The outside flag is -1 for a position before the region or one clamped to the
		/// document, +1 for one after the region, and 0 otherwise.
		/// </summary>
		private Point ConvertToLocalCoordinates(CodeLocation baseCodeLoc, int line, int column, out int fileLine, out int fileColumn, out int outside)
		{
			// Negative inputs become 0 before the range check.
			Location errorPos = new Location((column >= 0) ? column : 0, (line >= 0) ? line : 0);
			if (errorPos < baseCodeLoc.StartLocation)
			{
				errorPos = baseCodeLoc.StartLocation;
				outside = -1;
			}
			else if (baseCodeLoc.EndLocation < errorPos)
			{
				errorPos = baseCodeLoc.EndLocation;
				outside = +1;
			}
			else outside = 0;

			errorPos = baseCodeLoc.ToLocal(errorPos.Line, errorPos.Column);

			// All three reader locks are held while the line count and the line length are read,
			// so both values come from one state of the text.
			using (this.TextDocument.SyncLock.AcquireReader())
			using (this.TextDocument.Text.SyncLock.AcquireReader())
			using (this.TextDocument.Text.Lines.SyncLock.AcquireReader())
			{
				ITextLineCollection lines = this.TextDocument.Text.Lines;

				// Fallback-Behandlung, falls die Erzeugung der Koordinate in der Datei fehl geschlagen hat

				int count = lines.Count;
				if (errorPos.Line >= count)					// falls die zurückgegebene Zeile außerhalb der Datei liegt
				{
					errorPos = new Location(errorPos.Column, count - 1);
					outside = -1;
				}
				int length = (errorPos.Line < count ? lines[errorPos.Line].Length : 0);
				if (errorPos.Column > length)				// falls die zurückgegebene Spalte außerhalb der Datei liegt
				{
					errorPos = new Location(length, errorPos.Line);
					outside = -1;
				}
			}

			Point result = new Point(errorPos.Column, errorPos.Line);

			errorPos = baseCodeLoc.ToFile(errorPos.Line, errorPos.Column);				// Change to 'file' (Gui-based) coordinates again

			fileLine = errorPos.Line;
			fileColumn = errorPos.Column;

			return result;
		}

		#endregion
	}
}
