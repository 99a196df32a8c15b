/*
 * Base for cells laid out left to right in a HeaderControl. Each cell keeps its own left edge and
 * size and takes its top from the control. Size comes from MeasureContent through MeasureData, or
 * from the editor control while this cell's in-place editor is open. Any change in size or
 * visibility shifts this cell and every cell to its right, with a hidden cell taking no width.
 * HeaderCellCollection attaches and detaches cells through SetHeaderControl, which keeps the
 * control's editable-cell count in step. Subclasses call NotifyContentChanged after content
 * changes to remeasure, refresh and repaint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.Win32;

namespace MELMEREN.Windows.Forms
{
	public abstract class HeaderCell
	{
		private HeaderControl headerControl;
		private Size size = Size.Empty;
		private bool editable;
		private bool visible = true;
		/// <summary>
		/// X position within the control, kept by RelocateRightSiblings.
		/// </summary>
		private int left;

		public HeaderCell()
		{
		}

		public HeaderControl HeaderControl
		{
			get {return this.headerControl;}
		}

		public Point Location
		{
			// A detached cell reports a top of 0.
			get {return new Point(this.left, this.headerControl != null ? this.headerControl.GetDefaultCellTop() : 0);}
		}

		public Size Size
		{
			get {return this.size;}
		}

		public Rectangle Bounds
		{
			get {return new Rectangle(this.Location, this.Size);}
		}

		public bool Visible
		{
			get {return this.visible;}
			set
			{
				if (value != this.visible)
				{
					this.visible = value;
					this.OnVisibleChanged(EventArgs.Empty);
					// Visibility decides whether the width counts, so the cells to the right
					// shift.
					this.RelocateRightSiblings();
				}
			}
		}

		public bool IsEditable
		{
			get {return this.editable;}
		}

		public bool IsEditableInternal
		{
			get {return this.editable;}
			set
			{
				if (value != this.editable)
				{
					// Uncount before the flip and count after it, so the control's count moves by
					// one per real change and only while the cell is attached.
					if (this.editable && this.headerControl != null)
					{
						--this.headerControl.EditableCellCountInternal;
					}

					this.editable = value;

					if (this.editable && this.headerControl != null)
					{
						++this.headerControl.EditableCellCountInternal;
					}
				}
			}
		}

		public void Invalidate()
		{
			if (this.headerControl != null && this.headerControl.IsHandleCreated)
			{
				// Repaints only this cell's area, and only once the control's handle exists.
				this.headerControl.Invalidate(this.Bounds);
			}
		}

		protected internal abstract void Paint(PaintEventArgs e, Rectangle rect, HeaderCellPaintFlags paintFlags);
		protected abstract void MeasureContent(MeasureData data);

		protected internal virtual HeaderCellEditorType EditorType
		{
			get {return HeaderCellEditorType.InPlace;}
		}

		protected internal virtual IHeaderCellEditor OpenNewEditor()
		{
			return null;
		}

		/// <summary>
		/// By default the side the editor is entered from is ignored.
		/// </summary>
		protected internal virtual IHeaderCellEditor OpenNewEditor(bool openFromRight)
		{
			return this.OpenNewEditor();
		}

		protected virtual void OnLocationChanged(EventArgs e)
		{}

		protected virtual void OnSizeChanged(EventArgs e)
		{}

		protected virtual void OnVisibleChanged(EventArgs e)
		{}

		protected virtual void OnHeaderControlChanging(EventArgs e)
		{
			// Runs before the switch, so the old control loses this cell's count and the
			// measurement uses the old control.
			if (this.editable && this.headerControl != null)
			{
				--this.headerControl.EditableCellCountInternal;
			}

			this.MeasureCell();
		}

		protected virtual void OnHeaderControlChanged(EventArgs e)
		{
			// Runs after the switch, counting the cell in the new control and measuring with it.
			if (this.editable && this.headerControl != null)
			{
				++this.headerControl.EditableCellCountInternal;
			}

			this.MeasureCell();
		}

		protected internal void NotifyContentChanged()
		{
			// Measures first, so the new size and positions are in place before the control
			// refreshes and repaints.
			this.MeasureCell();

			if (this.headerControl != null)
			{
				this.headerControl.RefreshHighlighted();
				this.headerControl.Invalidate();
			}
		}

		private void MeasureCell()
		{
			// Skipped when detached or before the handle exists; the size then keeps its last
			// value, which starts as Size.Empty.
			if (this.headerControl != null && this.headerControl.IsHandleCreated)
			{
				using (Graphics g = this.headerControl.CreateGraphics())
				{
					this.MeasureCell(g);
				}
			}
		}

		internal void MeasureCell(Graphics graphics)
		{
			Size newSize;

			// While this cell's in-place editor is open, the cell takes the editor control's size
			// so its neighbours make room.
			if (this.headerControl.editedCellEditor != null && this.headerControl.editedCell == this && this.headerControl.editedCell.EditorType == HeaderCellEditorType.InPlace)
			{
				newSize = this.headerControl.editedCellEditor.Control.Size;
			}
			else
			{
				// MeasureData starts with the current size, so a MeasureContent that leaves Size
				// unset keeps the size unchanged.
				MeasureData measureData = new MeasureData(graphics, this.size);

				this.MeasureContent(measureData);
				newSize = measureData.Size;
			}

			// Only a real change raises the event and moves the cells to the right.
			if (newSize != this.size)
			{
				this.size = newSize;

				this.OnSizeChanged(EventArgs.Empty);
				this.RelocateRightSiblings();
			}
		}

		private void SetHeaderControl(HeaderControl value)
		{
			if (value != this.headerControl)
			{
				this.OnHeaderControlChanging(EventArgs.Empty);
				this.headerControl = value;
				this.OnHeaderControlChanged(EventArgs.Empty);
			}
		}

		private void RelocateRightSiblings()
		{
			// Relocate this cell and its right siblings, unless the cell is detached.
			if(this.headerControl != null)
			{
				HeaderCell.HeaderCellCollection cells = this.headerControl.Cells;
				int index = cells.IndexOf(this);
			
				if (index >= 0)
				{
					int newLeft;

					// E.g. a visible predecessor at left 0 with width 80 puts this cell at 80; if
					// it is hidden, this cell goes to 0.
					if (index > 0)
					{
						HeaderCell cell = cells[index - 1];
						newLeft = cell.left + (cell.visible ? cell.size.Width : 0);
					}
					else
					{
						newLeft = this.headerControl.GetDefaultCellLeft();
					}
			
					if (newLeft != this.left)
					{
						this.left = newLeft;
						this.OnLocationChanged(EventArgs.Empty);
					}
			
					if (this.visible)
					{
						newLeft += this.size.Width;
					}

					// E.g. this cell at 80 with width 50, then a hidden 60 and a visible 70, gives
					// lefts 80, 130, 130; OnLocationChanged is raised for each following cell
					// whether or not its left changed.
					while (++index < cells.Count)
					{
						HeaderCell cell = cells[index];
			
						newLeft = (cell.left = newLeft) + (cell.visible ? cell.size.Width : 0);
						cell.OnLocationChanged(EventArgs.Empty);
					}
				}
			}
		}

		private void SetLeft(int value)
		{
			if (value != this.left)
			{
				this.left = value;
				this.OnLocationChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Keeps each cell in a single control: a cell that already has a parent is rejected on
		/// insert and on replacement.
		/// </summary>
		public class HeaderCellCollection : System.Collections.CollectionBase
		{
			private readonly HeaderControl owner;

			public HeaderCellCollection(HeaderControl owner)
			{
				if (owner == null)
				{
					throw new ArgumentNullException("owner");
				}

				this.owner = owner;
			}

			public HeaderCell this[int index]
			{
				get {return (HeaderCell)this.List[index];}
				set {this.List[index] = value;}
			}

			public int Add(HeaderCell item)
			{
				return this.List.Add(item);
			}

			public bool Contains(HeaderCell item)
			{
				return this.List.Contains(item);
			}

			public int IndexOf(HeaderCell item)
			{
				return this.List.IndexOf(item);
			}

			public void Insert(int index, HeaderCell item)
			{
				this.List.Insert(index, item);
			}

			public void Remove(HeaderCell item)
			{
				this.List.Remove(item);
			}

			protected override void OnValidate(object value)
			{
				if (!(value is HeaderCell))
				{
					throw new ArgumentOutOfRangeException("value", "HeaderCell expected.");
				}

				base.OnValidate (value);
			}

			protected override void OnSet(int index, object oldValue, object newValue)
			{
				if (((HeaderCell)newValue).headerControl != null)
				{
					throw new ArgumentOutOfRangeException("value", "HeaderCell already has a parent.");
				}

				base.OnSet(index, oldValue, newValue);
			}

			/// <summary>
			/// Detaches the replaced cell and attaches the new one, which remeasures it.
			/// </summary>
			protected override void OnSetComplete(int index, object oldValue, object newValue)
			{
				((HeaderCell)oldValue).SetHeaderControl(null);
				((HeaderCell)newValue).SetHeaderControl(this.owner);

				base.OnSetComplete (index, oldValue, newValue);
			}

			protected override void OnInsert(int index, object value)
			{
				if (((HeaderCell)value).headerControl != null)
				{
					throw new ArgumentOutOfRangeException("value", "HeaderCell already has a parent.");
				}

				base.OnInsert (index, value);
			}

			/// <summary>
			/// Attaching remeasures the cell, and a changed size moves it and the cells to its
			/// right.
			/// </summary>
			protected override void OnInsertComplete(int index, object value)
			{
				((HeaderCell)value).SetHeaderControl(this.owner);

				base.OnInsertComplete (index, value);
			}

			protected override void OnClear()
			{
				// OnClear runs before the list empties, so every cell can still be enumerated and
				// detached here.
				base.OnClear ();

				foreach (HeaderCell cell in this.List)
				{
					cell.SetHeaderControl(null);
				}
			}

			protected override void OnClearComplete()
			{
				base.OnClearComplete ();
			}

			protected override void OnRemoveComplete(int index, object value)
			{
				((HeaderCell)value).SetHeaderControl(null);

				// The cell that moved into the removed slot is relocated, closing the gap along
				// with everything to its right; nothing moves if the last cell was removed.
				if (index < this.Count)
				{
					this[index].RelocateRightSiblings();
				}

				base.OnRemoveComplete (index, value);
			}
		}

		/// <summary>
		/// Carries the Graphics into MeasureContent and the resulting size back out.
		/// </summary>
		protected sealed class MeasureData
		{
			private readonly Graphics graphics;
			private Size size;

			public MeasureData(Graphics graphics, Size size)
			{
				if (graphics == null)
				{
					throw new ArgumentNullException("graphics");
				}

				this.graphics = graphics;
				this.size = size;
			}

			public Graphics Graphics
			{
				get {return this.graphics;}
			}

			public Size Size
			{
				get {return this.size;}
				set {this.size = value;}
			}
		}
	}
}
