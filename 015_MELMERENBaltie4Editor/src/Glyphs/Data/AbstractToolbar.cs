#region using

using System;
using System.Windows.Forms;
using System.Drawing;

#endregion

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// Summary description for AbstractToolbar.
	/// </summary>
	public abstract class AbstractToolbar
	{
		private BaltieEditorControl batlieEditorControl;
		public BaltieEditorControl BaltieEditorControl 
		{
			get 
			{
				return this.batlieEditorControl;
			}
		}

		private DockStyle dockStyle = DockStyle.Left;

		/// <summary>
		/// Every toolbar is bound to one editor for its whole life; a null editor is rejected here.
		/// </summary>
		public AbstractToolbar(BaltieEditorControl baltieEditorControl)
		{
			if(baltieEditorControl == null) 
			{
				throw new ArgumentNullException("baltieEditorControl");
			}
			this.batlieEditorControl = baltieEditorControl;
		}

		protected float Zoom
		{
			get 
			{
				return this.BaltieEditorControl.Zoom;
			}
		}

		protected internal virtual void OnPaint(PaintEventArgs e)
		{
		}
		public void Invalidate()
		{
			BaltieEditorControl.Invalidate(this.Bounds);
		}
		protected internal virtual void OnMouseDown(MouseEventArgs e)
		{
		}
		protected internal virtual void OnMouseUp(MouseEventArgs e)
		{
		}
		/// <summary>
		/// The editor cursor is taken from the toolbar on every move, so overriding Cursor is
		/// enough to change it.
		/// </summary>
		protected internal virtual void OnMouseMove(MouseEventArgs e)
		{
			this.BaltieEditorControl.Cursor = this.Cursor;
		}

		public DockStyle DockStyle
		{
			get 
			{
				return this.dockStyle;
			}
			// Only left docking is supported; any other value throws before the field changes.
			set 
			{
				if(value != DockStyle.Left) 
				{
					throw new NotImplementedException();
				}
				this.dockStyle = value;
			}
		}

		public virtual Cursor Cursor
		{
			get
			{
				return Cursors.UpArrow;
			}
		}

		private bool visible;
		public bool Visible 
		{
			get 
			{
				return this.visible;
			}
			// Layout is recalculated only on a real change, so setting the same value costs
			// nothing.
			set 
			{
				if(this.visible != value) 
				{
					this.visible = value;
					this.batlieEditorControl.CalcToolbarPosition();
				}
			}
		}


		private System.Drawing.Rectangle bounds;

		public Rectangle Bounds
		{
			get 
			{
				return this.bounds;
			}
		}

		/// <summary>
		/// Bounds are assigned by the editor's layout, not by the toolbar itself.
		/// </summary>
		internal void SetBounds(System.Drawing.Rectangle bounds) 
		{
			this.bounds = bounds;
		}	
	  
		private int size;

		public int Size
		{
			get 
			{
				return this.size;
			}
			// The same value returns early, so 0 is accepted only while size is still 0; any other
			// change to zero or below throws.
			set 
			{
				if(value != this.size) 
				{
					if(value <= 0) 
					{
						throw new ArgumentOutOfRangeException("value", value, string.Empty);
					}
					this.size = value;
					this.batlieEditorControl.CalcToolbarPosition();
				}
			}
		}
	}
}
