/*
 * Base Windows Forms user control for editing a glyph: EditValue remembers the glyph, Close
 * forgets it, and subclasses override CanEdit, Paste and ResetValue, which do nothing here.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	public class BaseUIEditorControl : UserControl, IUIEditorControl
	{
		private MELMEREN.Baltie4.Editor.Glyphs.Glyph editingGlyph;

		public MELMEREN.Baltie4.Editor.Glyphs.Glyph EditingGlyph {
			get { return editingGlyph; }
		}

		/// <summary>
		/// Explicit interface members let a host push key and wheel events into the protected
		/// Control handlers.
		/// </summary>
		void IUIEditorControl.OnKeyDown (KeyEventArgs e)
		{
			this.OnKeyDown (e);
		}

		void IUIEditorControl.OnMouseWheel (MouseEventArgs e)
		{
			this.OnMouseWheel (e);
		}

		public virtual void EditValue (Glyph value)
		{
			editingGlyph = value;
		}

		public virtual bool CanEdit (Glyph value)
		{
			return false;
		}

		public virtual void Paste ()
		{
		}

		public virtual void Close ()
		{
			editingGlyph = null;
		}

		public virtual void ResetValue ()
		{
		}

		#region IUIEditorControl Members
		System.Drawing.Size IUIEditorControl.Size {
			get { return this.Size; }
		}
		#endregion
	}
}
