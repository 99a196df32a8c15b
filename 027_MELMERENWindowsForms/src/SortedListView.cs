/*
 * A ListView that sorts its rows by the text of one column, compared without regard to case. A
 * nested IComparer holds the sort column and direction and serves as the list's
 * ListViewItemSorter. Clicking a column header (unless ColumnSorting is off) or calling
 * SortByColumn updates that state and re-sorts.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;

namespace MELMEREN.Windows.Forms
{
	public class SortedListView : ListView
	{
		public class ListViewColumnSorter : IComparer
		{
			private int ColumnToSort;
			private SortOrder OrderOfSort;
			private System.Collections.CaseInsensitiveComparer ObjectCompare;
 
			public ListViewColumnSorter() 
			{
				ColumnToSort = 0;
				OrderOfSort = SortOrder.None;
				ObjectCompare = new CaseInsensitiveComparer();
			}
     
			/// <summary>
			/// Compares the sub-item text at the sort column; Descending negates the result, and
			/// None returns 0 so every pair counts as equal.
			/// </summary>
			public int Compare(object x, object y) 
			{
				int compareResult;
				ListViewItem listviewX, listviewY;
        
				listviewX = (ListViewItem)x;
				listviewY = (ListViewItem)y;

				compareResult = ObjectCompare.Compare(listviewX.SubItems[ColumnToSort].Text, listviewY.SubItems[ColumnToSort].Text);
        
				if (OrderOfSort == SortOrder.Ascending) 
				{
					return compareResult;
				}
            
				else if (OrderOfSort == SortOrder.Descending) 
				{
					return (-compareResult);
				}
            
				else 
				{
					return 0;
				}
			}
 
			public int SortColumn 
			{
				set 
				{
					ColumnToSort = value;
				}
            
				get 
				{
					return ColumnToSort;
				}
			}
			
			public SortOrder Order 
			{
				set 
				{
					OrderOfSort = value;
				}
            
				get 
				{
					return OrderOfSort;
				}
			}
		}

		// Class to sort ListView
		private ListViewColumnSorter lvwColumnSorter;
		private bool columnSorting = true;

		public SortedListView() : base()
		{
			lvwColumnSorter = new ListViewColumnSorter();
			// Starts at column 0 with order None, so the comparer treats all rows as equal until a
			// sort is requested.
			this.ListViewItemSorter = lvwColumnSorter;
		}

		[
		Category("Behavior"),
		DefaultValue(true),
		]
		public bool ColumnSorting
		{
			get
			{
				return this.columnSorting;
			}

			set
			{
				this.columnSorting = value;
			}
		}

		protected override void OnColumnClick(ColumnClickEventArgs e)
		{
			base.OnColumnClick (e);
			if (!this.columnSorting)
			{
				return;
			}
			// Determine if clicked column is already the column that is being sorted.
			if (e.Column == lvwColumnSorter.SortColumn) 
			{
				// Reverse the current sort direction for this column.
				if (lvwColumnSorter.Order == SortOrder.Ascending) 
				{
					lvwColumnSorter.Order = SortOrder.Descending;
				}
            
				else 
				{
					lvwColumnSorter.Order = SortOrder.Ascending;
				}
			}
        
			else 
			{
				// Set the column number that is to be sorted; default to ascending.
				lvwColumnSorter.SortColumn = e.Column;
				// A newly chosen column always starts ascending, whatever the previous direction
				// was.
				lvwColumnSorter.Order = SortOrder.Ascending;
			}
            
			// Perform the sort with these new sort options.
			this.Sort();
		}
			
		public void SortByColumn()
		{
			this.SortByColumn(0, SortOrder.Ascending);
		}

		public void SortByColumn(int id)
		{
			this.SortByColumn(id, SortOrder.Ascending);
		}

		public void SortByColumn(int id, SortOrder order)
		{
			if (id < 0)
			{
				throw new ArgumentOutOfRangeException("id");
			}

			// Valid ids run from 0 to Columns.Count - 1; with 3 columns, id 3 throws.
			if (id >= this.Columns.Count)
			{
				throw new ArgumentOutOfRangeException("id");				
			}

			this.lvwColumnSorter.SortColumn = id;
			this.lvwColumnSorter.Order = order;
			
			// Perform the sort with these new sort options.
			this.Sort();
		}
	}
}
