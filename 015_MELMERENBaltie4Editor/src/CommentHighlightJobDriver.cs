/*
 * A background job that walks the editor's glyphs in order, marks each as inside or outside a
 * comment, and gives braces, square brackets and round brackets a color scheme equal to their
 * nesting depth when they are outside comments. It reads either the editor control's rows or a
 * flat glyph array passed to the other constructor. In control mode, the bounds of changed glyphs
 * are gathered in a cached redraw controller, and one redraw is posted to the UI thread after the
 * pass. Comment and bracket state lives in fields that are reset at the start of each pass, and a
 * flag checked between glyphs stops a pass early.
 */
using System;
using System.Windows.Forms;

using MELMEREN.XUtility;
using MELMEREN.IDE;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs;
using MELMEREN.Baltie4.Editor.Glyphs.Data;

namespace MELMEREN.Baltie4.Editor
{
	public class CommentHighlightJobDriver: BackgroundJobDriver
	{

		private BaltieEditorControl control;
		private IRedrawController redrawController;
		private Glyph[] glyphs;

		public IRedrawController RedrawController {
			get { return redrawController; }
		}

		/// <summary>
		/// Glyph-list mode has no control and no redraw controller, so glyph states change without
		/// any bounds being collected or any redraw being posted.
		/// </summary>
		public CommentHighlightJobDriver(Glyph[] glyphs)
		{
			if (glyphs == null)
				throw new ArgumentNullException("glyphs");

			this.glyphs = glyphs;
		}

		public CommentHighlightJobDriver(BaltieEditorControl control)
		{
			if (control == null)
				throw new ArgumentNullException("control");

			this.control = control;
			this.redrawController = new CachedRedrawController(control);
		}

		/// <summary>
		/// Setting a new value restarts the job so that every bracket is recolored; assigning the
		/// current value does nothing.
		/// </summary>
		public bool ParenthesisesColoring {
			get { return parenthesisesColoring; }
			set {
				if (parenthesisesColoring != value) {
					parenthesisesColoring = value;
					Restart();
				}
			}
		}

		public void Restart()
		{
			Start();
		}

		private bool terminate = false;
		private bool parenthesisesColoring = true;
		/// <summary>
		/// A level of -1 means no bracket of that kind is open, so the first opening bracket gets
		/// level 0.
		/// </summary>
		private int braceLevel = -1;
		private int roundBracketLevel = -1;
		private int squareBracketLevel = -1;
		
		private bool Terminate {
			get { return terminate; }
			set { terminate = value; }
		}
		
		private void SetInActiveGlyph(Glyph glyph, bool value)
		{
			if (value != glyph.IsTemporary) {
				if (glyph.IsTemporary) {
					glyph.StateInternal ^= DrawGlyphState.Temporary;
				} else {
					glyph.StateInternal |= DrawGlyphState.Temporary;
				}
			}
		}

		private void SetInCommentedGlyph(Glyph glyph, bool value)
		{
			if (value != glyph.IsCommented) {
				// In the glyph-list mode there is no redraw controller, so no bounds are collected.
				if (redrawController != null) {
					redrawController.UnionBounds(glyph);
				}
				if (glyph.IsCommented) {
					// The flag is known to be set here, so XOR clears it.
					glyph.StateInternal ^= DrawGlyphState.Commented;
				} else {
					glyph.StateInternal |= DrawGlyphState.Commented;
				}
			}
		}

		private bool inComment = false;
		private bool lineComment = false;

		private void CalcCommentSections()
		{
			inComment = false;
			braceLevel = -1;
			roundBracketLevel = -1;
			squareBracketLevel = -1;
			lineComment = false;
			
			try {
				if (glyphs == null) {
					for (int i = 0; i < control.Rows.Count; i++) {
						if (Terminate)
							break;
	
						GlyphCollection row = control.Rows[i];
						// In row mode, each row is one line, so a line comment ends with its row,
						// while an open block comment carries on into the following rows.
						lineComment = false;
						try {
							for (int j = 0; j < row.Count; j++) {
								if (Terminate)
									break;
								
								Glyph glyph = row[j];
								CalcGlyph(glyph);
							}
						} catch (Exception ex) {
							ErrorReportingLogger.ReportNonfatalException(ex);
						}
						
						if (lineComment) {
							inComment = false;
						}
					}
				} else {
					lineComment = false;
					for (int i = 0; i < glyphs.Length; i++) {
						if (Terminate)
							break;

						Glyph glyph = glyphs[i];
						CalcGlyph(glyph);
						
						// In array mode there are no rows, so an end-of-line command marks where a
						// line comment stops.
						if (DefaultCommandVisitor.Instance.IsEndOfLineCommand(glyph.IconCommand)) {
							if (lineComment) {
								inComment = false;
							}
							lineComment = false;
						}
					}
				}
			} catch (Exception ex) {
				ErrorReportingLogger.ReportNonfatalException(ex);
			}
			
			// The pass runs off the UI thread, so the redraw is queued with BeginInvoke. It is
			// skipped when the handle does not exist, when the control is disposed, and in
			// glyph-list mode.
			if (control != null && control.IsHandleCreated && !control.IsDisposed)
				control.BeginInvoke(new MethodInvoker(RedrawController.Invalidate));
		}

