using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

namespace MELMEREN.Windows.Forms
{
	/// <summary>Provides a tree or grid item for a TreeControl object.</summary>
	public class TreeItem
	{
		#region Protected ItemTreeItemCollection class

		/// <summary>Represents a collection of <see cref="TreeItem"/> objects.</summary>
		protected class	ItemTreeItemCollection :
			TreeItem.TreeItemCollection
		{
			readonly	TreeItem	parentItem;

			#region Constructors

			/// <summary>Initializes a new instance of the TreeItemCollection class.</summary>
			public	ItemTreeItemCollection( TreeItem parentItem )
			{
				this.parentItem = parentItem;
			}

			#endregion	// Constructors

			#region Properties & indexers

			/// <summary>Gets a value of the parent TreeControl.</summary>
			protected internal override	TreeControl	ParentControl
			{
				get	{ return parentItem.TreeControl; }
			}

			/// <summary>Gets a value of the parent TreeItem.</summary>
			protected internal override	TreeItem	ParentItem
			{
				get	{ return parentItem; }
			}

			#endregion	// Properties & indexers

			#region Protected methods override

			/// <summary>Performs additional custom processes when clearing the contents of the collection.</summary>
			protected override void	OnClear()
			{
				// Moves focus to the parent item when the focused item lies inside this item's
				// subtree that is being cleared.
				parentItem.UnfocusChildItem( parentItem );
				base.OnClear();
			}

			/// <summary>Fires the EmptinessChanged event.</summary>
			protected override void	OnEmptinessChanged()
			{
				base.OnEmptinessChanged ();

				parentItem.OnHasChildrenChanged( EventArgs.Empty );
			}

			#endregion	// Protected methods overrides
		}

		#endregion	// Protected ItemTreeItemCollection class

		#region Public TreeItemCollection class

