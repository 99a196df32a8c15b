/*
 * Edits header-cell text in place through a borderless text box inside a framed panel. The panel
 * keeps itself the text box's size plus an ExtentSize margin on each side and raises
 * ControlResized whenever its size changes. The text box calls NotifyContentChanged after each
 * measure and on disposal. While this in-place editor is open, that makes HeaderCell give the cell
 * the editor's size. ConfirmChanges writes the text back only if it was modified; Escape asks the
 * header control to cancel editing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.Win32;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Represents a <see cref="HeaderControl"/> cell that holds text and opens <see cref="TextBox"/> as its cell editor when double-clicked.
	/// </summary>
	public abstract class EditableTextHeaderCell : TextHeaderCell
	{
		#region Private Classes
		/// <summary>
		/// Framed host panel that is handed to the header control as the editor.
		/// </summary>
		private class UserTextBox : UserControl, IHeaderCellEditor
		{
			private readonly PrivateTextBox textBox;

			public UserTextBox(EditableTextHeaderCell cell)
			{
				this.BackColor = SystemColors.Window;
				this.textBox = new PrivateTextBox(cell);
				// Offsets the text box by ExtentSize (4, 4) so the margin and frame surround it.
				this.textBox.Location = new Point(TextHeaderCell.ExtentSize);
				this.textBox.SizeChanged += new EventHandler(textBox_SizeChanged);

				// E.g. a 100x16 text box gives a 108x24 client area.
				this.ClientSize = this.textBox.Size + ExtentSize + ExtentSize;
				this.Controls.Add(this.textBox);
			}

			protected override void OnPaintBackground(PaintEventArgs pevent)
			{
				base.OnPaintBackground (pevent);

				Rectangle r = this.ClientRectangle;
				// Width - 1 and Height - 1 because DrawRectangle covers one extra pixel on the
				// right and bottom.
				pevent.Graphics.DrawRectangle(Pens.MediumBlue, r.Left, r.Top, r.Width - 1, r.Height - 1);
			}

			#region Protected Events
			protected override void OnSizeChanged(EventArgs e)
			{
				base.OnSizeChanged(e);

				if(this.ControlResized != null)
				{
					this.ControlResized(this, EventArgs.Empty);
				}
			}
			#endregion

			#region IHeaderCellEditor Members

			public Control Control
			{
				get {return this;}
			}

			public void ConfirmChanges()
			{
				// Writes back only real edits; clearing the flag first stops a second call from
				// writing the same text again.
				if (this.textBox.Modified)
				{
					this.textBox.Modified = false;
					this.textBox.Cell.Text = this.textBox.Text;
				}
			}

			public event EventHandler ControlResized;

			#endregion

			private void textBox_SizeChanged(object sender, EventArgs e)
			{
				// Keeps the panel wrapped around the text box as it grows while the user types.
				this.ClientSize = this.textBox.Size + ExtentSize + ExtentSize;
			}
		}

		private class PrivateTextBox : TextBoxExtended
		{
			public readonly EditableTextHeaderCell Cell;

			public PrivateTextBox(EditableTextHeaderCell cell)
			{
				this.Cell = cell;

				// Starts from the cell's current text, and SelectAll lets the first keystroke
				// replace it.
				this.Text = this.Cell.Text;
				this.BorderStyle = System.Windows.Forms.BorderStyle.None;
				this.AutoResize = true;
				this.FormattingRectangle = new Rectangle(ExtentSize.Width + 10, ExtentSize.Height + 10, ExtentSize.Width, ExtentSize.Height);

				this.MeasureTextBox();
				
				this.SelectAll();
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					// Remeasures the cell as the editor goes away.
					this.Cell.NotifyContentChanged();
				}

				base.Dispose (disposing);
			}

			protected override void OnMeasured()
			{
				base.OnMeasured ();

				// Each measurement resizes the cell; while this editor is open,
				// HeaderCell.MeasureCell copies the editor control's size, so the cells to the
				// right move.
				this.Cell.NotifyContentChanged();
			}

			protected override void OnKeyDown(KeyEventArgs e)
			{
				base.OnKeyDown (e);

				if (!e.Handled)
				{
					switch (e.KeyCode)
					{
						// Escape cancels the edit; Handled stops further key processing.
						case Keys.Escape:
							this.Cell.HeaderControl.CloseCellEditor(HeaderControl.CellEditorCloseReason.Cancel);
							e.Handled = true;
							break;
					}
				}
			}
		}
		#endregion

		#region Overridable Accessors
		protected internal override HeaderCellEditorType EditorType
		{
			get {return HeaderCellEditorType.InPlace;}
		}
		#endregion

		#region Protected Overrides (CLSCompliant abuse rule alert)
		/// <summary>
		/// Both overloads create the same editor; the side it was entered from is ignored.
		/// </summary>
		protected internal override IHeaderCellEditor OpenNewEditor(bool cameFromRight)
		{
			return this.CreateEditorTextBox();
		}

		protected internal override IHeaderCellEditor OpenNewEditor()
		{
			return this.CreateEditorTextBox();
		}
		#endregion

		#region Private Methods
		private UserTextBox CreateEditorTextBox()
		{
			// A non-editable cell gets no editor (null).
			if (!this.IsEditable)
			{
				return null;
			}

			return new UserTextBox(this);
		}
		#endregion

		protected EditableTextHeaderCell()
		{}
	}
}
