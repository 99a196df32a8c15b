/*
 * Abstract text editor for glyphs that implement ITextEditableGlyph. EditValue stores the glyph,
 * lets the subclass load its text, then keeps a snapshot of that text as the old value. Close lets
 * the subclass finish, writes back either the edited text or the old text, refocuses and
 * remeasures in the owning editor, and then clears the glyph. ResetValue puts the snapshot back.
 * Close must follow EditValue, because finalizing reads EditingGlyph without a null check.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using MELMEREN.Baltie4.Editor;
using MELMEREN.Baltie4.Editor.Glyphs;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	public abstract class TextBaseEditor : BaseUIEditorControl
	{
		private string oldText;

		#region Properties
		public abstract Font EditFont {
			get;
		}

		public abstract string Text {
			get;
			set;
		}

		public abstract int SelectionLength {
			get;
			set;
		}

		public abstract int SelectionStart {
			get;
			set;
		}
		#endregion

		#region Methods
		protected abstract void FinalizeTextEditor ();
		protected abstract void InitializeTextEditor ();
		#endregion

		#region Overrides
		public override bool CanEdit (Glyph value)
		{
			return value is ITextEditableGlyph;
		}

		public override void ResetValue ()
		{
			base.ResetValue ();
			this.Text = oldText;
		}

		public override void EditValue (Glyph value)
		{
			base.EditValue (value);
			InitializeTextEditorCore ();
		}

		public ITextEditableGlyph EditingTextGlyph {
			get { return this.EditingGlyph as ITextEditableGlyph; }
		}

		public override void Close ()
		{
			// Finalizing runs before base.Close, which nulls the glyph that finalizing needs.
			FinalizeTextEditorCore ();
			base.Close ();
		}
		#endregion

		#region FinalizeTextEditorCore
		private void FinalizeTextEditorCore ()
		{
			// Finalize text editor
			FinalizeTextEditor ();

			string setText;

			// Rejected text falls back to the snapshot: if the old text is "abc" and IsValid
			// refuses "ab!", setText is "abc" and no change notice is raised below.
			if (EditingTextGlyph != null && EditingTextGlyph.IsValid (this.Text)) {
				setText = this.Text;
			}
			else {
				// Restore the old text
				setText = oldText;
			}

			// The command path is taken only when the text actually changed and a command manager
			// exists; otherwise, even for unchanged text, the value is assigned directly.
			if (this.EditingGlyph.Editor != null && this.EditingGlyph.Editor.CommandManager != null &&
				this.oldText != setText) {
				// Change the glyph's text through the command
				new MELMEREN.IDE.ValueChangeCommand (
					this.EditingGlyph.Editor.CommandManager,
					string.Empty,
					(this.EditingGlyph as ITextEditableGlyph).GetEditingStringValue (),
					oldText,
					setText).Execute ();
			}
			else {
				// Change the glyph's text direectly
				this.EditingTextGlyph.GetEditingStringValue ().Value = setText;
			}

			// The giving control (if there's one) becomes the focus and the editing glyph is remeasured

			BaltieEditorControl editor = this.EditingGlyph.Editor;

			if (editor != null) {
				Glyph editingGlyph = this.EditingGlyph;

				editor.Focus ();

				if (editingGlyph != null) {
					editor.RemeasureGlyph (editingGlyph);
				}
			}

			if (setText != oldText && this.EditingTextGlyph != null) {
				this.EditingTextGlyph.NotifyTextChangedByEditor (oldText, setText);
			}
		}
		#endregion

		#region InitializeTextEditorCore
		private void InitializeTextEditorCore ()
		{
			// The subclass must fill Text first, since the snapshot is read from it.
			InitializeTextEditor ();

			// Recieve the giving text
			oldText = this.Text;
		}
		#endregion

		#region Overriden properties
		public new virtual Color BackColor {
			get { return base.BackColor; }
			set { base.BackColor = value; }
		}

		public new virtual Color ForeColor {
			get { return base.ForeColor; }
			set { base.ForeColor = value; }
		}
		#endregion
	}
}