		/// <summary>Represents a collection of <see cref="TreeItem"/> objects.</summary>
		public abstract class TreeItemCollection :
			CollectionBase
		{
			int	contentHeight;

			#region Static helper routines

			private	static	void	UnselectItemAndChildren (
				TreeControl tc, TreeItem item )
			{
				if ( tc != null )
					UnselectItemAndChildrenImpl( tc.SelectedItems, item );
			}
			private	static	void	UnselectItemAndChildren (
				TreeControl.SelectionTreeItemCollection selColl, TreeItem item )
			{
				if ( selColl != null )
					UnselectItemAndChildrenImpl( selColl, item );
			}
			/// <summary>
			/// Walks the selection backwards so that RemoveAt does not shift indices still to be
			/// visited. A selected item is removed when the given item is the item itself or one of
			/// its ancestors.
			/// </summary>
			private	static	void	UnselectItemAndChildrenImpl (
				TreeControl.SelectionTreeItemCollection selColl, TreeItem item )
			{
				int	count = selColl.Count;
				while ( count-- > 0 )
				{
					TreeItem	selItem = selColl[ count ];
					for ( TreeItem level = selItem; level != null; level = level.Parent )
					{
						if ( level == item )
						{
							selColl.RemoveAt( count, selItem );
							break;
						}
					}
				}
			}

			#endregion	// Static helper routines

			#region Properties & indexers

			/// <summary>Gets a value of the parent TreeControl.</summary>
			protected internal abstract	TreeControl	ParentControl	{ get; }

			/// <summary>Gets a value of the parent TreeItem.</summary>
			protected internal abstract	TreeItem	ParentItem	{ get; }

			/// <summary>Gets or sets a value of the TreeItem at the specified index.</summary>
		    public TreeItem this [int index]
			{
				get	{ return ( TreeItem ) List[ index ]; }
				set	{ List[ index ] = value; }
			}

			#endregion	// Properties & indexers

			#region Methods

			/// <summary>
			/// Adds the specified item to the collection.
			/// </summary>
			public int Add ( TreeItem item )
			{
				return List.Add( item );
			}

			/// <summary>
			/// Checks if the specified item is already included in the collection.
			/// </summary>
			public bool Contains ( TreeItem item )
			{
				return List.Contains( item );
			}

			/// <summary>
			/// Returns the index of the specified item.
			/// </summary>
			public int IndexOf ( TreeItem item )
			{
				return List.IndexOf( item );
			}

			/// <summary>
			/// Inserts a new item to the item list at the specified index.
			/// </summary>
			public void	Insert ( int index, TreeItem item )
			{
				List.Insert( index, item );
			}

			/// <summary>
			/// Removes the specified item from the collection.
			/// </summary>
			public void Remove ( TreeItem item )
			{
				List.Remove( item );
			}

			/// <summary>
			/// Sorts the item's contents using the specified comparer.
			/// </summary>
			/// <param name="index">Index of the first item to be sorted</param>
			/// <param name="count">Number of the item to be sorted</param>
			/// <param name="comparer">IComparer object to compare item labels</param>
			public void Sort ( int index, int count, IComparer comparer )
			{
				InnerList.Sort( index, count, comparer );
			}

			/// <summary>
			/// Sorts all items in the collection using the specified comparer.
			/// </summary>
			/// <param name="comparer">IComparer object to compare item labels</param>
			public void Sort ( IComparer comparer )
			{
				InnerList.Sort( comparer );
			}

			/// <summary>
			/// Searches for the specified TreeItem using the specified comparer.
			/// </summary>
			public int BinarySearch ( int index, int count, TreeItem item, IComparer comparer )
			{
				return InnerList.BinarySearch( index, count, item, comparer );
			}

			/// <summary>
			/// Searches for the specified TreeItem using the specified comparer.
			/// </summary>
			public int BinarySearch ( TreeItem item, IComparer comparer )
			{
				return InnerList.BinarySearch( item, comparer );
			}

			#endregion	// Methods

			#region Protected methods overrides

			/// <summary>Performs additional custom processes when validating a value.</summary>
			protected override void	OnValidate ( object value )
			{
				if ( ! ( value is TreeItem ) )
					throw new ArgumentOutOfRangeException( "value", "TreeItem expected." );

				base.OnValidate( value );
			}

			/// <summary>Performs additional custom processes before setting a value in the collection.</summary>
			protected override void	OnSet ( int index, object oldValue, object newValue )
			{
				// An item can belong to only one collection at a time; it has to be removed from
				// its old one first.
				if ( ( ( TreeItem ) newValue ).parentCollection != null )
					throw new ArgumentOutOfRangeException( "value", "TreeItem already has a parent." );

				TreeControl	tc = ParentControl;
				if ( tc != null )
				{
					// Any open in-place editor is closed and hover state is reset before the
					// structure changes.
					tc.CloseInplaceEdit( true, true );
					tc.SetHoveringCell( null );
				}

				base.OnSet( index, oldValue, newValue );
			}

			/// <summary>Performs additional custom processes after setting a value in the collection.</summary>
			protected override void	OnSetComplete ( int index, object oldValue, object newValue )
			{
				TreeItem			oldItem = ( TreeItem ) oldValue,
									newItem = ( TreeItem ) newValue;
				TreeControl			tc = oldItem.TreeControl;

				// Focus and selection are cleared through the old item's own TreeControl, read
				// before its parent collection is reset to null; afterwards its TreeControl would
				// be null.
				oldItem.UnfocusChildItem( tc, ParentItem );
				UnselectItemAndChildren( tc, oldItem );
				SetAsParentCollection( oldItem, null );
				SetAsParentCollection( newItem, this );

				base.OnSetComplete( index, oldValue, newValue );

				// While the control is updating, measuring is deferred. Remeasure marks the item
				// and ForceRemeasure2 asks the control to run Measure2 later, so the height is not
				// propagated here.
				if ( ParentControl != null && ParentControl.IsUpdating )
				{
					// delay re-measuring until EndUpdate is called
					newItem.remeasure = true;
					ParentControl.ForceRemeasure2 = true;
				}
				else
				{
					if ( ParentControl != null )
					{
                        using (Graphics g = ParentControl.CreateGraphics())
                        {
                            newItem.MeasureItemHeight(g);
                            newItem.items.Measure(g);
                        }
					}
					else
						newItem.remeasure = true;
					// The difference covers both the row height and the expanded subtree. Example:
					// old 20+0 and new 18+36 add 34 to the ancestors.
					PropagateChildrenHeightChange( this, newItem.itemHeight - oldItem.itemHeight
						+ newItem.ExpandedChildrenHeight - oldItem.ExpandedChildrenHeight );
				}

				ItemsChange( this );
			}

			/// <summary>Performs additional custom processes before inserting a new element into the collection.</summary>
			protected override void	OnInsert ( int index, object value )
			{
				if ( ( ( TreeItem ) value ).parentCollection != null )
					throw new ArgumentOutOfRangeException( "value", "TreeItem already has a parent." );

				TreeControl	tc = ParentControl;
				if ( tc != null )
					tc.CloseInplaceEdit( true, true );

				base.OnInsert( index, value );
			}

			/// <summary>Performs additional custom processes after inserting a new element into the collection.</summary>
			protected override void	OnInsertComplete ( int index, object value )
			{
				TreeItem	item = ( TreeItem ) value;
				SetAsParentCollection( item, this );
				base.OnInsertComplete( index, value );

				if ( ParentControl != null && ParentControl.IsUpdating )
				{
					// delay re-measuring until EndUpdate is called
					item.remeasure = true;
					ParentControl.ForceRemeasure2 = true;
				}
				else
				{
					if ( ParentControl != null )
					{
                        using (Graphics g = ParentControl.CreateGraphics())
                        {
                            item.MeasureItemHeight(g);
                            item.items.Measure(g);
                        }
					}
					else
						item.remeasure = true;
					// A new item adds its row plus any subtree it already shows as expanded.
					PropagateChildrenHeightChange( this, item.itemHeight + item.ExpandedChildrenHeight );
				}

				// A count of 1 right after an insert means the collection has just stopped being
				// empty.
				if ( InnerList.Count == 1 )
					OnEmptinessChanged();

				ItemsChange( this );
			}

			/// <summary>Performs additional custom processes when clearing the contents of the collection.</summary>
			protected override void	OnClear()
			{
				base.OnClear();

				TreeControl	tc = ParentControl;
				if ( tc != null )
				{
					tc.CloseInplaceEdit( true, true );
					tc.SetHoveringCell( null );
				}

				TreeControl.SelectionTreeItemCollection
							selColl = tc != null ? tc.SelectedItems : null;
				// This runs before the list is emptied, so InnerList still holds the items being
				// cleared and each one can be unselected and detached.
				foreach ( TreeItem item in InnerList )
				{
					UnselectItemAndChildren( selColl, item );
					SetAsParentCollection( item, null );
				}
			}

			/// <summary>Performs additional custom processes after clearing the contents of the collection.</summary>
			protected override void	OnClearComplete()
			{
				base.OnClearComplete();

				// After clearing, the whole previous content height is subtracted from this
				// collection and its expanded ancestors.
				PropagateChildrenHeightChange( this, - contentHeight );
				OnEmptinessChanged();

				ItemsChange( this );
			}

			/// <summary>Performs additional custom processes when removing a value from the collection.</summary>
			protected override void	OnRemove ( int index, object value )
			{
				base.OnRemove( index, value );

				TreeControl	tc = ParentControl;
				if ( tc != null )
				{
					tc.CloseInplaceEdit( true, true );
					tc.SetHoveringCell( null );
				}
			}

			/// <summary>Performs additional custom processes after removing a value from the collection.</summary>
			protected override void	OnRemoveComplete ( int index, object value )
			{
				TreeItem	item = ( TreeItem ) value;

				TreeControl	tc = item.TreeControl;
				item.UnfocusChildItem( tc, ParentItem );
				UnselectItemAndChildren( tc, item );
				SetAsParentCollection( item, null );

				base.OnRemoveComplete( index, value );

				PropagateChildrenHeightChange( this, - ( item.itemHeight + item.ExpandedChildrenHeight ) );
				// A count of 0 after a removal means the collection has just become empty.
				if ( InnerList.Count == 0 )
					OnEmptinessChanged();

				ItemsChange( this );
			}

			/// <summary>
			/// ParentChanged fires only when the resulting parent item actually differs. Moving
			/// between two collections that share a parent item raises nothing.
			/// </summary>
			private	static	void	SetAsParentCollection ( TreeItem forItem, TreeItemCollection collection )
			{
				TreeItem	oldParent = forItem.Parent;

				forItem.parentCollection = collection;
				if ( forItem.Parent != oldParent )
					forItem.OnParentChanged( EventArgs.Empty );
			}

			/// <summary>Measures its own height and all subitems recursively.</summary>
			internal void	Measure ( Graphics g )
			{
				int	maxContentHeight = 0;
				foreach ( TreeItem item in this )
				{
					item.MeasureItemHeight( g );
					item.items.Measure( g );
					maxContentHeight += item.itemHeight;
					if (item.expanded)
						maxContentHeight += item.items.contentHeight;
				}
				SetContentHeight( maxContentHeight );
			}

			/// <summary>Measures its own height and all subitems recursively if needed.</summary>
			internal void	Measure2 ( Graphics g )
			{
				// Unlike Measure, only items marked remeasure are measured again. Content heights
				// are still summed for every level that has children.
				int	maxContentHeight = 0;
				foreach ( TreeItem item in this )
				{
					if (item.remeasure)
					{
						item.MeasureItemHeight( g );
						item.remeasure = false;
					}
					if (item.items.Count != 0)
						item.items.Measure2( g );
					maxContentHeight += item.itemHeight;
					if ( item.expanded )
						maxContentHeight += item.items.contentHeight;
				}
				SetContentHeight( maxContentHeight );
			}

			/// <summary>
			/// Raises ItemsChanged on this collection and on every collection above it, up to the
			/// root collection, which has no parent item.
			/// </summary>
			private	static	void	ItemsChange( TreeItemCollection coll )
			{
				while ( coll != null )
				{
					TreeItem	parent = coll.ParentItem;
					coll.OnItemsChanged( parent );
					if ( parent == null )
						break;
					coll = parent.parentCollection;
				}
			}

			/// <summary>Fires the ContentHeightChanged event.</summary>
			protected virtual void OnContentHeightChanged ()
			{}

			/// <summary>Fires the ItemsChanged event.</summary>
			protected virtual void OnItemsChanged ( TreeItem parentItem )
			{}

			/// <summary>Fires the EmptinessChanged event.</summary>
			protected virtual void OnEmptinessChanged ()
			{}

			/// <summary>Gets a value which indicates the total content height (including subitems and unexpanded ones).</summary>
			protected internal int	ContentHeight	{ get { return contentHeight; } }

			/// <summary>
			/// The event fires only when the value actually changes.
			/// </summary>
			internal void	SetContentHeight( int value )
			{
				if ( value != contentHeight )
				{
					contentHeight = value;
					OnContentHeightChanged();
				}
			}
			#endregion // Protected methods overrides
		}
		#endregion	// Public TreeItemCollection class

