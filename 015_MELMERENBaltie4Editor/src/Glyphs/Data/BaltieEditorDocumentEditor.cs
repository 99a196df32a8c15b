/*
 * Connects an icon editor control to the IDE's document editor contract. It translates positions
 * between generated code (through the base class's location table) and glyphs in the control's
 * rows, and attaches errors and debugger marks to icon commands. Compiler errors come in through
 * HighlightCompilerError, while background syntax errors come in on other threads through Clear
 * and ShowErrors and are posted to the control's thread; each kind is kept in its own list so it
 * can be cleared separately. MarkSelection colours an expression's glyphs and returns their
 * previous colours, which UnmarkSelection takes back to restore them. Dispose undoes the
 * constructor's wiring and nulls the control, which the public methods check first.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Data;
using MELMEREN.SourceCode.UserData;
using MELMEREN.IDE.Services;
using MELMEREN.IDE.CodeGeneration;
using MELMEREN.Parser;

using MELMEREN.Baltie4.IconCode;
using MELMEREN.IDE.DocumentManagement;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	//--------------------------------------------------------------------
	// BaltieEditorDocumentEditor
	// --------------------------------------------------------------------
	public class BaltieEditorDocumentEditor : AbstractDocumentEditor, ICodeErrorHighlighter
	{

		// Fields
		private BaltieEditorControl baltieEditorControl;
		/// <summary>
		/// The icon class shown in the editor; it is released in Dispose.
		/// </summary>
		private IconCodeClass iconCodeClass;
		/// <summary>
		/// Taken from the global service manager, so the status bar helpers check it for null
		/// before each use.
		/// </summary>
		private IStatusBarService statusBarService;
		/// <summary>
		/// Toolbar inserted into the control that holds the debugger adornments, each tied to one
		/// glyph row.
		/// </summary>
		private AdornmentToolbar adornmentToolbar;

		/// <summary>
		/// Icon commands that got a compiler error from HighlightCompilerError. The list is emptied
		/// before each new set and on Dispose, so the errors can be removed from exactly these
		/// commands.
		/// </summary>
		private ArrayList compilerErrorCommands;

		/// <summary>
		/// The background check of the code generated from the icons: the instant code service
		/// generates it after each change, the syntax parser service parses it, and the errors of
		/// both come to this editor as its highlighter.
		/// </summary>
		private InstantCodeService instantCodeService;
		private CodeSyntaxParserService codeSyntaxParserService;

		/// <summary>
		/// Every icon command that carries a syntax error of the background check.
		/// </summary>
		private ArrayList syntaxErrorCommands = new ArrayList();

		// Properties
		public override bool ReadOnly
		{

			get
			{
				return baltieEditorControl.IsReadOnly;
			}

			set
			{
				baltieEditorControl.IsReadOnly = value;
			}

		}

		public BaltieEditorControl BaltieEditorControl
		{
			get
			{
				return baltieEditorControl;
			}
		}

		// Constructors
		public BaltieEditorDocumentEditor(IDocument document, BaltieEditorControl editor, IconCodeClass iconCodeClass) : base(document)
		{
			// The document is passed on to the base constructor; only the editor and the icon
			// class are checked here.
			if (object.ReferenceEquals(editor, null)) {
				throw new ArgumentNullException("editor");
			} else if (object.ReferenceEquals(iconCodeClass, null)) {
				throw new ArgumentNullException("iconCodeClass");
			}
			this.statusBarService = (IStatusBarService) MELMEREN.XUtility.XServiceManager.Services[typeof(IStatusBarService)];

			this.baltieEditorControl = editor;
			// Dispose removes these handlers with new delegates built from the same methods and
			// target, which match the ones added here.
			this.baltieEditorControl.Leave += new System.EventHandler(this.baltieEditorControl_Leave);
			this.baltieEditorControl.Enter += new System.EventHandler(this.baltieEditorControl_Enter);
			this.baltieEditorControl.MouseMove += new System.Windows.Forms.MouseEventHandler(this.baltieEditorControl_MouseMove);

			this.adornmentToolbar = new AdornmentToolbar(this, baltieEditorControl);
			adornmentToolbar.Visible = true;
			// Put at index 0 of the control's toolbars; Dispose removes it again.
			this.baltieEditorControl.InsertToolbar(0, adornmentToolbar);

			compilerErrorCommands = new ArrayList();

			this.iconCodeClass = iconCodeClass;

			// Requires ProjectItem from the base class, which exists after base(document). This
			// editor is passed as the error highlighter, so the background jobs call Clear and
			// ShowErrors.
			this.instantCodeService = new InstantCodeService(this.ProjectItem, this);
			this.codeSyntaxParserService = new CodeSyntaxParserService(this.instantCodeService);
			// The editor follows the icon editor settings committed on the options page.
			PersistantBaltieEditorControlSettings.DefaultPersistantSettings.AddEditor(this.baltieEditorControl);
		}

		/// <summary>
		/// Line is clamped to the last row and then to zero, and column is measured in summed glyph
		/// widths. With widths 2, 1, 3 and column 3, the first span is 0 to 2, the second 2 to 3 (3
		/// is excluded), and the third 3 to 6, which matches at glyph index 2. A column past all
		/// glyphs scrolls nothing.
		/// </summary>
		public override void NavigateTo(int line, int column)
		{
			if (baltieEditorControl == null) {
				return;
			}
			if (baltieEditorControl.Rows.Count <= line) {
				line = baltieEditorControl.Rows.Count - 1;
			}
			if (line < 0) {
				line = 0;
			}
			// With no rows the line became -1 and then 0, so this guard is what skips the empty
			// control.
			if (line >= 0 && baltieEditorControl.Rows.Count > line) {
				GlyphCollection glyphs = baltieEditorControl.Rows[line];
				int glyphColumn = 0;
				double totalWidth = 0;
				foreach (Glyph g in glyphs) {
					if (totalWidth <= column && column < totalWidth + g.Width) {
						baltieEditorControl.EnsureVisible(line, glyphColumn);
						break;
					}
					glyphColumn++;
					totalWidth += g.Width;
				}
			}
		}

		public override void Activate()
		{
			if (this.baltieEditorControl == null) {
				return;
			}
			// The form is brought to the front before the control takes focus.
			System.Windows.Forms.Form form = this.baltieEditorControl.FindForm();
			if (form != null) {
				form.Activate();
			}
			this.baltieEditorControl.Focus();
		}

		public override void HighlightCompilerError(CompilerError[] errors)
		{
			if (baltieEditorControl == null) {
				return;
			}
			// The BeginUpdate and EndUpdate pair sits in try/finally, so the control resumes
			// painting even if mapping an error throws.
			baltieEditorControl.BeginUpdate();
			try {
				// Earlier compiler errors are dropped first, so only the current build's errors
				// show.
				ClearCompilerErrors();
				// Used only as a check that the project has compiled code to map against.
				CodeLocation pg = this.ProjectItem.CompiledCodeLocation;
				if (pg != null) {
					foreach (CompilerError ce in errors) {
						// This looks the error up outside design mode, with expression expansion,
						// so every icon joined into the same expression gets the error.
						IconCommand[] iconCommands = GetIconCommandFromLocation(ce.Line, ce.Column, false, true);
						if (iconCommands != null) {
							foreach (IconCommand iconCommand in iconCommands) {
								iconCommand.AddCompilerError(ce);
								compilerErrorCommands.Add(iconCommand);
							}
						}
					}
				}
			} finally {
				baltieEditorControl.EndUpdate();
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing) {
				// The background services are disposed before the lists are cleared. A ShowErrors
				// delegate that is still queued finds baltieEditorControl null and returns.
				this.codeSyntaxParserService.Dispose();
				this.instantCodeService.Dispose();
				ClearSyntaxErrors();
				PersistantBaltieEditorControlSettings.DefaultPersistantSettings.RemoveEditor(this.baltieEditorControl);
				// This must run before baltieEditorControl is nulled, because ClearCompilerErrors
				// calls BeginUpdate on it.
				ClearCompilerErrors();
				this.baltieEditorControl.RemoveToolbar(this.adornmentToolbar);
				this.baltieEditorControl.Leave -= new System.EventHandler(this.baltieEditorControl_Leave);
				this.baltieEditorControl.Enter -= new System.EventHandler(this.baltieEditorControl_Enter);
				this.baltieEditorControl.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.baltieEditorControl_MouseMove);
				this.adornmentToolbar.Adornments.Clear();
				this.compilerErrorCommands.Clear();
				this.compilerErrorCommands = null;
				this.iconCodeClass = null;
				this.baltieEditorControl = null;
			}
		}

		private void ClearCompilerErrors()
		{
			// Nests inside the update block of HighlightCompilerError when called from there.
			baltieEditorControl.BeginUpdate();
			try {
				foreach (IconCommand iconCommand in this.compilerErrorCommands) {
					iconCommand.ClearErrors();
				}
				this.compilerErrorCommands.Clear();
			} finally {
				baltieEditorControl.EndUpdate();
			}
		}

		#region ICodeErrorHighlighter Members

		/// <summary>
		/// Called from the background jobs; the icons change on the editor's thread.
		/// </summary>
		public void Clear()
		{
			// Posted to the control's thread, and dropped if the control has no handle or is
			// disposed.
			InvokeOnEditor(new System.Windows.Forms.MethodInvoker(ClearSyntaxErrors));
		}

		/// <summary>
		/// Marks the icons that the errors' places in the generated code map to, with the errors'
		/// texts. Errors found in code that has since been generated anew are left out; the new
		/// code brings its own. The generator's own errors count icons, not places in the code;
		/// they are left to the build, which reports them at their icons.
		/// </summary>
		public void ShowErrors(List<ParserError> errors, CodeLocation location, MELMEREN.SourceCode.Project.ProjectItem projectItem)
		{
			if (errors == instantCodeService.Errors) {
				return;
			}
			// The delegate runs later on the control's thread, so it reads this snapshot rather
			// than the caller's list.
			ParserError[] shown = errors.ToArray();
			InvokeOnEditor(delegate {
				// Errors found in code that is no longer the project item's LastCodeLocation are
				// stale and skipped.
				if (baltieEditorControl == null || location == null || location != this.ProjectItem.LastCodeLocation) {
					return;
				}
				foreach (ParserError error in shown) {
					IconCommand[] iconCommands = GetIconCommandFromLocation(error.Region.Start.Line + 1, error.Region.Start.Character + 1, true, true);
					if (iconCommands != null) {
						foreach (IconCommand iconCommand in iconCommands) {
							iconCommand.AddSyntaxError(new SyntaxError(this, error.ErrorText, error.Region.Start.Line,
								error.Region.Start.Character, error.Region.End.Line, error.Region.End.Character));
							syntaxErrorCommands.Add(iconCommand);
						}
					}
				}
			});
		}

		#endregion

		private void InvokeOnEditor(System.Windows.Forms.MethodInvoker method)
		{
			// The field is copied into a local so a Dispose on another thread cannot null it
			// between the check and BeginInvoke.
			BaltieEditorControl control = baltieEditorControl;
			if (control != null && control.IsHandleCreated) {
				control.BeginInvoke(method);
			}
		}

		private void ClearSyntaxErrors()
		{
			foreach (IconCommand iconCommand in this.syntaxErrorCommands) {
				// Passes this editor, which is also the owner given to each SyntaxError in
				// ShowErrors.
				iconCommand.ClearSyntaxErrors(this);
			}
			this.syntaxErrorCommands.Clear();
		}

		/// <summary>
		/// Handle returned by MarkSelection. AdornmentColors[i] is the colour Glyphs[i] had before
		/// it was marked.
		/// </summary>
		private class MarkSelectionObjCache
		{
			public Glyph[] Glyphs;
			public Color[] AdornmentColors;
		}

		public override void UnmarkSelection(object uniqueHandle)
		{
			// Handles of any other type are ignored.
			if (uniqueHandle is BaltieEditorDocumentEditor.MarkSelectionObjCache) {
				BaltieEditorDocumentEditor.MarkSelectionObjCache cache = (BaltieEditorDocumentEditor.MarkSelectionObjCache) uniqueHandle;
				if (cache == null || cache.Glyphs==null) {
					return;
				}
				// Both debugger adornment types are removed from the row of the first marked
				// glyph, whichever style was used.
				this.adornmentToolbar.Adornments.RemoveAt(cache.Glyphs[0].GlyphCollection, typeof(DebuggerCurrentFrameAdornment));
				this.adornmentToolbar.Adornments.RemoveAt(cache.Glyphs[0].GlyphCollection, typeof(DebuggerExecutionPointAdornment));
				if (this.baltieEditorControl != null) {
					int i = 0;
					foreach (Glyph g in cache.Glyphs) {
						g.AdornmentBackColor = cache.AdornmentColors[i];
						i++;
					}
				}
			}
		}

		/// <summary>
		/// Finds the glyph covering a line and a column measured in glyph widths. The line is
		/// clamped down to the last row, and a negative line or an empty row gives null. A negative
		/// column becomes 0. A column past the row's end gives the last glyph, so with widths 2 and
		/// 1, column 5 returns the second glyph.
		/// </summary>
		private Glyph GetGlyphFromCoordinates(int line, int column)
		{
			int origLine = line;
			int c = -1;
			c++;//Does nothing, for a debug break point.

			// fix bounds
			if (line >= baltieEditorControl.Rows.Count) {
				line = baltieEditorControl.Rows.Count - 1;
			}
			if (line < 0) {
				return null;
			}
			if (c > 0 && line == origLine) {
				return null;
			}
			GlyphCollection glyphs = baltieEditorControl.Rows[line];
			if (glyphs.Count == 0) {
				return null;
			}
			if (column < 0) {
				column = 0;
			}
			double totalWidth = 0;
			foreach (Glyph g in glyphs) {
				if (totalWidth <= column && totalWidth + g.Width > column) {
					return g;
				}
				totalWidth += g.Width;
			}
			// Hack
			return glyphs[glyphs.Count - 1];
		}

		public override object MarkSelection(Point pointStart, Point pointEnd, MarkSelectionStyle style)
		{
			if (baltieEditorControl == null) {
				return null;
			}
			
			// Point X is the column and Y is the line.
			Glyph glyph = GetGlyphFromCoordinates(pointStart.Y, pointStart.X);
			if (glyph == null) {
				return null;
			}
			
			MarkSelectionObjCache cache = new MarkSelectionObjCache();
			FastArray<Glyph> glyphs = new FastArray<Glyph>();
			FastArray<Color> adornmentBackgroundColors = new FastArray<Color>();
			bool firstIteration = true;

			Glyph g;
			// The whole joined expression around the glyph is marked, and each glyph's colour is
			// recorded before it changes.
			foreach (IconCommand ic in GetExpressionIcons(glyph.IconCommand, true)) {
				g = this.BaltieEditorControl.CommandToGlyph(ic);
				glyphs.Add(g);
				adornmentBackgroundColors.Add(g.AdornmentBackColor);
				switch (style) {
					case MarkSelectionStyle.SelectResult:
						this.baltieEditorControl.SetSelection(g, g);
						break;
						
					case MarkSelectionStyle.NormalMarkingNextState:
					case MarkSelectionStyle.NormalMarkingNextStateAndBringFrontForm:
						// Yellow marks the next execution state. The execution-point adornment
						// replaces any current-frame adornment on the first glyph's row and is
						// added only once per row.
						g.AdornmentBackColor = Color.Yellow;
						if (firstIteration) {
							firstIteration = false;
							this.adornmentToolbar.Adornments.RemoveAt(g.GlyphCollection, typeof(DebuggerCurrentFrameAdornment));
							if (!this.adornmentToolbar.Adornments.Contains(g.GlyphCollection, typeof(DebuggerExecutionPointAdornment))) {
								this.adornmentToolbar.Adornments.Add(new DebuggerExecutionPointAdornment(g.GlyphCollection, this.adornmentToolbar));
							} 
						}
						break;

					case MarkSelectionStyle.RemovePreviousAndNormalMarkingCallingState:
					case MarkSelectionStyle.RemovePreviousAndNormalMarkingCallingStateAndBringFrontForm:
						// Lime marks a calling frame, with the current-frame adornment handled the
						// same way.
						g.AdornmentBackColor = Color.Lime;
						if (firstIteration) {
							firstIteration = false;
							this.adornmentToolbar.Adornments.RemoveAt(g.GlyphCollection, typeof(DebuggerExecutionPointAdornment));
							if (!this.adornmentToolbar.Adornments.Contains(g.GlyphCollection, typeof(DebuggerCurrentFrameAdornment))) {
								this.adornmentToolbar.Adornments.Add(new DebuggerCurrentFrameAdornment(g.GlyphCollection, this.adornmentToolbar));
							}
						}
						break;

					default:
						// The style is the same on every pass, so this throws on the first icon
						// before any colour is changed.
						throw new NotImplementedException(
							"Style " + Enum.GetName(typeof(MarkSelectionStyle), style.ToString())
							+ " is not implemented");
				}
			}
			cache.Glyphs = glyphs.ToArray();
			cache.AdornmentColors = adornmentBackgroundColors.ToArray();
			return cache;
		}


		/// <summary>
		/// The out values echo the input unchanged. The first glyph of the single icon at the code
		/// location gives its pixel position divided by the grid size; with a 32×20 grid, pixel
		/// (96, 40) becomes cell (3, 2).
		/// </summary>
		public override Point ConvertToLocalCoordinates(int line, int column, bool designMode, out int fileLine, out int fileColumn)
		{
			fileLine = line;
			fileColumn = column;
			if (baltieEditorControl == null) {
				return Point.Empty;
			}
			Glyph[] gs = GetGlyphFromLocation(line, column, designMode, false);
			if (gs != null && gs.Length > 0) {
				Point res = gs[0].Bounds.Location;
				return new Point(res.X / BaltieEditorControl.EditorGridWidth, res.Y / BaltieEditorControl.EditorGridHeight);
			}
			return Point.Empty;
		}
		
		/// <summary>
		/// Returns the code start of the first icon at or after the glyph that has an entry in the
		/// location table. The ref line and column move to that icon's glyph, or to the last icon
		/// of the chain. If no icon in the chain has an entry, the end of the nearest owner that
		/// has one is returned, and (-1, -1) is returned when nothing is found.
		/// </summary>
		public override Point[] ConvertToFileCoordinates(ref int line, ref int column, bool designMode)
		{
			if (baltieEditorControl == null) {
				return new Point[]{new Point(-1, -1)};
			}
			Glyph glyph = GetGlyphFromCoordinates(line, column);
			CodeLocation location = null;
			if (glyph != null) {
				IconCommand iconCommand = glyph.IconCommand;
				while (location == null) {
					location = base.LocateObjectInTable(designMode, iconCommand);
					if (location != null || iconCommand.FollowingCommand == null) {
						Glyph iconGlyph = this.BaltieEditorControl.CommandToGlyph(iconCommand);
						if (iconGlyph != null) {
							line = iconGlyph.Line;
							column = (int) iconGlyph.Position.X;
						}
					}
					if (iconCommand.FollowingCommand == null) {
						for (IChangeNotifier le = iconCommand.Owner; le != null; le = le.Owner) {
							location = base.LocateObjectInTable(designMode, le);
							if (location != null) {
								return new Point[] {new Point(location.EndLocation.Column, location.EndLocation.Line)};
							}
						}
						break;
					}
					iconCommand = iconCommand.FollowingCommand;
				}
			}
			Point res = (location!=null)?new Point(location.StartLocation.Column, location.StartLocation.Line):new Point(-1, -1);
			return new Point[]{res};
		}

		/// <summary>
		/// Skips whitespace commands. If all are whitespace it falls back to FirstCommand, and the
		/// caller handles a null result.
		/// </summary>
		private IconCommand GetFirstValidIcon(IconCollection icons)
		{
			foreach (IconCommand ic in icons) {
				if (!DefaultCommandVisitor.Instance.IsWhitespaceCommand(ic)) {
					return ic;
				}
			}
			return icons.FirstCommand;
		}

		/// <summary>
		/// Maps a code position to icon commands. The table gives a location and possibly a
		/// narrower foundLocation, and a CodeValue is unwrapped to its value. A whole icon block
		/// either hands over to a narrower object or resolves to its method header or first
		/// non-whitespace icon. Commands, methods and header data then resolve directly.
		/// </summary>
		private IconCommand[] GetIconCommandFromLocation(int line, int column, bool designMode, bool expression)
		{
			CodeLocation foundLocation;
			CodeLocation loc = base.LocateObjectInTable(designMode, column, line, out foundLocation);
			if (loc != null) {
				object responsible = loc.ResponsibleObject;
				if (responsible is CodeValue) {
					responsible = ((CodeValue)responsible).Value;
				}
				if (responsible is IconCode.IconCode) {
					IconCollection icons = ((IconCode.IconCode) responsible).Icons;
					if (!(foundLocation == null || foundLocation.ResponsibleObject == responsible)) {
						loc = foundLocation;
						responsible = loc.ResponsibleObject;
						//fall through
					} else {
						// Responsible object is entire method (almost past the end of last code in method)
						if (((IconCode.IconCode) responsible).Parent is IconMethod) {
							IconMethod parentMethod = (IconMethod) ((IconCode.IconCode) responsible).Parent;
							if (parentMethod.IconMethodHeader.Icons.Count > 0) {
								// Point at the method header instead
								return GetExpressionIcons(parentMethod.IconMethodHeader.Icons.FirstCommand, expression);
							}
						}
						IconCommand firstIcon = GetFirstValidIcon(icons);
						if (firstIcon == null) {
							return null;
						}
						return GetExpressionIcons(firstIcon, expression);
					}
				}
				if (responsible is IconCommand) {
					IconCommand iconCommand = (IconCommand) responsible;
					return GetExpressionIcons(iconCommand, expression);
				} else if (responsible is IconMethod) {
					IconMethod im = (IconMethod) responsible;
					if (im.IconMethodHeader.Icons.Count == 0)
						return null;
					return GetExpressionIcons(im.IconMethodHeader.Icons.FirstCommand, expression);
				} else if (responsible is DataObject) {
					if (((DataObject) responsible).Owner is IconMethod) {
						// We are in a method header
						IconMethod im = (IconMethod) ((DataObject) responsible).Owner;
						if (im.IconMethodHeader.Icons.Count == 0)
							return null;
						return GetExpressionIcons(im.IconMethodHeader.Icons.FirstCommand, expression);
					} else if (((DataObject) responsible).Owner is FixedFormalParameter) {
						FixedFormalParameter ffp = (FixedFormalParameter) ((DataObject) responsible).Owner;
						FormalParameterList fpl = (FormalParameterList) ffp.Owner;
						if (fpl != null) {
							// The parameter index picks the matching VariableHeaderCommand in the
							// header. Index 1 with header icons [name, var, var] gives currCommand
							// 0 at the first var and 1 at the second, which is returned.
							int computedParameterIndex = fpl.FixedParameters.IndexOf(ffp);
							if (fpl.Owner is IconMethod) {
								IconMethod m = (IconMethod) fpl.Owner;
								if (m.IconMethodHeader.Icons.Count > 0) {
									int currCommand = -1;
									foreach (IconCommand ic in m.IconMethodHeader.Icons) {
										if (ic is VariableHeaderCommand) {
											currCommand++;
										}
										if (computedParameterIndex == currCommand) {
											return GetExpressionIcons(ic, expression);
										}
									}
									// Could not find the correct parameter icon, return first icon in the method header
									return GetExpressionIcons(m.IconMethodHeader.Icons.FirstCommand, expression);
								}
							}
						}
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Walks left while icons are left-joined to find the expression's start and counts them,
		/// then walks right while they are right-joined. Called on B in A-B-C, it returns [A, B,
		/// C]. The array is filled forward from the start, so it relies on FollowingCommand
		/// matching the join flags.
		/// </summary>
		private IconCommand[] GetExpressionIcons(IconCommand iconCommand, bool expression)
		{
			if (expression) {
				IconCommand c = iconCommand;
				int count = 1;
				while (c.LeftJoined) {
					if (c.PreviosCommand == null)
						break;//Must not happen, but it does happen, flipping over.
					c = c.PreviosCommand;
					count++;
				}
				IconCommand c2 = iconCommand;
				while (c2.RightJoined) {
					if (c2.FollowingCommand == null)
						break;//Must not happen, but it does happen, flipping over.
					count++;
					c2 = c2.FollowingCommand;
				}
				IconCommand[] ics = new IconCommand[count];
				IconCommand c3 = c;
				for (int i = 0; i < count; i++) {
					ics[i] = c3;
					c3 = c3.FollowingCommand;
				}
				return ics;
			} else {
				return new IconCommand[]{iconCommand};
			}
		}
		
		/// <summary>
		/// Gives all glyphs or none: if any icon has no glyph, the result is null.
		/// </summary>
		private Glyph[] GetGlyphFromLocation(int line, int column, bool designMode, bool expression)
		{
			IconCommand[] iconCommands = GetIconCommandFromLocation(line, column, designMode, expression);
			if (iconCommands != null) {
				Glyph[] glyphs = new Glyph[iconCommands.Length];
				for (int c = 0; c < iconCommands.Length; c++) {
					glyphs[c] = baltieEditorControl.CommandToGlyph(iconCommands[c]);
					if (glyphs[c] == null) {
						return null;
					}
				}
				return glyphs;
			}
			return null;
		}

		/// <summary>
		/// Returns 100 when the code position maps to glyphs, and -1 otherwise or after Dispose.
		/// </summary>
		public override int GetInterestingLevel(int line, int column, bool designMode)
		{
			if (baltieEditorControl == null) {
				return -1;
			}
			
			Glyph[] glyphs = GetGlyphFromLocation(line, column, designMode, true);
			if (glyphs != null) {
				return 100;
			}
			return -1;
		}

		private void ClearStatusBar()
		{
			if (statusBarService!=null) {
				statusBarService.Text = "";
			}
		}

		private void UpdateStatusBar()
		{
			if (statusBarService!=null) {
				// The control's zero-based cursor is shown one-based.
				statusBarService.SetLineColumn(baltieEditorControl.CursorLine+1, baltieEditorControl.CursorColumn+1);
				Glyph glyph = baltieEditorControl.HoverGlyph;
				if (glyph != null) {
					statusBarService.Text = glyph.ToolTip;
				} else {
					statusBarService.Text = string.Empty;
				}
			}
		}

		private void baltieEditorControl_HoverGlyphChanged(object sender, EventArgs e)
		{
			UpdateStatusBar();
		}

		private void baltieEditorControl_ActiveGlyphChanged(object sender, EventArgs e)
		{
			UpdateStatusBar();
		}

		private void baltieEditorControl_Leave(object sender, System.EventArgs e)
		{
			// Leaving clears the text so it does not stay while another editor has focus.
			ClearStatusBar();
		}

		private void baltieEditorControl_Enter(object sender, System.EventArgs e)
		{
			UpdateStatusBar();
		}

		private void baltieEditorControl_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			UpdateStatusBar();
		}
	}
}
