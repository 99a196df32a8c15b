using System;
using System.Windows.Forms;

using MELMEREN.Windows.Forms.Editor;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	/// <summary>
	/// Edits a glyph in a popup window (<see cref="ModalFormEditor"/>) anchored below the glyph;
	/// the popup ends the edit itself when it hides.
	/// </summary>
	public class UIFormEditor : UIGlyphEditor
	{
		private readonly ModalFormEditor form;

		public UIFormEditor(BaltieEditorControl parent, IUIEditorControl editorForm) : base(parent)
		{
			if (editorForm == null)
				throw new ArgumentNullException("editorForm");
			form = editorForm as ModalFormEditor;
			if (form == null)
				throw new ArgumentException("The editor must be a ModalFormEditor.", "editorForm");
		}

		/// <summary>
		/// Gets the hosted popup.
		/// </summary>
		public IUIEditorControl UIEditorControl
		{
			get { return form; }
		}

		public override bool IsEditing
		{
			get { return form.EditingGlyph != null; }
		}

		public override bool CanEdit(Glyph glyph)
		{
			return form.CanEdit(glyph);
		}

		/// <summary>
		/// Anchors the popup to the editor below the glyph and shows it.
		/// </summary>
		public override void EditValue(Glyph glyph)
		{
			form.Editor = Parent;
			form.EditValue(glyph);
			form.SetAnchorSettings(Parent.LogicalToViewport(glyph.Bounds), RectAnchorPreferences.Bottom);
			form.Show();
		}

		public override void Close()
		{
			form.Close();
		}

		public override void OnKeyDown(KeyEventArgs e)
		{
			((IUIEditorControl)form).OnKeyDown(e);
		}

		public override void OnMouseWheel(MouseEventArgs e)
		{
			((IUIEditorControl)form).OnMouseWheel(e);
		}

		public override void Paste()
		{
			form.Paste();
		}
	}
}