		#region Private members

		TreeItemCollection	parentCollection;
		TreeItemCollection	items;
		TreeCell.TreeCellCollection
							cells;

		bool				itemVisible = true,
							expanded,
							tightIndent;

		int					indent,
							itemHeight;

		internal	bool	remeasure, forceRemeasure;
		#endregion	// Private members

		#region Constructors

		/// <overloads>Initializes a new instance of the TreeItem class.</overloads>
		/// <summary>Initializes a new instance of the TreeItem class with specified indent width.</summary>
		public	TreeItem( int indent )
		{
			items = new ItemTreeItemCollection( this );
			cells = new TreeCell.TreeCellCollection( this );
            this.indent = indent;
		}

		/// <summary>Initializes a new instance of the TreeItem class with default indent width (0).</summary>
		public	TreeItem() : this( 0 )
		{}

		#endregion	// Constructors

		#region Properties & indexers

		/// <summary>Gets a collection of TreeItem objects representing the subitems of this TreeItem object.</summary>
		public	TreeItemCollection	Items	{ get { return items; } }

		/// <summary>Gets a collection of TreeCell objects.</summary>
		public	TreeCell.TreeCellCollection	Cells	{ get { return cells; } }

		/// <summary>Expands all of the subitems.</summary>
		public	void ExpandAll()
		{
			Expanded = true;

			if ( HasChildren )
				TreeControl.ExpandAll( items );
		}

