using System;
using System.Collections;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// The columns of a <see cref="TreeHeader"/>. A column is kept on one collection at a time;
	/// adding or removing one is reported to the header, which repaints and tells its tree.
	/// </summary>
	public class TreeHeaderColumnCollection : CollectionBase
	{
		private readonly TreeHeader				header;

		internal TreeHeaderColumnCollection(TreeHeader header)
		{
			this.header = header;
		}

		/// <summary>
		/// Header control that owns the collection.
		/// </summary>
		public TreeHeader									TreeHeader
		{
			get
			{
				return header;
			}
		}

		/// <summary>
		/// Column at the given index.
		/// </summary>
		public TreeHeaderColumn							this[int index]
		{
			get
			{
				return (TreeHeaderColumn)List[index];
			}
		}

		/// <summary>
		/// Sum of the widths of all the columns, in pixels.
		/// </summary>
		public int										TotalColumnsWidth
		{
			get
			{
				int									total = 0;
				foreach(TreeHeaderColumn column in List)
				{
					total += column.Width;
				}
				return total;
			}
		}

		public int										Add(TreeHeaderColumn column)
		{
			return List.Add(column);
		}

		public void										Insert(int index, TreeHeaderColumn column)
		{
			List.Insert(index, column);
		}

		public void										Remove(TreeHeaderColumn column)
		{
			List.Remove(column);
		}

		public int										IndexOf(TreeHeaderColumn column)
		{
			return List.IndexOf(column);
		}

		public bool										Contains(TreeHeaderColumn column)
		{
			return List.Contains(column);
		}

		protected override void							OnValidate(object value)
		{
			TreeHeaderColumn						column = value as TreeHeaderColumn;
			if(column == null)
			{
				throw new ArgumentException("value");
			}
			// A column shows on one header only.
			if(column.Collection != null && column.Collection != this)
			{
				throw new ArgumentException("The column already belongs to another header.", "value");
			}
		}

		protected override void							OnInsertComplete(int index, object value)
		{
			TreeHeaderColumn						column = (TreeHeaderColumn)value;
			column.Collection = this;
			header._OnColumnInserted(column);
		}

		protected override void							OnRemoveComplete(int index, object value)
		{
			TreeHeaderColumn						column = (TreeHeaderColumn)value;
			column.Collection = null;
			header._OnColumnRemoved(column);
		}

		protected override void							OnClear()
		{
			foreach(TreeHeaderColumn column in List)
			{
				column.Collection = null;
			}
		}

		protected override void							OnClearComplete()
		{
			header._OnColumnRemoved(null);
		}
	}
}
