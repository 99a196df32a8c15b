using System.Windows.Forms;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	/// <summary>
	/// Opens an inline editor of a glyph's value inside one <see cref="BaltieEditorControl"/>.
	/// A glyph names its editors with <see cref="UIGlyphEditorAttribute"/>; the glyph creates them
	/// once per editor control and picks one in <see cref="Glyph.BeginEdit(UIGlyphEditor)"/>.
	/// </summary>
	public abstract class UIGlyphEditor
	{
		private readonly BaltieEditorControl parent;

		protected UIGlyphEditor(BaltieEditorControl parent)
		{
			this.parent = parent;
		}

		/// <summary>
		/// Gets the editor control whose glyphs this editor edits.
		/// </summary>
		public BaltieEditorControl Parent
		{
			get { return parent; }
		}

		/// <summary>
		/// Gets whether the editor is open on a glyph.
		/// </summary>
		public abstract bool IsEditing { get; }

		/// <summary>
		/// Answers whether the editor can edit the glyph's value.
		/// </summary>
		public abstract bool CanEdit(Glyph glyph);

		/// <summary>
		/// Opens the editor on the glyph.
		/// </summary>
		public abstract void EditValue(Glyph glyph);

		/// <summary>
		/// Closes the editor; the glyph ends its edit through <see cref="Glyph.EndEdit"/>.
		/// </summary>
		public abstract void Close();

		/// <summary>
		/// Takes a key the editor control received while the glyph is edited.
		/// </summary>
		public virtual void OnKeyDown(KeyEventArgs e)
		{
		}

		/// <summary>
		/// Takes a mouse wheel turn the editor control received while the glyph is edited.
		/// </summary>
		public virtual void OnMouseWheel(MouseEventArgs e)
		{
		}

		/// <summary>
		/// Pastes the clipboard into the edited value.
		/// </summary>
		public virtual void Paste()
		{
		}
	}
}