		/// <summary>Collapses all of the subitems.</summary>
		public	void CollapseAll()
		{
			Expanded = false;

			if ( HasChildren )
				TreeControl.CollapseAll( items );
		}

		/// <summary>Gets the nesting depth of this TreeItem object.</summary>
		public int Level
		{
			get
			{
				int		level = 0;
				TreeItem	item = Parent;
				while ( item != null )
				{
					item = item.Parent;
					++level;
				}
				return level;
			}
		}

		/// <summary>Gets the parent TreeItem.</summary>
		public	TreeItem	Parent
		{
			get
			{
				return ( parentCollection != null ? parentCollection.ParentItem : null );
			}
		}

		/// <summary>Gets the TreeControl.</summary>
		public	TreeControl	TreeControl
		{
			get
			{
				return ( parentCollection != null ? parentCollection.ParentControl : null );
			}
		}

		/// <summary>Gets the relative position of this TreeItem.</summary>
		public	int	Index
		{
			get
			{
				return ( parentCollection != null ? parentCollection.IndexOf( this ) : -1 );
			}
		}

		/// <summary>Gets the TreeItem previous to this visible to user.</summary>
		public	TreeItem	PrevVisible
		{
			get
			{
				int	itemIndex = Index;
				TreeItem	item;

				// The first child's previous visible item is its parent; hidden parents are
				// skipped by asking them in turn.
				if ( itemIndex <= 0 )
				{
					item = Parent;
					while ( item != null && ! item.ItemVisible )
						item = item.PrevVisible;
					return item;
				}
				item = parentCollection[ itemIndex - 1 ];
				// Descends to the last, deepest visible descendant of the previous sibling, since
				// that is the row shown just above this item.
				while ( item != null && item.expanded && item.items.Count > 0
								&& item.ItemVisible )
				{
					item = item.items[ item.items.Count - 1 ];
				}
				while ( item != null && ! item.ItemVisible )
					item = item.PrevVisible;
				return item;
			}
		}

		/// <summary>Gets the TreeItem next to this visible to user.</summary>
		public	TreeItem	NextVisible
		{
			get
			{
				TreeItem	item = this;

				// An expanded item's next row is its first child.
				if ( expanded && items.Count > 0 )
				{
					// return direct descendant, if any
					item = items[ 0 ];
					while ( item != null && ! item.ItemVisible )
						item = item.NextVisible;
					return item;
				}

				TreeItemCollection	coll = parentCollection;

				while ( coll != null )
				{
					// if not last in parent's collection
					int parentIndex = item.Index;
					// When this item is not the last one in its collection, the next sibling is
					// the answer; otherwise the climb goes up a level.
					if ( parentIndex < coll.Count - 1 )
					{
						// return next in parent's collection
						item = coll[ parentIndex + 1 ];
						while ( item != null && ! item.ItemVisible )
							item = item.NextVisible;
						return item;
					}

					// else try parent's parent's collection,
					// even if this is actually parent's descendant (!)
					// which can occur when showing only a part of the tree,
					// as here we're only looking for the next *visible* item
					item = coll.ParentItem;
					if ( item == null )
						break;

					coll = item.parentCollection;
				}

				return null;
			}
		}

