using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Column header strip of a <see cref="TreeControl"/>. It paints its columns side by side and
	/// lets the user drag a column's right edge to change its width.
	/// </summary>
	[
	ToolboxItem(false),
	DesignTimeVisible(false)
	]
	public class TreeHeader : Control
	{
		#region Backing fields
		/// <summary>
		/// How many pixels on either side of a column's right edge start a width drag.
		/// </summary>
		private const int							TrackMargin = 3;

		private readonly TreeHeaderColumnCollection	columns;
		private bool								flat;

		/// <summary>
		/// Column whose width is being dragged, or null.
		/// </summary>
		private TreeHeaderColumn					trackedColumn;
		private int									trackedColumnLeft;

		private TreeHeaderColumnEventHandler		ColumnWidthChangedEvent;
		private TreeHeaderColumnWidthConformableEventHandler	ColumnTrackingEvent;
		private TreeHeaderColumnWidthEventHandler	AfterColumnTrackEvent;

		#endregion
		#region Members

		public TreeHeader()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.Selectable, false);
			columns = new TreeHeaderColumnCollection(this);
		}

		/// <summary>
		/// Columns shown on the header, left to right.
		/// </summary>
		[
		Category("Data"),
		Description("Columns of the header."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public TreeHeaderColumnCollection					Columns
		{
			get
			{
				return columns;
			}
		}

		/// <summary>
		/// Paints the columns flat instead of as raised buttons.
		/// </summary>
		[
		Category("Appearance"),
		DefaultValue(false),
		Description("Paints the columns flat.")
		]
		public bool										Flat
		{
			get
			{
				return flat;
			}
			set
			{
				if(value != flat)
				{
					flat = value;
					Invalidate();
				}
			}
		}

		#endregion
		#region Events

		/// <summary>
		/// A column's width changed, or a column was added or removed.
		/// </summary>
		public event TreeHeaderColumnEventHandler			ColumnWidthChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add	{ColumnWidthChangedEvent += value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {ColumnWidthChangedEvent -= value;}
		}

		/// <summary>
		/// The user drags a column's edge; a handler may refuse the proposed width.
		/// </summary>
		public event TreeHeaderColumnWidthConformableEventHandler	ColumnTracking
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add	{ColumnTrackingEvent += value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {ColumnTrackingEvent -= value;}
		}

		/// <summary>
		/// The user released a column's edge.
		/// </summary>
		public event TreeHeaderColumnWidthEventHandler		AfterColumnTrack
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add	{AfterColumnTrackEvent += value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {AfterColumnTrackEvent -= value;}
		}

		protected virtual void							OnColumnWidthChanged(TreeHeaderColumnEventArgs ea)
		{
			if(ColumnWidthChangedEvent != null) ColumnWidthChangedEvent.Invoke(this, ea);
		}

		protected virtual void							OnColumnTracking(TreeHeaderColumnWidthConformableEventArgs ea)
		{
			if(ColumnTrackingEvent != null) ColumnTrackingEvent.Invoke(this, ea);
		}

		protected virtual void							OnAfterColumnTrack(TreeHeaderColumnWidthEventArgs ea)
		{
			if(AfterColumnTrackEvent != null) AfterColumnTrackEvent.Invoke(this, ea);
		}

		#endregion
		#region Column callbacks

		internal void									_OnColumnWidthChanged(TreeHeaderColumn column)
		{
			Invalidate();
			OnColumnWidthChanged(new TreeHeaderColumnEventArgs(column));
		}

		/// <summary>
		/// A new column widens the content just as a width change does.
		/// </summary>
		internal void									_OnColumnInserted(TreeHeaderColumn column)
		{
			_OnColumnWidthChanged(column);
		}

		/// <summary>
		/// Column is null when the whole collection was cleared.
		/// </summary>
		internal void									_OnColumnRemoved(TreeHeaderColumn column)
		{
			if(trackedColumn != null && (column == null || column == trackedColumn))
			{
				trackedColumn = null;
				Capture = false;
			}
			_OnColumnWidthChanged(column);
		}

		internal void									_OnColumnTextChanged(TreeHeaderColumn column)
		{
			Invalidate();
		}

		internal void									_OnColumnImageIndexChanged(TreeHeaderColumn column)
		{
			Invalidate();
		}

		internal void									_OnColumnBitmapChanged(TreeHeaderColumn column)
		{
			Invalidate();
		}

		internal void									_OnColumnRightToLeftChanged(TreeHeaderColumn column)
		{
			Invalidate();
		}

		internal void									_OnColumnContentAlignChanged(TreeHeaderColumn column)
		{
			Invalidate();
		}

		internal void									_OnColumnImageAlignChanged(TreeHeaderColumn column)
		{
			Invalidate();
		}

		internal void									_OnColumnSortMarkChanged(TreeHeaderColumn column)
		{
			Invalidate();
		}

		#endregion
		#region Mouse tracking

		/// <summary>
		/// Returns the column whose right edge lies within TrackMargin of x, and its left edge.
		/// When edges are that close together, the rightmost wins, so a column shrunk to zero
		/// width can still be pulled open.
		/// </summary>
		private TreeHeaderColumn						HitColumnEdge(int x, out int left)
		{
			TreeHeaderColumn							hit = null;
			int											currentLeft = 0;
			left = 0;
			foreach(TreeHeaderColumn column in columns)
			{
				int										right = currentLeft + column.Width;
				if(Math.Abs(x - right) <= TrackMargin)
				{
					hit = column;
					left = currentLeft;
				}
				currentLeft = right;
			}
			return hit;
		}

		protected override void							OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if(e.Button == MouseButtons.Left)
			{
				trackedColumn = HitColumnEdge(e.X, out trackedColumnLeft);
				if(trackedColumn != null)
				{
					Capture = true;
				}
			}
		}

		/// <summary>
		/// While dragging, each new width is first offered through ColumnTracking and applied
		/// only when accepted; the column then reports ColumnWidthChanged itself.
		/// </summary>
		protected override void							OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if(trackedColumn != null)
			{
				int										width = Math.Max(0, e.X - trackedColumnLeft);
				if(width != trackedColumn.Width)
				{
					TreeHeaderColumnWidthConformableEventArgs	ea = new TreeHeaderColumnWidthConformableEventArgs(trackedColumn, e.Button, width);
					OnColumnTracking(ea);
					if(ea.Accepted && trackedColumn != null)
					{
						trackedColumn.Width = width;
					}
				}
			}
			else
			{
				int										left;
				Cursor = HitColumnEdge(e.X, out left) != null ? Cursors.VSplit : Cursors.Default;
			}
		}

		protected override void							OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if(trackedColumn != null)
			{
				TreeHeaderColumn						column = trackedColumn;
				trackedColumn = null;
				Capture = false;
				OnAfterColumnTrack(new TreeHeaderColumnWidthEventArgs(column, e.Button, column.Width));
			}
		}

		#endregion
		#region Painting

		protected override void							OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics									g = e.Graphics;
			int											left = 0;
			foreach(TreeHeaderColumn column in columns)
			{
				Rectangle								rect = new Rectangle(left, 0, column.Width, Height);
				left += column.Width;
				if(rect.Width > 0 && rect.IntersectsWith(e.ClipRectangle))
				{
					PaintColumn(g, column, rect);
				}
			}
			// The strip right of the last column is painted as an empty column.
			if(left < Width)
			{
				PaintColumnBackground(g, new Rectangle(left, 0, Width - left, Height));
			}
		}

		private void									PaintColumnBackground(Graphics g, Rectangle rect)
		{
			if(flat)
			{
				g.FillRectangle(SystemBrushes.Control, rect);
				g.DrawLine(SystemPens.ControlDark, rect.Left, rect.Bottom - 1, rect.Right - 1, rect.Bottom - 1);
				g.DrawLine(SystemPens.ControlDark, rect.Right - 1, rect.Top + 2, rect.Right - 1, rect.Bottom - 3);
			}
			else
			{
				ControlPaint.DrawButton(g, rect, ButtonState.Normal);
			}
		}

		/// <summary>
		/// Paints the column's background, its bitmap on the side ImageAlign names, its text
		/// aligned by ContentAlign and, when set, the sort mark as a small triangle at the right.
		/// </summary>
		private void									PaintColumn(Graphics g, TreeHeaderColumn column, Rectangle rect)
		{
			PaintColumnBackground(g, rect);
			Rectangle									content = Rectangle.Inflate(rect, -4, -2);

			TreeHeaderColumnSortMarks					sortMark = column._GetSortMark();
			if(sortMark != TreeHeaderColumnSortMarks.Non && content.Width > 12)
			{
				int										cx = content.Right - 4, cy = rect.Top + rect.Height / 2;
				Point[]									triangle = sortMark == TreeHeaderColumnSortMarks.Up
					? new Point[] {new Point(cx - 4, cy + 2), new Point(cx + 4, cy + 2), new Point(cx, cy - 2)}
					: new Point[] {new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 2)};
				g.FillPolygon(SystemBrushes.ControlDark, triangle);
				content.Width -= 12;
			}

			Bitmap										bitmap = column.Bitmap;
			if(bitmap != null && content.Width > bitmap.Width)
			{
				int										y = rect.Top + (rect.Height - bitmap.Height) / 2;
				if(column._GetImageAlign() == LeftRightAlignment.Right)
				{
					g.DrawImage(bitmap, content.Right - bitmap.Width, y, bitmap.Width, bitmap.Height);
					content.Width -= bitmap.Width + 2;
				}
				else
				{
					g.DrawImage(bitmap, content.Left, y, bitmap.Width, bitmap.Height);
					content.X += bitmap.Width + 2;
					content.Width -= bitmap.Width + 2;
				}
			}

			string										text = column.Text;
			if(!string.IsNullOrEmpty(text) && content.Width > 0)
			{
				TextFormatFlags							flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
				switch(column._GetContentAlign())
				{
				case HorizontalAlignment.Right:
					flags |= TextFormatFlags.Right;
					break;
				case HorizontalAlignment.Center:
					flags |= TextFormatFlags.HorizontalCenter;
					break;
				}
				if(column._GetActualRightToLeft() == RightToLeft.Yes)
				{
					flags |= TextFormatFlags.RightToLeft;
				}
				TextRenderer.DrawText(g, text, Font, content, ForeColor, flags);
			}
		}

		#endregion
	}
}
