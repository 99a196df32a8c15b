using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Provides one cell of a <see cref="TreeItem"/>: the part of the item's row that lies under
	/// one header column. The cell at index i of <see cref="TreeItem.Cells"/> is shown under the
	/// column whose <see cref="TreeHeaderColumn.Index"/> is i.
	/// </summary>
	public abstract class TreeCell
	{
		#region Public IInplaceEditor interface

		/// <summary>
		/// An editor that edits a cell in place. <see cref="TreeControl"/> keeps at most one of
		/// them open; it is disposed once it agrees to close.
		/// </summary>
		public interface IInplaceEditor : IDisposable
		{
			/// <summary>Gets the cell being edited.</summary>
			TreeCell Cell { get; }

			/// <summary>Starts editing the given cell.</summary>
			void Initialize( TreeCell cell );

			/// <summary>
			/// Asks the editor to close, keeping (discard false) or dropping (discard true) the
			/// edited value. Returns false when the editor stays open; a forced close should not
			/// be refused.
			/// </summary>
			bool OnClosing( bool discard, bool forced );
		}

		#endregion	// Public IInplaceEditor interface

		#region Public TreeCellCollection class

		/// <summary>Represents a collection of <see cref="TreeCell"/> objects of one item.</summary>
		public class TreeCellCollection :
			CollectionBase
		{
			readonly	TreeItem	item;

			#region Constructors

			/// <summary>Initializes a new instance of the TreeCellCollection class.</summary>
			public	TreeCellCollection( TreeItem item )
			{
				this.item = item;
			}

			#endregion	// Constructors

			#region Properties & indexers

			/// <summary>Gets the cell at the specified index.</summary>
			public	TreeCell	this [ int index ]
			{
				get	{ return ( TreeCell ) List[ index ]; }
			}

			#endregion	// Properties & indexers

			#region Public methods

			/// <summary>Adds a cell at the end of the collection.</summary>
			public	int		Add( TreeCell cell )
			{
				return List.Add( cell );
			}

			/// <summary>Inserts a cell at the specified index.</summary>
			public	void	Insert( int index, TreeCell cell )
			{
				List.Insert( index, cell );
			}

			/// <summary>Removes the cell from the collection.</summary>
			public	void	Remove( TreeCell cell )
			{
				List.Remove( cell );
			}

			/// <summary>Returns the index of the cell, or -1.</summary>
			public	int		IndexOf( TreeCell cell )
			{
				return List.IndexOf( cell );
			}

			#endregion	// Public methods

			#region Protected methods overrides

			/// <summary>
			/// Only cells that belong to no item are accepted, because a cell knows a single item.
			/// </summary>
			protected override void	OnValidate( object value )
			{
				TreeCell	cell = value as TreeCell;
				if ( cell == null )
					throw new ArgumentException( "value" );
				if ( cell.item != null && cell.item != item )
					throw new ArgumentException( "The cell already belongs to another item.", "value" );
			}

			/// <summary>Attaches the cell to the item and measures it.</summary>
			protected override void	OnInsertComplete( int index, object value )
			{
				TreeCell	cell = ( TreeCell ) value;
				cell.item = item;
				cell.Measure();
			}

			/// <summary>Detaches the cell; the item's height is recomputed from the cells left.</summary>
			protected override void	OnRemoveComplete( int index, object value )
			{
				( ( TreeCell ) value ).item = null;
				UpdateItem();
			}

			/// <summary>Detaches all the cells before they are removed.</summary>
			protected override void	OnClear()
			{
				foreach ( TreeCell cell in List )
					cell.item = null;
			}

			/// <summary>The item's height is recomputed once the cells are gone.</summary>
			protected override void	OnClearComplete()
			{
				UpdateItem();
			}

			#endregion	// Protected methods overrides

			private	void	UpdateItem()
			{
				TreeControl	tc = item.TreeControl;
				if ( tc != null )
				{
					item.UpdateItemHeight();
					tc.Invalidate( false );
				}
			}
		}

		#endregion	// Public TreeCellCollection class

		#region Private members

		TreeItem	item;

		/// <summary>The height measured last, read by the item to size its row.</summary>
		internal	int		height;

		#endregion	// Private members

		#region Properties

		/// <summary>Gets the item this cell belongs to, or null.</summary>
		public	TreeItem	Item	{ get { return item; } }

		/// <summary>Gets the width of the cell's column, or 0 when the column does not exist.</summary>
		protected	int		ColumnWidth
		{
			get
			{
				TreeControl	tc = item != null ? item.TreeControl : null;
				if ( tc == null )
					return 0;
				int		index = item.Cells.IndexOf( this );
				foreach ( TreeHeaderColumn column in tc.Columns )
				{
					if ( column.Index == index )
					{
						// The first shown column also holds the item's indent.
						int		width = column.Width;
						if ( tc.Columns.IndexOf( column ) == 0 )
						{
							int		indent = tc.RootIndent, y = 0;
							item.GetItemY( tc.Items, ref indent, ref y );
							width -= indent;
						}
						return width > 0 ? width : 0;
					}
				}
				return 0;
			}
		}

		#endregion	// Properties

		#region Public methods

		/// <summary>
		/// Measures the cell again and updates its item's height. It does nothing while the cell
		/// is not shown in a control with a window handle.
		/// </summary>
		public	void	Measure()
		{
			TreeControl	tc = item != null ? item.TreeControl : null;
			if ( tc == null || ! tc.IsHandleCreated || tc.IsDisposed )
				return;
			using ( Graphics g = tc.CreateGraphics() )
				height = InternalGetContentHeight( g );
			item.UpdateItemHeight();
			tc.Invalidate( false );
		}

		/// <summary>
		/// Opens the cell's inplace editor, if the cell has one, closing any editor open in the
		/// control first.
		/// </summary>
		public	void	StartInplaceEdit()
		{
			TreeControl	tc = item != null ? item.TreeControl : null;
			if ( tc == null )
				return;
			IInplaceEditor	editor = CreateInplaceEditor();
			if ( editor != null )
				tc.RegisterInplaceEdit( this, editor );
		}

		/// <summary>Returns the cell's content as plain text, used when rows are copied.</summary>
		public	virtual	string	ToReadableString()
		{
			return string.Empty;
		}

		#endregion	// Public methods

		#region Internal methods

		internal	int		InternalGetContentHeight( Graphics g )
		{
			return GetContentHeight( g );
		}

		/// <summary>Paints the cell clipped to its bounds.</summary>
		internal	void	InternalPaint( PaintEventArgs e, int x, int y, int width, int height )
		{
			if ( width <= 0 || height <= 0 )
				return;
			Rectangle	bounds = new Rectangle( x, y, width, height );
			Region		oldClip = e.Graphics.Clip;
			try
			{
				e.Graphics.IntersectClip( bounds );
				Paint( e.Graphics, bounds );
			}
			finally
			{
				e.Graphics.Clip = oldClip;
				oldClip.Dispose();
			}
		}

		#endregion	// Internal methods

		#region Overridables

		/// <summary>Returns the height the cell needs.</summary>
		protected	abstract	int		GetContentHeight( Graphics g );

		/// <summary>Paints the cell's content into the given bounds.</summary>
		protected	abstract	void	Paint( Graphics g, Rectangle bounds );

		/// <summary>Returns the editor that edits the cell in place, or null when it is read-only.</summary>
		protected	virtual	IInplaceEditor	CreateInplaceEditor()
		{
			return null;
		}

		/// <summary>Paints the cell's grid background.</summary>
		protected internal	virtual	void	PaintBackground( Graphics g, Brush brush, Rectangle bounds )
		{
			g.FillRectangle( brush, bounds );
		}

		/// <summary>Processes a mouse button press; returns true when handled.</summary>
		protected internal	virtual	bool	OnMouseDown( MouseEventArgs e, int cellX, int cellY )
		{
			return false;
		}

		/// <summary>Processes a mouse button release; returns true when handled.</summary>
		protected internal	virtual	bool	OnMouseUp( MouseEventArgs e, int cellX, int cellY, bool focusedItemChanged )
		{
			return false;
		}

		/// <summary>Processes mouse movement over the cell.</summary>
		protected internal	virtual	void	OnMouseMove( MouseEventArgs e, int cellX, int cellY )
		{}

		/// <summary>Processes the mouse entering the cell.</summary>
		protected internal	virtual	void	OnMouseEnter()
		{}

		/// <summary>Processes the mouse leaving the cell.</summary>
		protected internal	virtual	void	OnMouseLeave()
		{}

		/// <summary>Informs the cell that the control's font has changed.</summary>
		protected internal	virtual	void	OnControlFontChanged( EventArgs e )
		{}

		#endregion	// Overridables
	}
}