		/// <summary>Gets the previous item in the same level as this TreeItem.</summary>
		public TreeItem	PrevSameLevelItem
		{
			get
			{
				TreeItem	item = this;
				TreeItemCollection	coll = parentCollection;
				int	level = 0;

				while ( coll != null )
				{
					// level counts how far up the climb has gone. The search then descends the
					// same number of levels within the earlier siblings, so the result stays at
					// this item's depth.
					TreeItem	sameLevelItem = GetPrevItemAtLevel( coll, item.Index, level );
					while ( sameLevelItem != null && ! sameLevelItem.ItemVisible )
						sameLevelItem = sameLevelItem.PrevSameLevelItem;
					if ( sameLevelItem != null )
						return sameLevelItem;
					else
					{
						level++;
						item = coll.ParentItem;
						coll = ( item != null ? item.parentCollection : null );
					}
				}

				return null;
			}
		}

		/// <summary>Gets the next item in the same level as this TreeItem.</summary>
		public TreeItem	NextSameLevelItem
		{
			get
			{
				TreeItem	item = this;
				TreeItemCollection	coll = parentCollection;
				int	level = 0;

				while ( coll != null )
				{
					TreeItem	sameLevelItem = GetNextItemAtLevel( coll, item.Index, level );
					while ( sameLevelItem != null && ! sameLevelItem.ItemVisible )
						sameLevelItem = sameLevelItem.NextSameLevelItem;
					if ( sameLevelItem != null )
						return sameLevelItem;
					else
					{
						level++;
						item = coll.ParentItem;
						coll = ( item != null ? item.parentCollection : null );
					}
				}

				return null;
			}
		}

		/// <summary>Gets or sets a value which indicates whether this item is expanded.</summary>
		public	bool	Expanded
		{
			// A hidden item always reports itself as collapsed, even if the expanded field is
			// still set.
			get	{ return itemVisible && expanded; }
			set
			{
				// Hidden items can't change their expanded state. Collapsing first moves focus
				// away from any focused descendant, then removes or adds the children's height
				// above.
				if ( itemVisible && value != expanded )
				{
					UnfocusChildItem( this );
					expanded = value;
					PropagateChildrenHeightChange( parentCollection,
						expanded ? items.ContentHeight : - items.ContentHeight );
					OnExpandedChanged( EventArgs.Empty );

					TreeControl tc = TreeControl;
					if ( tc != null )
						tc.OnItemExpandedChanged( this );
				}
			}
		}

