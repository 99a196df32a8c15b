/*
 * Base class for glyphs whose content is one string, read and written through
 * GetEditingStringValue. Editing happens in a TextBaseEditor hosted by a UIControlEditor. While
 * editing, OnKeyDown sends keys to EditKeyDown, which cancels on Escape, passes the key to the
 * browsing strategy, and commits on Return. The width is measured in editor grid units and grows
 * during editing to fit the box's font and text. The class also keeps a highlight range and draws
 * parser-error underlines under the erroneous characters. suppressInvalidate, the selection pair
 * and beginEditRemeasure are the state shared between these steps.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using MELMEREN.Win32;
using MELMEREN.XUtility;
using MELMEREN.SourceCode;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.Editor.Glyphs.Design;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Summary description for TextGlyph
	/// </summary>
	[Serializable]
	[UIGlyphEditor(typeof(TextBoxEditor), typeof(UIControlEditor))]
	public abstract class TextGlyph : Glyph, ITextEditableGlyph, IHasStringValue
	{
		/// <summary>
		/// This key is looked up in Editor.DesignerVariables. A stored false makes IsShortVersion
		/// true, so glyphs that aren't being edited shrink to one grid unit.
		/// </summary>
		public const string TextGlyphShowEntireTextKey = "TextGlyph.ShowEntireText";
		/// <summary>
		/// One shared strategy object serves every glyph; setting it to null turns browsing off for
		/// this glyph.
		/// </summary>
		private IBrowsingStrategy browsingStrategy = DefaultBrowsingStrategy.Instance;
		/// <summary>
		/// Together with length, -1 means no highlight; ResetTextHighlightSelection restores this
		/// state.
		/// </summary>
		private int startIndex = -1;
		private int length = -1;
		/// <summary>
		/// Created on first use and then shared by all text glyphs.
		/// </summary>
		private static Font smallFont;
		/// <summary>
		/// True only while base.BeginEdit runs, so MeasureGlyphExact measures VisibleText and not
		/// the new text box's text.
		/// </summary>
		private bool beginEditRemeasure = false;
		/// <summary>
		/// Invalidate(Rectangle) does nothing while this is above zero. OnCommandChanged raises it
		/// around a remeasure.
		/// </summary>
		protected int suppressInvalidate = 0;


		/// <summary>
		/// X and Y are the left and top insets. Callers subtract Right (X+Width) and Bottom
		/// (Y+Height) from the width and height.
		/// </summary>
		protected abstract System.Drawing.Rectangle Margin
		{
            get;
		}

		/// <summary>
		/// When this returns null, Text reads as empty and setting Text has no effect.
		/// </summary>
		public abstract IStringValue GetEditingStringValue();
		

		// to be overrided by subclasses
		public interface IBrowsingStrategy
		{
			/// <summary>
			/// EditKeyDown calls this only for keys not yet handled, and only when BrowsingEnabled
			/// is true. Setting e.Handled stops the Return commit that follows.
			/// </summary>
			void ProcessKey(TextGlyph textGlyph, KeyEventArgs e);
		}


		// overrided most of the time - set this to null if no browsing functionality needed
		public IBrowsingStrategy BrowsingStrategy
		{
			get { return browsingStrategy; }
			set { browsingStrategy = value; }
		}

		/// <summary>
		/// Only Subclasses need to call this.
		/// </summary>
		/// <param name="command"></param>
		protected TextGlyph(IconCommand command): base(command)
		{
		}

		protected internal static Font SmallFont
		{
			get
			{
				// The lock serializes the null check and the creation, so the cache is filled
				// once.
				lock (typeof(TextGlyph))
				{
					if (smallFont == null)
					{
						try
						{
							// Each family is tried in turn, and each failure is reported before
							// the next is tried.
							smallFont = XFontUtility.CreateFont("Lucida Console", 6f);
						}
						catch (Exception exc)
						{
							ErrorReportingLogger.ReportNonfatalException(exc);
							try
							{
								smallFont = XFontUtility.CreateFont("Small Fonts", 6f);
							}
							catch (Exception exc2)
							{
								ErrorReportingLogger.ReportNonfatalException(exc2);
								try
								{
									smallFont = XFontUtility.CreateFont("Century Gothic", 6f);
								}
								catch (Exception exc3)
								{
									ErrorReportingLogger.ReportNonfatalException(exc3);
									// This last attempt is not caught, so its exception reaches
									// the caller and smallFont stays null.
									smallFont = XFontUtility.CreateFont("MS Serif", 6f);
								}
							}
						}
					}
				}
				return smallFont;
			}
		}

		public static StringFormat StringFormat
		{
			get { return stringFormat; }
		}

		protected internal int SelectionIndex
		{
			get { return startIndex; }
		}

		protected internal int SelectionLength
		{
			get { return length; }
		}
		public void SetTextHighlightSelection(int startIndex, int length)
		{
			// Setting the same range again does nothing. A new range remeasures and repaints the
			// glyph.
			if (this.startIndex != startIndex || length != this.length)
			{
				this.startIndex = startIndex;
				this.length = length;
				RemeasureGlyph();
				Invalidate();
			}
		}

		#region Implementing ITextEditableGlyph Interface

		/// <summary>
		/// A single shared typographic format, exposed through the static StringFormat property.
		/// </summary>
		protected static StringFormat stringFormat = StringFormat.GenericTypographic;
		/// <summary>
		/// Each explicit interface member forwards to a protected virtual, so subclasses override
		/// the virtual and not the interface.
		/// </summary>
		void ITextEditableGlyph.EditKeyPress(KeyPressEventArgs e)
		{
			this.EditKeyPress(e);
		}
		void ITextEditableGlyph.EditKeyUp(KeyEventArgs e)
		{
			this.EditKeyUp(e);
		}
		void ITextEditableGlyph.EditKeyDown(KeyEventArgs e)
		{
			this.EditKeyDown(e);
		}
		void ITextEditableGlyph.EditTextChanged()
		{
			this.EditTextChanged();
		}
		bool ITextEditableGlyph.IsValid(string value)
		{
			return this.IsValid(value);
		}
		/// <summary>
		/// Raises the <see cref="System.Windows.Forms.Control.KeyPress"></see> event.
		/// </summary>
		/// <param name="e"></param>
		/// <remarks>
		/// </remarks>
		protected virtual void EditKeyPress(KeyPressEventArgs e)
		{
		}
		 
		
		/// <summary>
		/// Raises the <see cref="System.Windows.Forms.Control.KeyUp"></see> event.
		/// </summary>
		/// <param name="e"></param>
		/// <remarks>
		/// </remarks>
		protected virtual void EditKeyUp(KeyEventArgs e)
		{
		}
		
		/// <summary>
		/// Raises the <see cref="System.Windows.Forms.Control.KeyDown"></see> event.
		/// </summary>
		/// <param name="e"></param>
		/// <remarks>
		/// </remarks>
		protected virtual void EditKeyDown(KeyEventArgs e)
		{
			// Only keys pressed during an edit are handled. The order matters: Escape cancels
			// first, then the browsing strategy may claim the key, and an unclaimed Return
			// commits.
			if (this.IsEditing)
			{
				if (!e.Handled && e.KeyCode == Keys.Escape)
				{
					suppressInvalidate--;
					// The text box value is reset before EndEdit(true) cancels the edit.
					this.CurrentTextBaseEditor.ResetValue();
					suppressInvalidate++;
					this.EndEdit(true);
					e.Handled = true;
				}
				if (!e.Handled && this.BrowsingEnabled && browsingStrategy != null)
				{
					browsingStrategy.ProcessKey(this, e);
				}
				// Ctrl+Return is taken by the browsing strategy when browsing is on. It marks the
				// key handled, so this commit is skipped.
				if (!e.Handled && e.KeyCode == Keys.Return)
				{
					this.EndEdit(false);
				}
			}
		}

		void ITextEditableGlyph.NotifyTextChangedByEditor(string oldValue, string newValue)
		{
			this.NotifyTextChangedByEditor(oldValue, newValue);
		}

		protected virtual void NotifyTextChangedByEditor(string oldValue, string newValue)
		{
			// do not update commands because this would take away the commandtarget
		}

		/// <summary>
		/// Raises the <see cref="System.Windows.Forms.Control.EditTextChanged"></see> event.
		/// </summary>
		/// <remarks>
		/// </remarks>
		protected virtual void EditTextChanged()
		{
			// Every change in the text box is written straight into the command through the Text
			// setter. With no text box this does nothing.
			if (CurrentTextBaseEditor != null)
			{
				Text = CurrentTextBaseEditor.Text;
			}
		}
		#endregion

		/// <summary>
		/// Resets the current text-selection within the glyph (done e.g. when glyph is deselected).
		/// </summary>
		public void ResetTextHighlightSelection()
		{
			// This only remeasures. Callers such as OnLeave and BeginEdit repaint afterwards.
			if (startIndex != -1 || length != -1)
			{
				startIndex = -1;
				length = -1;
				RemeasureGlyph();
			}
		}

		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave (e);
			ResetTextHighlightSelection();
			Invalidate();
		}

		public override void EndEdit(bool cancel)
		{
			base.EndEdit (cancel);
			// The editing width includes the edit font and extra padding, so the glyph is measured
			// again once editing ends.
			RemeasureGlyph();
		}

		public override void BeginEdit(UIGlyphEditor glyphEditor)
		{
			try
			{
				// The flag is set inside try/finally, so it is cleared even if base.BeginEdit
				// throws.
				this.beginEditRemeasure = true;
				base.BeginEdit (glyphEditor);
			}
			finally
			{
				this.beginEditRemeasure = false;
			}
			ResetTextHighlightSelection();
			Invalidate();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Keys go to EditKeyDown only when this glyph is the one being edited and has a text
			// box. All other keys take the normal path.
			if (this == EditingGlyph && CurrentTextBaseEditor != null)
			{
				EditKeyDown(e);
			}
			else
			{
				OnNonEditKeyDown(e);
			}
		}

		protected virtual void OnNonEditKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
		}

		protected override void OnCommandChanged(object sender, ChangeEventArgs e)
		{
			if (this.CurrentTextBaseEditor != null)
			{
				// Text that IsValid rejects turns red during editing. In every other case the
				// colour goes back to black.
				if (this.IconCommand != null && this.IsEditing && !IsValid(Text))
				{
					TextColor = Color.Red;
				}
				else
				{
					TextColor = Color.Black;
				}
			}
			if (this.IsEditing && this.CurrentTextBaseEditor != null)
			{
				// Error notifications repaint only the bottom 5-pixel strip of the bounds. For
				// bounds at Y 40 with height 20, that is rows 55 to 59.
				if (e is IconCommandErrorArgs)
				{
					Rectangle rc = this.Bounds;
					Invalidate(new Rectangle(rc.X, rc.Bottom - 5, rc.Width, 5));
				}
				else
				{
					// Other changes remeasure while invalidation is suppressed, so the text box is
					// not repainted under the user.
					suppressInvalidate++;
					RemeasureGlyph();
					suppressInvalidate--;
				}
			}
			else
			{
				base.OnCommandChanged (sender, e);
			}
		}

		/// <summary>
		/// Accepts any text. Subclasses override it to decide when the text turns red.
		/// </summary>
		protected internal virtual bool IsValid(string newText)
		{
			return true;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);
			browsingStrategy = null;
		}

		/// <summary>
		/// Example with margin (4,1,4,1), bounds (100,40,80,20) and a font height of 13. The
		/// margins give X 105, Y 41, W 72 and H 18. Centring gives Y 41+(18-13-1)/2 = 43 and H 13,
		/// and the result is then converted to viewport coordinates.
		/// </summary>
		protected internal override Rectangle CalcGlyphEditorBounds(IUIEditorControl glyphEditor)
		{
			if (this.CurrentTextBaseEditor != null)
			{
				Rectangle bounds = this.Bounds;
				Rectangle margin = this.Margin;
				bounds.X += margin.X + 1;
				bounds.Y += margin.Y;
				bounds.Width -= margin.Right;
				bounds.Height -= margin.Bottom;

				// Position of edit box
				bounds.Y = bounds.Y + (bounds.Height - this.Font.Height - 1) / 2;
				bounds.Height = this.Font.Height;
				
				bounds = this.editor.LogicalToViewport(bounds);

				return bounds;
			}
			else
			{
				return base.CalcGlyphEditorBounds(glyphEditor);
			}
		}
		
		protected override void DrawErrorShadow(DrawGlyphEventArgs e, ErrorType type)
		{
			if (type == ErrorType.Parser)
			{
				foreach (SyntaxError error in this.SyntaxErrors)
				{
					// The prefix is the text before StartChar. It becomes the whole text when
					// StartChar is out of range, or when StartChar is 0 and the text is empty.
					string subText = error.StartChar > Text.Length || error.StartChar < 0
						|| ((error.StartChar == Text.Length) && error.StartChar == 0)
						? Text : Text.Substring(0, error.StartChar);
					int startIndex = Utilities.GDIMeasureText(e.Graphics, e.Font, subText, new Size(int.MaxValue, 0), Utilities.DrawTextFlags.NoPrefix | Utilities.DrawTextFlags.NoClip | Utilities.DrawTextFlags.SingleLine | Utilities.DrawTextFlags.VCenter).Width;

					// An error that spans several lines runs to the end of this text: int.MaxValue
					// is clamped to Text.Length below.
					int endChar = error.StartLine == error.EndLine ? error.EndChar : int.MaxValue;

					// An empty prefix, such as an error at character 0, falls back to the base
					// shadow and returns.
					if (subText.Length == 0)
					{
						base.DrawErrorShadow (e, type);
						return;
					}

					if (endChar <= 0)
					{
						endChar = 0;
					}
					else if (endChar > Text.Length)
					{
						endChar = Text.Length;
					}

					// Now the error span itself. For "abcdef" with StartChar 2 and EndChar 4, the
					// prefix is "ab" and the span is "cd". It is empty when endChar lies before
					// the prefix end.
					subText = endChar >= subText.Length ? this.Text.Substring(subText.Length, endChar - subText.Length) : string.Empty;
			
					int width = Utilities.GDIMeasureText(e.Graphics, e.Font, subText, new Size(int.MaxValue, 0), Utilities.DrawTextFlags.NoPrefix | Utilities.DrawTextFlags.NoClip | Utilities.DrawTextFlags.SingleLine | Utilities.DrawTextFlags.VCenter).Width;
					int x, diff, mod;
					
					Rectangle margin = Margin;
					x = margin.X + startIndex;
					diff = 0;
					// With a border and a left round edge, the underline pattern is aligned
					// against an offset of 2 pixels.
					if ((this.state & DrawGlyphState.Border) == 0)
					{
						diff = 0;
					}
					else
					{
						diff = (e.State & DrawGlyphState.DrawLeftRound) != 0 ? 2 : 0;
					}

					mod = 0;
					// x is moved left to the 4-pixel pattern grid, and mod is added back to the
					// width so the right end stays put. Example: margin 4 plus a prefix of 13
					// gives x 17; with diff 0, mod is 1, so x becomes 16 and the width grows by 1.
					mod = (x - diff) % 4;
					x -= mod;
					// A zero-width span, or a span that starts and ends at the end of the text,
					// gets a short stub Margin.Right-2 pixels wide (6 for a right margin of 8).
					this.DrawErrorUnderline(e, x, (width != 0 && (error.StartChar != endChar || endChar < Text.Length) ? width : width + Margin.Right - 2) + mod, type);
				}
			}
			else
			{
				base.DrawErrorShadow (e, type);
			}
		}
		
		public override void Invalidate(Rectangle rectangle)
		{
			// Calls made while suppressInvalidate is above zero are dropped.
			if (this.suppressInvalidate <= 0)
			{
				base.Invalidate(rectangle);
			}
		}

		protected internal override void SetWidth(double newWidth)
		{
			base.SetWidth (newWidth);
			// Keeps the text box bounds in step with the glyph's width during editing.
			if (this.IsEditing && CurrentTextBaseEditor != null)
			{
				CurrentTextBaseEditor.Bounds = CalcGlyphEditorBounds(CurrentTextBaseEditor);
			}
		}

		protected internal override double MeasureGlyph(Graphics g)
		{
			// The grid width is rounded up to whole units, so 3.2 becomes 4.
			return (int)Math.Ceiling(MeasureGlyphExact(g));
		}

		protected internal double MeasureGlyphExact(Graphics g)
		{
			// In design mode, or when collapsed and not being edited, the glyph takes exactly one
			// grid unit.
			if (this.DesignMode || (!this.IsEditing && this.IsShortVersion))
			{
				return 1.0;
			}
			
			string visibleText = this.VisibleText;
			if (this.CurrentTextBaseEditor != null && !this.beginEditRemeasure)
			{
				visibleText = CurrentTextBaseEditor.Text;
			}
			Font font = this.Font;
			int width = 0;
			float zoom = 1.0f;
			if (Editor != null)
			{
				zoom = this.Editor.Zoom;
			}
			if (CurrentTextBaseEditor != null)
			{
				// While editing, the text is measured with the text box's font through GDI. At any
				// zoom other than 1, padding of at least 10 is added: zoom 2 gives 12 and zoom 0.5
				// gives 50.
				font = CurrentTextBaseEditor.EditFont;
				if (this.Editor.Zoom != 1.0f)
				{
					// if zoom != 1 the the next DrawString which is invoked by GDIMeasureText would have side effects
					// so we have to add an extra spacing here to compensate this.
					// See also Glyph.MeasureString.
					width += (int)Math.Max(10.0f, 25.0f / zoom);
				}
				width += Utilities.GDIMeasureText(g, font, visibleText, Size.Empty, Utilities.DrawTextFlags.Center | Utilities.DrawTextFlags.SingleLine | Utilities.DrawTextFlags.NoPrefix).Width;
			}
			else
			{
				width += Glyph.MeasureString(g, zoom, font, visibleText, Utilities.DrawTextFlags.Center | Utilities.DrawTextFlags.SingleLine | Utilities.DrawTextFlags.NoPrefix).Width;
			}

			// A second padding of max(10, 20/zoom) applies at any zoom other than 1, so an edited
			// glyph at zoom 2 gains 12+10 = 22 pixels.
			if (this.Editor != null && this.Editor.Zoom != 1.0f)
			{
				// if zoom != 1 the the next DrawString which is invoked by GDIMeasureText would have side effects
				// so we have to add an extra spacing here to compensate this.
				// See also Glyph.MeasureString.
				width += (int)Math.Max(10.0f, 20.0f / zoom);
			}
			
			// Round always up.
			double gridWidth;
			if (this.IsEditing)
			{
				// While editing, the font's em size is added to the pixel width. Pixels are
				// rounded up before dividing by the grid width, so the result can be fractional:
				// with a grid width of 16, 58 pixels gives 3.625.
				gridWidth = Math.Ceiling((double)(font.Size + this.Margin.Right + width)) / EditorGridWidth;
			}
			else
			{
				gridWidth = Math.Ceiling((double)(width + this.Margin.Right)) / EditorGridWidth;
			}
			
			// A zero result is raised to one grid unit.
			if (gridWidth == 0)
			{
				return 1.0;
			}

			return gridWidth;
		}

		protected Color TextColor
		{
			get
			{
				return this.ForeColor;
			}
			set
			{
				// During editing the colour is also pushed to the text box, so the red or black
				// change shows at once.
				if (this.IsEditing && CurrentTextBaseEditor != null)
				{
					CurrentTextBaseEditor.ForeColor = value;
				}
			
				this.ForeColor = value;
			}
		}

		// Tell parent that this glyph share is own behaviour.
		public virtual bool BrowsingEnabled
		{
			get 
			{ 
				return false;
			}
		}

		protected Design.TextBaseEditor CurrentTextBaseEditor
		{
			get
			{
				// Null unless the current UI editor is a UIControlEditor hosting a TextBaseEditor.
				// Many paths use this null to mean "not text-editing".
				if (CurrentUIGlyphEditor is UIControlEditor)
				{
					return ((UIControlEditor)CurrentUIGlyphEditor).UIEditorControl as TextBaseEditor;
				}
				return null;
			}
		}


		/// <summary>
		/// Width is measured from this, so subclasses can measure something other than the stored
		/// text.
		/// </summary>
		protected virtual string VisibleText
		{
			get
			{
				return this.Text;
			}
		}


		public virtual string Text
		{
			get
			{
				IStringValue value = this.GetEditingStringValue();
				if (value == null)
				{
					return string.Empty;
				}
				else
				{
					return value.Value;
				}
			}
			set
			{
				IStringValue stringValue = this.GetEditingStringValue();
				if (stringValue == null)
				{
					return;
				}
				stringValue.Value = value;
			}
		}

		protected virtual bool IsShortVersion
		{
			get
			{
				if (this.Editor == null)
				{
					return false;
				}
				// A missing variable keeps the full text. Only an explicit false collapses the
				// glyph.
				if (this.Editor.DesignerVariables[TextGlyphShowEntireTextKey] != null
					&& !(bool)this.Editor.DesignerVariables[TextGlyphShowEntireTextKey])
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Gets the default brosing strategy the can be used in subclasses.
		/// </summary>
		public class DefaultBrowsingStrategy: IBrowsingStrategy
		{
			private static IBrowsingStrategy instance;
			public static IBrowsingStrategy Instance
			{
				get 
				{
					// Created lazily on first access and then returned to every caller.
					if (instance == null)
					{
						instance = new DefaultBrowsingStrategy();
					}
					return instance;
				}
			}

			private Glyph BeginInserting(TextGlyph textGlyph)
			{
				// The current edit is cancelled first. The new glyph wraps a fresh command of the
				// same runtime type, built with its parameterless constructor.
				textGlyph.EndEdit(true);
				Glyph newGlyph = GlyphFactory.CreateInstance((IconCommand)Activator.CreateInstance(textGlyph.IconCommand.GetType()));
				// With no editor or undo engine, the method returns null before any undo operation
				// is opened. Callers then do nothing.
				if (textGlyph.Editor == null || textGlyph.Editor.UndoRedoEngine == null)
				{
					return null;
				}
				textGlyph.Editor.UndoRedoEngine.BeginUndoRedoOperation("");
				return newGlyph;
			}

			private void EndInserting(TextGlyph textGlyph, Glyph newGlyph)
			{
				// Must follow a successful BeginInserting. A null glyph only closes the undo
				// operation; otherwise the new glyph is activated and opened for editing.
				textGlyph.Editor.UndoRedoEngine.EndUndoRedoOperation();
				if (newGlyph == null)
				{
					return;
				}
				newGlyph.Activate();
				newGlyph.BeginEdit();
			}

			private void MoveCursorLeft(TextGlyph textGlyph, KeyEventArgs e)
			{
				// Scans leftward in the same row for the nearest glyph that allows browsing, and
				// puts the caret at the end of its text. If none is found, the key stays
				// unhandled.
				for (int i = textGlyph.Index - 1; i >= 0; i--)
				{
					Glyph g = textGlyph.GlyphCollection[i];
					if (g is TextGlyph && ((TextGlyph)g).BrowsingEnabled)
					{
						g.Activate();
						g.BeginEdit();
						textGlyph = (TextGlyph)g;
						textGlyph.CurrentTextBaseEditor.SelectionStart = textGlyph.CurrentTextBaseEditor.Text.Length;
						textGlyph.CurrentTextBaseEditor.SelectionLength = 0;
						e.Handled = true;
						break;
					}
				}
			}
			private void MoveCursorRight(TextGlyph textGlyph, KeyEventArgs e)
			{
				foreach (Glyph g in textGlyph.GlyphCollection)
				{
					// Only glyphs after this one count. The first one that allows browsing gets
					// the caret at the start.
					if (g.Index <= textGlyph.Index)
					{
						continue;
					}
					if (g is TextGlyph && ((TextGlyph)g).BrowsingEnabled)
					{
						g.Activate();
						g.BeginEdit();
						textGlyph = (TextGlyph)g;
						textGlyph.CurrentTextBaseEditor.SelectionStart = 0;
						textGlyph.CurrentTextBaseEditor.SelectionLength = 0;
						e.Handled = true;
						break;
					}
				}
			}

			private void InsertNewRow(TextGlyph textGlyph, KeyEventArgs e)
			{
				Glyph newGlyph = BeginInserting(textGlyph);
				if (newGlyph == null)
				{
					return;
				}

				int row = textGlyph.Row;
				int indent = 0;
				// The indent is the sum of the widths before the first end-of-line command or text
				// glyph that allows browsing.
				foreach (Glyph g in textGlyph.GlyphCollection)
				{
					if (DefaultCommandVisitor.Instance.IsEndOfLineCommand(g.IconCommand) 
						|| g is TextGlyph && ((TextGlyph)g).BrowsingEnabled)
					{
						break;
					}
					indent += (int)g.Width;
				}


				row++;
				textGlyph.Editor.AddNewRow(row, false, true);
				GlyphCollection gc = textGlyph.Editor.Rows[row];
				gc.Indent = indent;
				// If the new row ends with an end-of-line command, the glyph goes in front of it.
				if (gc.Count > 0 && DefaultCommandVisitor.Instance.IsEndOfLineCommand(gc[gc.Count - 1].IconCommand))
				{
					gc.Insert(gc.Count - 1, newGlyph);
				}
				else
				{
					gc.Add(newGlyph);
				}
				EndInserting(textGlyph, newGlyph);
				e.Handled = true;
			}
			private void InsertLeft(TextGlyph textGlyph, KeyEventArgs e)
			{
				Glyph newGlyph = BeginInserting(textGlyph);
				if (newGlyph == null)
				{
					return;
				}
				textGlyph.GlyphCollection.Insert(textGlyph.Index, newGlyph);
				EndInserting(textGlyph, newGlyph);
				e.Handled = true;
			}
			private void InsertRowOriented(TextGlyph textGlyph, KeyEventArgs e, int delta)
			{
				Point location = textGlyph.Bounds.Location;
				int rowIndex = textGlyph.Row + delta;
				// Going above the first row does nothing. Going past the last row appends a new
				// row.
				if (rowIndex < 0)
				{
					return;
				}
				Glyph newGlyph = BeginInserting(textGlyph);
				if (newGlyph == null)
				{
					return;
				}

				GlyphCollection row;
				if (rowIndex >= textGlyph.Editor.Rows.Count)
				{
					row = textGlyph.Editor.AddNewRow(rowIndex);
				}
				else
				{
					row = textGlyph.Editor.Rows[rowIndex];
				}

				int x2 = 0;
				Glyph newParent = null;
				// Keeps the last non-end-of-line glyph seen until the running GridWidth sum
				// reaches this glyph's X. Example: widths 2, 3, 4 and X 4 stop at the second
				// glyph, and the new glyph goes after it.
				foreach (Glyph g2 in row)
				{
					x2 += g2.GridWidth;
					if (!(g2.IconCommand is EndOfLineCommand))
					{
						newParent = g2;
					}
					if (x2 >= location.X)
					{
						break;
					}
				}


				int index;
				if (newParent == null)
				{
					index = row.Count;
				}
				else
				{
					index = newParent.Index + 1;
				}

				// If the row refuses the glyph, the undo operation is closed without activating
				// anything.
				if (!row.CanInsertGlyph(newGlyph, index))
				{
					EndInserting(textGlyph, null);
					return;
				}
				row.Insert(index, newGlyph);
				EndInserting(textGlyph, newGlyph);
				e.Handled = true;
			}
			private void MoveCursorRowOriented(TextGlyph textGlyph, System.Windows.Forms.KeyEventArgs e, int delta)
			{
				Point location = textGlyph.Bounds.Location;
				int rowIndex = textGlyph.Row;
				int rowCount = textGlyph.Editor.Rows.Count;

				// Trouver nouveau row
				int startRowIndex = rowIndex;
				// Checks at most three rows in the direction of delta and stops at the first or
				// last row.
				while (Math.Abs(startRowIndex - rowIndex) < Math.Abs(3 * delta))
				{
					rowIndex += delta;
					if (rowIndex < 0 || rowIndex >= rowCount)
					{
						return;
					}

					GlyphCollection row = textGlyph.Editor.Rows[rowIndex];
					Glyph newParent = null;
					int x = 0;
					foreach (Glyph g2 in row)
					{
						x += g2.GridWidth;
						// Picks the first glyph whose running width passes X. If none passes, it
						// takes the last one whose running width reaches X.
						if (x >= location.X)
						{
							newParent = g2;
							if (x > location.X)
							{
								break;
							}
						}
					}

					// Only a text glyph that allows browsing takes the caret, at its start.
					// Otherwise the next row is tried.
					if (newParent != null && newParent is TextGlyph && ((TextGlyph)newParent).BrowsingEnabled)
					{
						newParent.Activate();
						newParent.BeginEdit();
						newParent.EnsureVisible();
						TextGlyph textGlyph2 = (TextGlyph)newParent;
						textGlyph2.CurrentTextBaseEditor.SelectionStart = 0;
						textGlyph2.CurrentTextBaseEditor.SelectionLength = 0;
						e.Handled = true;
						break;
					}
				}
			}

			private void MoveCursorUp(TextGlyph textGlyph, KeyEventArgs e)
			{
				MoveCursorRowOriented(textGlyph, e, -1);
			}
			private void MoveCursorDown(TextGlyph textGlyph, KeyEventArgs e)
			{
				MoveCursorRowOriented(textGlyph, e, 1);
			}
			private void InsertUp(TextGlyph textGlyph, KeyEventArgs e)
			{
				InsertRowOriented(textGlyph, e, -1);
			}
			private void InsertDown(TextGlyph textGlyph, KeyEventArgs e)
			{
				InsertRowOriented(textGlyph, e, 1);
			}
			private void InsertRight(TextGlyph textGlyph, KeyEventArgs e)
			{
				Glyph newGlyph = BeginInserting(textGlyph);
				if (newGlyph == null)
				{
					return;
				}
				textGlyph.GlyphCollection.Insert(textGlyph.Index + 1, newGlyph);
				EndInserting(textGlyph, newGlyph);
				e.Handled = true;
			}
			public void ProcessKey(TextGlyph textGlyph, KeyEventArgs e)
			{
				if (!e.Handled)
				{
					// Alt with an arrow inserts a new glyph. Plain Left moves only from caret
					// position 0, and plain Right only from the end with nothing selected. Up and
					// Down always try to move, and Ctrl+Return adds a new row.
					switch (e.KeyCode)
					{
						case Keys.Left:
						{
							if (e.Alt)
							{
								InsertLeft(textGlyph, e);
							}
							else
							{
								if (textGlyph.CurrentTextBaseEditor.SelectionStart == 0)
								{
									MoveCursorLeft(textGlyph, e);
								}
							}
							break;
						}
						case Keys.Up:
						{
							if (e.Alt)
							{
								InsertUp(textGlyph, e);
							}
							else
							{
								MoveCursorUp(textGlyph, e);
							}
							break;
						}
						case Keys.Down:
						{
							if (e.Alt)
							{
								InsertDown(textGlyph, e);
							}
							else
							{
								MoveCursorDown(textGlyph, e);
							}
							break;
						}
						case Keys.Right:
						{
							if (e.Alt)
							{
								InsertRight(textGlyph, e);
							}
							else
							{
								if (textGlyph.CurrentTextBaseEditor.SelectionStart == textGlyph.CurrentTextBaseEditor.Text.Length && textGlyph.CurrentTextBaseEditor.SelectionLength == 0)
								{
									MoveCursorRight(textGlyph, e);
								}
							}
							break;
						}
						case Keys.Return:
						{
							if (e.Control)
							{
								InsertNewRow(textGlyph, e);
							}
							break;
						}
						default:
						{
							break;
						}
					}
				}
			}
		}
	}
}
