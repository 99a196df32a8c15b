using System;
using System.Windows.Forms;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	/// <summary>
	/// Edits a glyph in a control placed on the editor control, right below the glyph (e.g. a text
	/// box over a text glyph).
	/// </summary>
	public class UIControlEditor : UIGlyphEditor
	{
		private readonly IUIEditorControl editorControl;

		public UIControlEditor(BaltieEditorControl parent, IUIEditorControl editorControl) : base(parent)
		{
			if (editorControl == null)
				throw new ArgumentNullException("editorControl");
			if (!(editorControl is Control))
				throw new ArgumentException("The editor must be a control.", "editorControl");
			this.editorControl = editorControl;
			Control control = (Control)editorControl;
			control.Visible = false;
		}

		/// <summary>
		/// Gets the hosted control.
		/// </summary>
		public IUIEditorControl UIEditorControl
		{
			get { return editorControl; }
		}

		public override bool IsEditing
		{
			get { return editorControl.EditingGlyph != null; }
		}

		public override bool CanEdit(Glyph glyph)
		{
			return editorControl.CanEdit(glyph);
		}

		/// <summary>
		/// Puts the control on the editor at the place the glyph asks for, before the control
		/// takes the glyph's value and sizes itself for it (the number pad below a literal), then
		/// shows it and gives it the focus.
		/// </summary>
		public override void EditValue(Glyph glyph)
		{
			Control control = (Control)editorControl;
			if (control.Parent != Parent)
				Parent.Controls.Add(control);
			control.Bounds = glyph.CalcGlyphEditorBounds(editorControl);
			editorControl.EditValue(glyph);
			control.Visible = true;
			control.BringToFront();
			control.Focus();
		}

		/// <summary>
		/// Hides the control and gives the focus back to the editor.
		/// </summary>
		public override void Close()
		{
			Control control = (Control)editorControl;
			bool hadFocus = control.ContainsFocus;
			editorControl.Close();
			control.Visible = false;
			if (hadFocus && Parent != null && !Parent.IsDisposed)
				Parent.Focus();
		}

		public override void OnKeyDown(KeyEventArgs e)
		{
			editorControl.OnKeyDown(e);
		}

		public override void OnMouseWheel(MouseEventArgs e)
		{
			editorControl.OnMouseWheel(e);
		}

		public override void Paste()
		{
			editorControl.Paste();
		}
	}
}