		/// <summary>Gets or sets a value which indicates whether no indent is given to the first cell.</summary>
		public	bool	TightIndent
		{
			get	{ return tightIndent; }
			set
			{
				if ( value != tightIndent )
				{
					tightIndent = value;
					OnTightIndentChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>Gets or sets an indent width of this item.</summary>
		public	int	Indent
		{
			get	{ return indent; }
			set
			{
				if ( value != indent )
				{
					indent = value;
					OnIndentChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>Gets or sets a value which indicates whether this TreeItem object is selected.</summary>
		public	bool	IsSelected
		{
			get
			{
				TreeControl tc = TreeControl;
				return tc == null ? false : tc.SelectedItems.Contains( this );
			}
			set
			{
				TreeControl tc = TreeControl;
				if ( itemVisible && tc != null )
				{
					if ( value )
						tc.SelectedItems.Add( this );
					else
						tc.SelectedItems.Remove( this );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value which indicates whether this TreeItem
		/// is focused (only one TreeItem object in TreeControl can be focused).
		/// </summary>
		public	bool	IsFocused
		{
			get
			{
				TreeControl tc = TreeControl;
				return tc == null ? false : ( this == tc.FocusedItem );
			}
			set
			{
				TreeControl tc = TreeControl;
				if ( itemVisible && tc != null )
				{
					if ( value )
						tc.FocusedItem = this;
					else if ( tc.FocusedItem == this )
						tc.FocusedItem = null;
				}
			}
		}

		/// <summary>
		/// Gets a value which indicates whether this TreeItem
		/// is highlighted (only one TreeItem object in TreeControl can be highlighted).
		/// </summary>
		public	bool	IsHighlighted
		{
			get
			{
				TreeControl tc = TreeControl;
				return tc == null ? false : ( this == tc.highlightedItem );
			}
		}

		/// <summary>Gets a value indicating whether this TreeItem has child TreeItems.</summary>
		public	virtual bool HasChildren
		{
			get { return items.Count > 0; }
		}

		/// <summary>Gets the total height of expanded children items (0 when item is collapsed).</summary>
		public	int	ExpandedChildrenHeight
		{
			get
			{
				// Hidden or collapsed items contribute no child height.
				if ( ! itemVisible )
					return 0;
				if ( ! expanded )
					return 0;
				return items.ContentHeight;
			}
		}

		/// <summary>Gets or sets a value which indicates whether this item is visible.</summary>
		public	bool	ItemVisible
		{
			get
			{
				return itemVisible;
			}

			set
			{
				// ignore if value has not changed
				if ( value == itemVisible )
					return;

				// collapse if not visible
				if ( ! value )
				{
					// disable & restore itemVisible to allow Expanded and Invalidate work
					itemVisible = true;
					Expanded = false;
				}
				itemVisible = value;

				// remeasure
				remeasure = true;
				if ( TreeControl != null )
					TreeControl.ForceRemeasure2 = true;
			}
		}

		/// <summary>Gets a value which indicates whether this item is really visible (all
		/// parents are expanded as weel).</summary>
		public	bool	Visible
		{
			get
			{
				if ( ! itemVisible )
					return false;
				TreeItemCollection	coll = parentCollection;
				while ( coll != null )
				{
					TreeItem	parentItem = coll.ParentItem;
					if ( parentItem == null )
						break;
					if ( ! parentItem.expanded )
						return false;
					coll = parentItem.parentCollection;
				}
				return true;
			}
		}

		#endregion	// Properties & indexers

		#region Protected methods

		/// <summary>Checks if mnemonics characters match with the start of this TreeItem's label.</summary>
		/// <summary>That's the standard Windows way of quick tree navigation.</summary>
		protected bool ProcessValidateMnemonics( string mnemonics, string itemText )
		{
			if ( ! itemVisible )
				return false;

			// performance boost
			if ( itemText == null || mnemonics == null
				|| mnemonics.Length > itemText.Length )
			{
				return false;
			}

			// Case-insensitive comparison of only the first mnemonics.Length characters, so it
			// tests for a prefix.
			return itemVisible && 0 == string.Compare( itemText, 0, mnemonics, 0,
				mnemonics.Length, true );
		}

		/// <summary>Checks if mnemonics characters match with the start of this TreeItem's label.</summary>
		protected internal virtual bool ValidateMnemonics( string mnemonics )
		{
			return false;
		}

		#endregion // Protected methods

		#region Public methods

		/// <summary>
		/// Forces repainting of the TreeItem.
		/// </summary>
		public void Invalidate ()
		{
			int			thisY, indent;

			TreeControl tc = TreeControl;
			if ( tc == null || ! itemVisible )
				return;

			Point point = tc.AutoScrollPosition;
			thisY = point.Y;
			indent = tc.AutoScrollPosition.X + TreeControl.RootIndent
						+ TreeControl.LeftMargin;
			// Only invalidates when the item's Y can be resolved under the control's root items,
			// which means every ancestor is expanded.
			if ( GetItemY( tc.Items, ref indent, ref thisY ) )
				tc.Invalidate( new Rectangle( 0, thisY + tc.AutoScrollClientRectangle.Top,
												tc.ClientSize.Width, itemHeight ) );
		}

		/// <summary>
		/// Raises the event requiring this item's child items.
		/// </summary>
		public	virtual	void ChildrenNeeded()
		{}

		#endregion	// Public methods

		#region Event processing 'On' methods for derived classes

		/// <summary> Fires the <see cref="Items.HasChildrenChanged"/> event. </summary>
		protected	virtual void OnHasChildrenChanged ( EventArgs e )
		{
			Invalidate();
		}

		/// <summary> Fires the ParentChanged event. </summary>
		protected virtual void OnParentChanged(EventArgs e)
		{}

		/// <summary> Fires the ExpandedChanged event. </summary>
		protected virtual void OnExpandedChanged ( EventArgs e )
		{}

		/// <summary>Fires the TightIndentChanged event.</summary>
		protected virtual void OnTightIndentChanged(EventArgs e)
		{
			if ( Visible && TreeControl != null )
				TreeControl.Invalidate ();
		}

		/// <summary> Fires the IndentChanged event. </summary>
		protected virtual void OnIndentChanged(EventArgs e)
		{
			if ( Visible && TreeControl != null )
				TreeControl.Invalidate();
		}

		/// <summary>Processes mouse entering the client area.</summary>
		protected internal virtual void	OnMouseEnter()
		{}

		/// <summary>
		/// Processes the mouse button down when cursor is over this TreeItem.
		/// Returns true if mouse has been handled.
		/// </summary>
		protected internal virtual bool	OnMouseDown ( MouseEventArgs e )
		{
			return	false;
		}

		/// <summary>
		/// Processes the mouse button up when cursor is over this TreeItem.
		/// </summary>
		protected internal	virtual	bool	OnMouseUp ( MouseEventArgs e, bool focusedItemChanged )
		{
			return	false;
		}

		/// <summary>
		/// Processes the mouse move when cursor is over this TreeItem.
		/// True if mouse has been handled.
		/// </summary>
		protected internal	virtual	bool	OnMouseMove ( MouseEventArgs e )
		{
			return	false;
		}

		/// <summary>Processes mouse leaving the client area.</summary>
		protected internal virtual void	OnMouseLeave()
		{}

		/// <summary>Initiates inplace editing if F2 is pressed and this item contains an editable TreeCell.</summary>
		protected internal	virtual void OnKeyDown(KeyEventArgs e)
		{
			if ( e.KeyData != Keys.F2 )
				return;

			TreeControl	tc = TreeControl;

			// Editing starts on the first cell only when no editor is open. The key counts as
			// handled only if an editor actually opened.
			if ( tc != null && tc.inplaceEditor == null && cells.Count > 0 )
			{
				cells[ 0 ].StartInplaceEdit();
				e.Handled = tc.inplaceEditor != null;
			}
		}

		/// <summary>Processes the KeyPress events.</summary>
		protected internal	virtual void	OnKeyPress ( KeyPressEventArgs e )
		{}

		#endregion	// Event processing 'On' methods for derived classes

		#region Implementation

		/// <summary>Forces re-measuring the item.</summary>
		protected	void	Measure()
		{
			TreeControl tc = TreeControl;
			// Measuring needs a created, undisposed window handle in order to get a Graphics
			// object.
			if ( tc == null || ! tc.IsHandleCreated || tc.IsDisposed )
				return;
			using ( Graphics g = tc.CreateGraphics() )
				Measure( g );
		}

		/// <summary>Forces re-measuring the item.</summary>
		protected void Measure( Graphics g )
		{
			// A hidden item is given height 0, and the difference still propagates to its
			// ancestors.
			int		oldHeight = itemHeight;
			if ( itemVisible )
				MeasureItemHeight( g );
			else
				itemHeight = 0;
			PropagateChildrenHeightChange( parentCollection, itemHeight - oldHeight );
		}

		/// <summary>Does the selection background paint.</summary>
		protected	internal	virtual void PaintSelectionBackground( Graphics g, Rectangle rect, TreeControl treeCtl )
		{
			if ( treeCtl.Focused || treeCtl.AlwaysFocusSelection )
				g.FillRectangle( treeCtl.SelectionBrush, rect );
			else if ( ! treeCtl.HideSelection )
				g.FillRectangle( treeCtl.InactiveSelectionBrush, rect );
		}

		/// <summary>Does the hightlight background paint.</summary>
		protected	internal	virtual void PaintHighlightBackground( Graphics g, Rectangle rect, TreeControl treeCtl )
		{
			// Highlighting needs hover highlighting turned on and a visible color, and follows the
			// same focus and HideSelection rules as selection.
			if ( treeCtl.HighlightHoverItem && treeCtl.HighlightColor != Color.Transparent )
				if ( treeCtl.Focused || treeCtl.AlwaysFocusSelection || ! treeCtl.HideSelection )
					g.FillRectangle( treeCtl.HighlightBrush, rect );
		}

		/// <summary>Does the selection cue paint.</summary>
		protected internal	virtual void PaintSelectionCue( Graphics g, Rectangle rect, TreeControl treeCtl )
		{
			if ( treeCtl.ShowSelectionCue && treeCtl.Focused )
			{
				Color	c;
				// Selected items draw the cue in the selection color and others in light gray; a
				// transparent color draws nothing.
				if ( treeCtl.SelectedItems.Contains( this ) )
					c = treeCtl.SelectionColor;
				else
					c = Color.LightGray;
				if ( c != Color.Transparent )
					ControlPaint.DrawFocusRectangle( g, rect, c, c );
			}
		}

		/// <summary>Informs cells and items about chane of the control's font.</summary>
		protected internal	virtual	void	OnControlFontChanged ( EventArgs e )
		{
			foreach ( TreeCell cell in cells )
				cell.OnControlFontChanged( e );
			foreach ( TreeItem item in items )
				item.OnControlFontChanged( e );
		}

		internal	void	UpdateItemHeight()
		{
			int		height = 0;
			if ( itemVisible )
			{
				foreach ( TreeCell cell in cells )
					if ( cell.height > height )
						height = cell.height;
			}
			// The difference is propagated before itemHeight is overwritten, because it is
			// computed from the old value.
			PropagateChildrenHeightChange( parentCollection, height - itemHeight );
			itemHeight = height;
		}

		/// <summary>Gets the value which indicates this item's height including its cells .</summary>
		public	int	ItemHeight	{ get { return itemHeight; } }

		/// <summary>
		/// Walks from this item up to the given collection, adding the heights of the preceding
		/// siblings at each level plus each expanded parent's own row, and adding each parent's
		/// indent. It returns false when a parent is collapsed or the given collection is never
		/// reached, and then currentY is not meaningful.
		/// </summary>
		internal	bool	GetItemY( TreeItemCollection items, ref int indent, ref int currentY )
		{
			TreeItemCollection
						coll = parentCollection;
			TreeItem	child = this;
			while ( coll != null )
			{
				// skip preceding items
				for ( int index = 0; index < coll.Count; index++ )
				{
					TreeItem	item = coll[ index ];
					if ( item == child )
						break;
					// A sibling takes up its own row plus its expanded subtree. Example: a sibling
					// 18 high with 2 expanded children of 18 each adds 54.
					currentY += item.itemHeight + item.ExpandedChildrenHeight;
				}

				// remember our indent
				if ( coll == items )
					return true;
				TreeItem	parent = coll.ParentItem;
				child = parent;
				// A collapsed ancestor means this row is not laid out, so no Y position can be
				// given.
				if ( parent == null || ! child.expanded )
					break;
				currentY += child.itemHeight;
				indent += child.Indent;
				// Items without a tight indent also get the control's minimal indent added on top
				// of their own indent.
				if ( ! child.tightIndent )
					indent +=  TreeControl.NormalMinimalIndent;

				// one level up
				coll = child.parentCollection;
			}
			return false;
		}

		private	void	MeasureItemHeight( Graphics g )
		{
			int		height = 0;
			if ( itemVisible )
			{
				// Each cell's measured height is stored on the cell, and the row takes the tallest
				// one.
				foreach ( TreeCell cell in cells )
					if ( ( cell.height = cell.InternalGetContentHeight(g) ) > height )
						height = cell.height;
			}
			itemHeight = height;
		}

		/// <summary>
		/// Adds diff to this collection's content height, then climbs through the ancestors. It
		/// stops at the first collapsed parent, because a collapsed item's children add nothing to
		/// the heights above it. Example: a child grows by 5 in collection A under expanded item P
		/// in collection B, so A and B each gain 5; if P is collapsed, only A gains 5.
		/// </summary>
		private	static	void	PropagateChildrenHeightChange( TreeItemCollection coll, int diff )
		{
			while ( coll != null )
			{
				coll.SetContentHeight( coll.ContentHeight + diff );
				TreeItem	item = coll.ParentItem;
				if ( item == null )
					break;
				if ( ! item.expanded )
					break;
				coll = item.parentCollection;
			}
		}

		private	void	UnfocusChildItem( TreeItem defaultItem )
		{
			UnfocusChildItem( TreeControl, defaultItem );
		}
		/// <summary>
		/// Focus moves to defaultItem only when the focused item is this item or lies beneath it.
		/// </summary>
		private	void	UnfocusChildItem( TreeControl tc, TreeItem defaultItem )
		{
			// find out if this item has focused parent items
			if ( tc != null )
			{
                for (TreeItem level = tc.FocusedItem; level != null; level = level.Parent)
				{
					if ( level == this )
					{
						// unfocus focused subitem
						tc.FocusedItem = defaultItem;
						break;
					}
				}
			}
		}

		private	static	TreeItem	GetPrevItemAtLevel( TreeItemCollection coll, int fromIndex, int level )
		{
			--fromIndex;
			if ( level == 0 )
			{
				if ( fromIndex >= 0 )
					return coll[ fromIndex ];
			}
			else
			{
				for ( int index = fromIndex; index >= 0; index-- )
				{
					TreeItem	item = coll[ index ];
					// Passing Count makes the search start at the last child after the decrement.
					item = GetPrevItemAtLevel( item.items, item.items.Count, level - 1 );
					if ( item != null )
						return item;
				}
			}
			return null;
		}

		private	static	TreeItem	GetNextItemAtLevel( TreeItemCollection coll, int fromIndex, int level )
		{
			++fromIndex;
			if ( level == 0 )
			{
				if ( fromIndex < coll.Count )
					return coll[ fromIndex ];
			}
			else
			{
				for ( int index = fromIndex; index < coll.Count; index++ )
				{
					TreeItem	item = coll[ index ];
					// Passing -1 makes the search start at index 0 after the increment.
					item = GetNextItemAtLevel( item.items, -1, level - 1 );
					if ( item != null )
						return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the parent items collection.
		/// </summary>
		public TreeItemCollection ParentItems { get { return parentCollection; } }
		#endregion	// Implementation
	}
}