		private void CalcGlyph(Glyph glyph)
		{
			try {
				IconCommand iconCommand = glyph.IconCommand;
	
				// The opening comment glyph is marked commented because the mark is applied after
				// this check. A closing block glyph is marked before inComment is cleared, and it
				// does not end a line comment.
				if (!inComment && iconCommand is LineCommentCommand) {
					lineComment = true;
					inComment = true;
				}
				if (!inComment && iconCommand is BlockCommentCommand && ((BlockCommentCommand)iconCommand).IconDirection.Value == IconDirection.OPEN) {
					inComment = true;
				}
				
				if (inComment) {
					SetInCommentedGlyph(glyph, true);
				} else {
					SetInCommentedGlyph(glyph, false);
				}
				
				if (!lineComment && iconCommand is BlockCommentCommand && ((BlockCommentCommand)iconCommand).IconDirection.Value == IconDirection.CLOSE) {
					inComment = false;
				}
	
				if (iconCommand is ParenthesisCommand) {
					if (!inComment) {
						if (glyph is BraceGlyph) {
							CalcParenthesisLevel((ParenthesisGlyph)glyph, ref braceLevel);
	
						} else if (glyph is SquareBracketGlyph) {
							CalcParenthesisLevel((ParenthesisGlyph)glyph, ref squareBracketLevel);
						} else if (glyph is RoundBracketGlyph) {
							CalcParenthesisLevel((ParenthesisGlyph)glyph, ref roundBracketLevel);
						} else {
							throw new NotImplementedException();
						}
					} else {
						// Brackets inside comments fall back to scheme 0.
						if (((ParenthesisGlyph)glyph).ColorSchema != 0) {
							if (redrawController != null) {
								redrawController.UnionBounds(glyph);
							}
							((ParenthesisGlyph)glyph).ColorSchema = 0;
						}
					}
				}
			} catch (Exception ex) {
				ErrorReportingLogger.ReportNonfatalException(ex);
			}
		}

		private void CalcParenthesisLevel(ParenthesisGlyph parenthesisGlyph, ref int parenthesisLevel)
		{
			if (parenthesisesColoring) {
				if (parenthesisGlyph.IconDirection == IconDirection.OPEN) {
					// Extra closing brackets can push the level below -1; the next opening bracket
					// resets it so depth restarts at 0. For "( ( ) )", the opening brackets get 0
					// and 1, the closing ones get 1 and 0, and the level returns to -1.
					if (parenthesisLevel < 0) {
						parenthesisLevel = -1;
					}
					parenthesisLevel = parenthesisLevel + 1;
					
					if (parenthesisGlyph.ColorSchema != parenthesisLevel) {
						if (redrawController != null) {
							redrawController.UnionBounds(parenthesisGlyph);
						}
						parenthesisGlyph.ColorSchema = parenthesisLevel;
					}
				} else {
					// A closing bracket takes the level of its matching opening bracket, and an
					// unmatched one is clamped to 0.
					int i = parenthesisLevel < 0? 0: parenthesisLevel;
					if (i != parenthesisGlyph.ColorSchema) {
						parenthesisGlyph.ColorSchema = i;
						if (redrawController != null) {
							redrawController.UnionBounds(parenthesisGlyph);
						}
					}

					parenthesisLevel = parenthesisLevel - 1;
				}
			} else {
				// With coloring off, every bracket outside a comment is reset to scheme 0.
				if (parenthesisGlyph.ColorSchema != 0) {
					if (redrawController != null) {
						redrawController.UnionBounds(parenthesisGlyph);
					}
					parenthesisGlyph.ColorSchema = 0;
				}
			}
		}

		protected override string JobName {
			get { return "CommentHighlight"; }
		}

		protected override void JobDone()
		{
		}

		protected override void OnWaiting()
		{
		}
		
		protected override void JobInit()
		{
			// Clears any stop request left over from the previous run before a new pass starts.
			Terminate = false;
		}
			
		protected override void JobRun()
		{
			CalcCommentSections();
		}

		protected override void SignalTermination()
		{
			// The loops check this flag between rows and between glyphs, so a pass stops at the
			// next glyph boundary.
			Terminate = true;
		}
		
	}
	
}
