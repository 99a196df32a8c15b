/*
 * Hosts a single-line code text editor control that fills this editing surface, and passes the
 * glyph editing properties (text, colours, font, selection, paste) through to it.
 * InitializeTextEditor copies the glyph's colours and zoom-scaled font into the control. It then
 * loads the glyph's editing value under the controller and document writer locks, clears the
 * modified flag and selects everything. When the surface becomes visible for an inline code glyph
 * that asks for it, a member list opens and showmember is set. FinalizeTextEditor uses that flag
 * and the modified state to decide whether the glyph removes itself.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using MELMEREN.Baltie4.Editor.Glyphs;
using MELMEREN.SourceCode;
using MELMEREN.Windows.Forms.Editor;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	public class InlineCodeTextEditor : Glyphs.Design.TextBaseEditor
	{
		TextEditorInline textEditor;

		public override void Paste()
		{
			// Goes through the inner control's controller, so the paste lands in the document
			// loaded by InitializeTextEditor.
			textEditor.Controller.ClipboardPaste(false);
		}

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public InlineCodeTextEditor() : base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		
        public override Font EditFont
        {
            get
            {
                // Reports the inner control's font, which InitializeTextEditor may have replaced
                // with a zoom-scaled copy of the glyph font.
                return textEditor.Font;
            }
        }

		#region Disposable Base Class Stuff
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.textEditor = new TextEditorInline();
			this.SuspendLayout();
			// 
			// TextEditor
			// 
			this.textEditor.Dock = DockStyle.Fill;
			this.textEditor.Location = new System.Drawing.Point(0, 0);
			this.textEditor.Name = "textEditor";
			this.textEditor.Size = new System.Drawing.Size(832, 20);
			this.textEditor.SingleLine = true;
			this.textEditor.TabIndex = 0;
			// 
			// TextBoxEditor
			// 
			this.Controls.Add(this.textEditor);
			this.Name = "TextBoxEditor";
			this.Size = new System.Drawing.Size(832, 168);
			this.ResumeLayout(false);

		}
		#endregion

		#region Overlayable Plumbing
		public override string Text
		{
			get
			{
				// Reads and writes the document contents directly, not the inner control's own
				// Text property.
				return textEditor.Document.Text.Contents;
			}
			set
			{
				textEditor.Document.Text.Contents = value;
			}
		}

        public override Color BackColor
        {
            get
            {
                return textEditor.BackColor;
            }
            set
            {
                textEditor.BackColor = value;
            }
        }
        public override Color ForeColor
        {
            get
            {
                return textEditor.ForeColor;
            }
            set
            {
                textEditor.ForeColor = value;
            }
        }
		/// <summary>
		/// Set only when OnVisibleChanged opened a member list, and cleared again at the end of
		/// FinalizeTextEditor.
		/// </summary>
		private bool showmember = false;
		protected override void InitializeTextEditor()
		{
			textEditor.Focus();

			textEditor.BackColor = EditingGlyph.BackColor;
			textEditor.ForeColor = EditingGlyph.ForeColor;

			// Example: zoom 0.5 with a 10pt font gives a 5pt editing font, while zoom 0.2 gives
			// 2pt, which is raised to the 3pt floor.
			if (EditingGlyph.Editor.Zoom != 1)
			{
				float size = EditingGlyph.Editor.Zoom * EditingGlyph.Font.Size;
				if(size < 3) size = 3;

				textEditor.Font = XUtility.XFontUtility.CreateFont(EditingTextGlyph.Font.FontFamily, size, EditingTextGlyph.Font.Style);
			}
			else
			{
				textEditor.Font = EditingTextGlyph.Font;
			}

			textEditor.EditingTextGlyph = EditingGlyph as InlineCodeGlyph;
			// The controller lock is taken before the document lock, the same order SelectionStart
			// uses, so loading, resetting Modified, moving the cursor and selecting all happen as
			// one step.
			using(textEditor.Controller.SyncLock.AcquireWriter())
			{
				using(textEditor.Controller.Document.SyncLock.AcquireWriter())
				{
					textEditor.Controller.Document.Load(EditingTextGlyph.GetEditingStringValue().Value);
					// Cleared after Load so the load itself does not count as an edit when
					// FinalizeTextEditor checks Modified.
					textEditor.Modified = false;
					textEditor.Controller.SetTextCursor(textEditor.Controller.Selection.End);
					textEditor.Controller.Selection.SelectAll();
				}
			}
		}

		public override int SelectionLength
		{
			get
			{
				int length;
				using(textEditor.Controller.Selection.SyncLock.AcquireReader())
				{
					// Measures only character offsets on the line. Example: a selection from
					// character 2 to character 7 gives 5, and an empty selection gives 0.
					length = (textEditor.Controller.Selection.IsEmpty ? 0 : textEditor.Controller.Selection.End.Character - textEditor.Controller.Selection.Start.Character);
				}
				return length;
			}
			set
			{
				using(textEditor.Controller.Selection.SyncLock.AcquireWriter())
				{
					TextCoordinates start = textEditor.Controller.Selection.Start;
					// Keeps the current start and sets the end value characters further along the
					// same line.
					textEditor.Controller.Selection.Select(start, new TextCoordinates(start.Line, start.Character + value));
				}
			}
		}

		public override int SelectionStart
		{
			get
			{
				int length;
				using(textEditor.Controller.SyncLock.AcquireReader())
				{
					using(textEditor.Controller.Selection.SyncLock.AcquireReader())
					{
						// With no selection, the cursor's character offset is reported as the
						// start.
						length = (textEditor.Controller.Selection.IsEmpty ? textEditor.Controller.TextCursor.Coordinates.Character : textEditor.Controller.Selection.Start.Character);
					}
				}
				return length;
			}
			set
			{
				using(textEditor.Controller.SyncLock.AcquireWriter())
				{
					using(textEditor.Controller.Selection.SyncLock.AcquireWriter())
					{
						// Moves the cursor to column value on its line, then shifts any non-empty
						// selection to begin there with the same length. Example: a selection from
						// 2 to 6 with value 4 becomes 4 to 8.
						textEditor.Controller.SetTextCursor(new TextCoordinates(textEditor.Controller.TextCursor.Coordinates.Line, value));

						if(!textEditor.Controller.Selection.IsEmpty)
						{
							TextCoordinates start = textEditor.Controller.Selection.Start;
							TextCoordinates end = textEditor.Controller.Selection.End;
							textEditor.Controller.Selection.Select(new TextCoordinates(start.Line, value), new TextCoordinates(start.Line, value + end.Character - start.Character));
						}
					}
				}
			}
		}

		protected override void FinalizeTextEditor()
		{
			textEditor.EditingTextGlyph = null;

			// Only after a member list was shown: an unmodified edit removes the glyph, and
			// RemoveGlyphsBeforeIfNotModified is reset to -1 whether or not the glyph was
			// modified.
			if(EditingGlyph is InlineCodeGlyph && showmember)
			{
				if(!textEditor.Modified)
					((InlineCodeGlyph)EditingGlyph).InternalRemoveAfterEditing();

				((InlineCodeGlyph)EditingGlyph).RemoveGlyphsBeforeIfNotModified = -1;
			}
			showmember = false;
		}
		#endregion

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);

			if(EditingGlyph is InlineCodeGlyph && Visible)
			{
				// The flag is cleared as soon as it is read, so each request opens the member list
				// once.
				if(((InlineCodeGlyph)EditingGlyph).ShowMemberAfterInserted)
				{
					((InlineCodeGlyph)EditingGlyph).ShowMemberAfterInserted = false;
					showmember = true;
					textEditor.ShowMemberList(false);
				}
			}
		}
	}
}
