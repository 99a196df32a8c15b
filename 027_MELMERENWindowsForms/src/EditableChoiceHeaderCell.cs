/*
 * Holds one choice from a fixed array of strings, picked through the abstract Index that
 * subclasses store and validate. Text maps Index to its string and maps a string back to an index,
 * giving -1 when the string is absent. Editing opens a drop-down owner-drawn list box that
 * measures and paints each choice with the cell's own painter. The list box moves its selection
 * with the mouse and writes it to Index on mouse down. Optional per-choice image indexes replace
 * the inherited image index.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.Win32;

using Utilities = MELMEREN.Win32.Utilities;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Represents a <see cref="HeaderControl"/> cell that holds a text string from the pre-specified list.
	/// Double-clicking opens a list box as its drop down cell editor.
	/// </summary>
	public abstract class EditableChoiceHeaderCell : TextHeaderCell
	{
		#region Private Classes
		/// <summary>
		/// Drop-down editor; OwnerDrawVariable makes the list box ask OnMeasureItem for each row's
		/// size.
		/// </summary>
		private class EditorListBox : System.Windows.Forms.ListBox, IHeaderCellEditor
		{
			private readonly EditableChoiceHeaderCell cell;

			public EditorListBox(EditableChoiceHeaderCell cell)
			{
				this.cell = cell;
				this.TabStop = false;
				this.DrawMode = DrawMode.OwnerDrawVariable;
				// Items hold the same strings in the same order, so a list index equals a choice
				// index, which lets OnMouseDown assign SelectedIndex straight to cell.Index.
				this.Items.AddRange(cell.texts);
				this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
				this.IntegralHeight = true;
			}

			protected override void OnCreateControl()
			{
				base.OnCreateControl ();

				// The height fits at most the first ten rows; e.g. three 20-pixel rows give 2 + 60
				// = 62 pixels, and rows past the tenth are reached by scrolling.
				int height = 2; // 2 pixels - borders

				// 10 items for maximum height
				for (int i = 0, n = this.Items.Count; i < n && i < 10; ++i)
				{
					height += this.GetItemHeight(i);
				}

				this.Height = height;
				// Preselects the current choice; -1 leaves no row selected.
				this.SelectedIndex = this.cell.Index;
			}
			
			protected override void OnMeasureItem(MeasureItemEventArgs e)
			{
				// Rows use the same image-plus-text layout as the header cell, with each row's own
				// image from GetImageIndex.
				Size measureSize = this.cell.painter.Measure(e.Graphics, this.cell.GetImageIndex(e.Index), this.cell.texts[e.Index], false);

				e.ItemWidth = measureSize.Width;
				e.ItemHeight = measureSize.Height;
			}

			protected override void OnDrawItem(DrawItemEventArgs e)
			{
				e.DrawBackground();

				// Save parent's text color
				Color parentColor = this.cell.TextColor;

				// Determine whether this item is selected or not
				Color childColor = 0 != (e.State & DrawItemState.Selected) ? e.ForeColor : parentColor;

				// The painter reads the cell's TextColor, so it is swapped for the item's fore
				// color on the selected row; finally restores it even if painting throws.
				try
				{
					// Replace it with item's color
					this.cell.TextColor = childColor;

					// Paint the body
					this.cell.painter.Paint(e.Graphics, e.Bounds, this.cell.GetImageIndex(e.Index), this.cell.texts[e.Index], false, HeaderCellPaintFlags.None);
				}
				finally
				{
					// Restore text color
					this.cell.TextColor = parentColor;
				}

				if (0 != (e.State & DrawItemState.Focus))
				{
					e.DrawFocusRectangle();
				}
			}

			protected override void OnMouseMove(MouseEventArgs e)
			{
				base.OnMouseMove (e);

				// Selection follows the pointer; IndexFromPoint gives -1 outside the items.
				this.SelectedIndex = this.IndexFromPoint(e.X, e.Y);
			}

			/// <summary>
			/// A click commits the row under the pointer through the subclass's Index setter, which
			/// range-checks and notifies.
			/// </summary>
			protected override void OnMouseDown(MouseEventArgs e)
			{
				base.OnMouseDown (e);
				
				// Select cell on mouse down
				this.cell.Index = this.SelectedIndex;
			}

			protected override void OnMouseLeave(EventArgs e)
			{
				base.OnMouseLeave(e);
				// Clears the hover highlight once the pointer leaves.
				this.SelectedIndex = -1;
			}

			protected override void OnSizeChanged(EventArgs e)
			{
				base.OnSizeChanged(e);

				// Tells subscribers of IHeaderCellEditor.ControlResized that the editor's size
				// changed.
				if(this.ControlResized != null)
				{
					this.ControlResized(this, EventArgs.Empty);
				}
			}

			#region IHeaderCellEditor Members

			public Control Control
			{
				get {return this;}
			}

			/// <summary>
			/// Empty, because the choice is already committed on mouse down.
			/// </summary>
			public void ConfirmChanges()
			{}

			public event EventHandler ControlResized;

			#endregion
		}
		#endregion

		private readonly string[] texts;
		protected int[] imageIndexes;

		public EditableChoiceHeaderCell(string[] texts)
		{
			if (texts == null)
			{
				throw new ArgumentNullException("texts");
			}

			// Array.IndexOf with null finds any null entry, so a single null anywhere is rejected.
			if (Array.IndexOf(texts, null) >= 0)
			{
				throw new ArgumentException("Non-null texts required.", "texts");
			}

			this.texts = texts;
			// Marks the cell editable, so it is counted in the header control's editable-cell
			// count once attached.
			this.IsEditableInternal = true;
		}

		[CLSCompliant(false)]
		public int[] ImageIndexes
		{
			get {return this.imageIndexes;}
			set
			{
				if (value != this.imageIndexes)
				{
					// imageIndexes[i] belongs to texts[i], so lengths must match; null is accepted
					// and clears the per-choice images.
					if (value != null && value.Length != this.texts.Length)
					{
						throw new ArgumentException("value.Length does not match Texts.Length");
					}

					this.imageIndexes = value;
				}
			}
		}

		#region Protected Accessors
		protected int GetImageIndex(int index)
		{
			// Falls back to TextHeaderCell.ImageIndex, which is -1 (no image); e.g. index -1 when
			// nothing is chosen.
			if (this.imageIndexes == null || index < 0 || index >= this.imageIndexes.Length)
			{
				return base.ImageIndex;
			}

			return this.imageIndexes[index];
		}
		#endregion

		#region Overridable Accessors
		public override int ImageIndex
		{
			get {return this.GetImageIndex(this.Index);}
		}

		public override string Text
		{
			get
			{
				int index = this.Index;
	
				return index >= 0 && index < this.texts.Length ? this.texts[index] : string.Empty;
			}
			set
			{
				// An unknown string yields -1, meaning no choice.
				this.Index = Array.IndexOf(this.texts, value);
			}
		}

		public abstract int Index {get; set;}

		protected internal override HeaderCellEditorType EditorType
		{
			// Only InPlace editors make HeaderCell take the editor's size, so this cell keeps its
			// measured size while the list is open.
			get {return HeaderCellEditorType.DropDown;}
		}
		#endregion

		#region Protected Overrides (CLSCompliant abuse rule alert)
		protected internal override IHeaderCellEditor OpenNewEditor()
		{
			return new EditorListBox(this);
		}
		#endregion

		#region Protected Accessors
		protected int Choices
		{
			// Number of choices, used by subclasses as the exclusive upper bound of Index.
			get {return this.texts.Length;}
		}
		#endregion
	}
}
