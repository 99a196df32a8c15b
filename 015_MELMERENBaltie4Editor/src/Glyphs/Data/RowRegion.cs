/*
 * Models a tree of regions laid over the editor's rows, where each row, a GlyphCollection in
 * CodeLoaderInfo.RowCollection, points back at the region that owns it. A region's block is the
 * run of consecutive rows, starting at its start row, that share one owner. A region without rows
 * of its own can take its first child's start row, and SetStartRow and AssignParentRegion pass
 * such changes up the parent chain. The class also handles row insertion, end-of-line lookup,
 * search and disposal.
 */
using System;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	public abstract class RowRegion : DisposableObject
	{
		/// <summary>
		/// Placeholder region with no loader info, start row, owner or sync object; RemoveAllGlyphs
		/// does nothing.
		/// </summary>
		public class NullRowRegion : RowRegion
		{
			public NullRowRegion () : base ( null , null , null , null )
			{

			}

			#region Internal Methods (1) 

			internal override void RemoveAllGlyphs ()
			{
			}

			#endregion Internal Methods 
		}

		private readonly object owner;
		private RowRegionCollection childRegions;
		private RowRegion parentRegion;
		/// <summary>
		/// One shared instance is returned for every row lacking an end-of-line glyph and is
		/// rebound on each call. A virtual glyph returned earlier therefore no longer refers to its
		/// earlier row.
		/// </summary>
		private readonly VirtualEndOfLineGlyph virtualGlyph = new VirtualEndOfLineGlyph () ;

		private GlyphCollection startRow;
		protected readonly SyncBoolObject sync;
		protected readonly BaltieEditorCodeLoaderInfo CodeLoaderInfo;

		protected internal bool HasRows
		{
			get
			{
				// A start row owned by another region, such as a child's row, does not count as
				// this region's rows.
				if(StartRow == null || StartRow.RowRegion != this)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		}

		/// <summary>
		/// Counts how many rows directly above rowId belong to the same region as value's row.
		/// Example: if rows 3 to 5 share a region and rowId is 5, rows 4 and 3 match and row 2 does
		/// not, so the result is 2.
		/// </summary>
		protected internal int GetRealRow ( Glyph value , int rowId )
		{
			int ret = 0 ;
			for (int k = rowId - 1 ; k >= 0; k--)
			{
				if(CodeLoaderInfo.RowCollection[k].RowRegion != value.GlyphCollection.RowRegion)
				{
					break;
				}
				ret++ ;
			}

			return ret ;
		}
		public virtual object GetResponsibleObjectFor ( Glyph glyph )
		{
			if(glyph == null)
			{
				throw new ArgumentNullException ( "glyph" ) ;
			}

			return glyph.IconCommand ;
		}

		/// <summary>
		/// Indicates whether the region has child Regions.
		/// </summary>
		public bool HasChildRegions
		{
			get
			{
				return childRegions != null && childRegions.Count > 0 ;
			}
		}

		/// <summary>
		/// Gets the parent RowREgion
		/// </summary>
		public RowRegion ParentRegion
		{
			get
			{
				return parentRegion ;
			}
		}

		protected void AssignGlyphCollection ( GlyphCollection collection )
		{
			collection.InternalSetRowRegion ( this ) ;
		}

		internal void AssignParentRegion ( RowRegion parentRegion )
		{
			// If the old parent has no own rows and this is its first child, the parent's start
			// row moves to the next child's start row, or to null when no child follows, before
			// the link changes.
			if(this.parentRegion != null && !this.parentRegion.HasRows)
			{
				int index = this.parentRegion.childRegions.IndexOf ( this ) ;
				if(index == 0)
				{
					if(index + 1 < this.parentRegion.childRegions.Count)
					{
						this.parentRegion.SetStartRow ( this.parentRegion.childRegions[index + 1].startRow ) ;
					}
					else
					{
						this.parentRegion.SetStartRow ( null ) ;
					}
				}
			}

			this.parentRegion = parentRegion ;
			return ;
		}

		public virtual bool ShowToggleMarker
		{
			get
			{
				return true ;
			}
		}

		public bool Collapsed
		{
			get
			{
				return false ;
			}
		}

		/// <summary>
		/// Gets or sets the region childs.
		/// </summary>
		public RowRegionCollection ChildRegions
		{
			get
			{
				if(childRegions == null)
				{
					childRegions = new RowRegionCollection ( this ) ;
				}
				return childRegions ;
			}
		}

		public object Owner
		{
			get
			{
				return owner ;
			}
		}

		public RowRegion ( BaltieEditorCodeLoaderInfo codeLoaderInfo , GlyphCollection startRow , object owner , SyncBoolObject sync )
		{
			if(startRow != null)
			{
				AssignGlyphCollection ( startRow ) ;
			}
			this.startRow = startRow ;
			this.CodeLoaderInfo = codeLoaderInfo ;
			this.owner = owner ;
			this.sync = sync ;
		}

		public Glyph GetVirtualEndOfBlockGlyph ()
		{
			bool isVirtual ;
			return GetVirtualEndOfBlockGlyph ( out isVirtual ) ;
		}

		/// <summary>
		/// Applies the end-of-line lookup to the last row of the block; with no start row it
		/// returns null and sets isVirtual to false.
		/// </summary>
		public Glyph GetVirtualEndOfBlockGlyph ( out bool isVirtual )
		{
			GlyphCollection col = LastGlyphCollection ;

			if(col != null)
			{
				return GetVirtualEndOfLineGlyph ( col , out isVirtual ) ;
			}
			else
			{
				isVirtual = false ;
				return null ;
			}

		}

		public Glyph GetVirtualEndOfLineGlyph ( GlyphCollection rowToCheck )
		{
			bool isVirtual ;
			return GetVirtualEndOfLineGlyph ( rowToCheck , out isVirtual ) ;
		}


		public virtual Glyph GetVirtualEndOfLineGlyph ( GlyphCollection rowToCheck , out bool isVirtual )
		{
			if(rowToCheck == null)
			{
				throw new ArgumentNullException ( "rowToCheck" ) ;
			}
			
			// Only a trailing EndOfLineGlyph counts as a real line end; otherwise the shared
			// virtual glyph is bound to this row and returned.
			if(rowToCheck.Count == 0 || !(rowToCheck[rowToCheck.Count - 1] is EndOfLineGlyph))
			{
				isVirtual = true ;

				virtualGlyph.SetEditorInfo ( CodeLoaderInfo.BaltieEditorControl , rowToCheck ) ;
				return virtualGlyph ;
			}
			else
			{
				isVirtual = false ;

				return rowToCheck[rowToCheck.Count - 1] ;
			}
		}
	
		public GlyphCollection StartRow
		{
			get
			{
				return startRow ;
			}
			set
			{
				// Unlike SetStartRow, this setter neither marks the row as owned nor notifies the
				// parent.
				startRow = value ;
			}
		}

		public virtual void RemoveGlyphCommand ( Glyph glyph )
		{
			glyph.GlyphCollection.RowRegion.RemoveGlyphCommand ( glyph ) ;
		}

		public virtual void AddGlyphCommand ( Glyph glyph )
		{
			glyph.GlyphCollection.RowRegion.AddGlyphCommand ( glyph ) ;
		}

		internal virtual void RemoveAllGlyphs ()
		{
			if(childRegions != null)
			{
				foreach ( RowRegion region in childRegions )
				{
					region.RemoveAllGlyphs () ;
				} 
			}
		}

		public void Collapse ()
		{
		}

		public void Expand ()
		{
		}

		public void ExpandAll ()
		{
		}

		/// <summary>
		/// Adds a row right after the last row of the block, or creates the first row when the
		/// region has none of its own.
		/// </summary>
		public GlyphCollection AddNextLastGlyphCollection ()
		{
			if(HasRows)
			{
				return CodeLoaderInfo.BaltieEditorControl.AddNewRow ( LastGlyphCollection.Row + 1 , false , false ) ;
			}
			else
			{
				return AddFirstLine () ;
			}
		}


		protected GlyphCollection AddNewLine ()
		{
			return CodeLoaderInfo.BaltieEditorControl.AddNewRow ( CodeLoaderInfo.RowCollection.Count , false , false ) ;
		}

		protected GlyphCollection AddNewLine ( int atRow )
		{
			return CodeLoaderInfo.BaltieEditorControl.AddNewRow ( atRow , false , false ) ;
		}

		protected internal GlyphCollection AddFirstLine ()
		{
			if(!HasRows) // first time called
			{
				GlyphCollection col = StartRow ;					
				// A child region places its first row after the block of the previous sibling, or
				// after the parent's block for a first child.
				if(ParentRegion != null)
				{
					RowRegion parentRegion = ParentRegion ;
					int thisIndex = parentRegion.ChildRegions.IndexOf ( this ) ;

					RowRegion prev = parentRegion;
					if(thisIndex > 0)
					{
						prev = parentRegion.ChildRegions[thisIndex - 1] ;
					}
					if(prev.HasRows)
					{
						int prevRow = prev.LastGlyphCollection.Row ;
						col = AddNewLine ( prevRow + 1 ) ;
					}
					else
					{
						GlyphCollection prevCollection = prev.LastGlyphCollection ;
						if(prevCollection == null)
						{
							col = StartRow != null ? AddNewLine ( StartRow.Row ) : null ;
						}
						else if(prevCollection.RowRegion != prev
							|| prevCollection.RowRegion.IsParent ( prev ))
						{
							// The previous region's last row belongs to another region, so the new
							// row is inserted at that row's index, ahead of it.
							col = AddNewLine ( prevCollection.Row ) ;						
						}
						else
						{
							col = AddNewLine ( prevCollection.Row + 1 ) ;						
						}
					}
				}
				else
				{
					// A root region without rows gets a new row at the very top.
					col = new GlyphCollection () ;

					CodeLoaderInfo.RowCollection.Insert ( 0 , col ) ;

				}

				// create a new row if no row was found
				if(col == null)
				{
					col = AddNewLine () ;
				}

				StartRow = col ;
				AssignGlyphCollection ( col );
				return col;
			}
			else
			{
				// A region that already has rows gets a new row inserted before its current start
				// row, and that row becomes the new start row.
				GlyphCollection col = new GlyphCollection () ;
				CodeLoaderInfo.RowCollection.Insert ( StartRow.Row , col ) ;
				StartRow = col ;
				AssignGlyphCollection ( col ) ;
				return col ;
			}
		}

		#region IDisposable Members

		protected override void Dispose(bool disposing)
		{
			try
			{
				// Child regions are disposed recursively and the list is dropped; base.Dispose
				// runs in finally even if a child throws.
				if (disposing && childRegions != null)
				{
					foreach ( RowRegion childRegion in childRegions )
					{
						childRegion.Dispose () ;
					}
					childRegions.Clear ();
					childRegions = null ;
				}
			}
			finally 
			{
				base.Dispose(disposing);
			}
		}

		#endregion

		/// <summary>
		/// Searches the Region hierarchy for a Region that have the given object as owner.
		/// </summary>
		/// <param name="owner">The owner of the Region that should be searched for.</param>
		/// <returns>The located region; or <c>null</c> if the region is not located.</returns>
		public RowRegion Find ( object owner )
		{
			// Search is depth-first in child order and compares owners by reference, so the region
			// itself is tested first and the first match wins.
			if(this.owner == owner)
			{
				return this ;
			}
			else
			{
				if(HasChildRegions)
				{
					for (int j = 0 ; j < childRegions.Count ; j++)
					{
						RowRegion reg = childRegions[j].Find ( owner ) ;
						if(reg != null)
						{
							return reg ;
						}
					}
				}
				return null ;
			}
		}

		public bool IsParent ( RowRegion region )
		{
			// Only strict ancestors are walked, so a region is never its own parent; the callers
			// in CodeObjectRowRegion add an equality test where the region itself must count.
			for (RowRegion parent = parentRegion ; parent != null ; parent = parent.parentRegion)
			{
				if(parent == region)
				{
					return true ;
				}
			}
			return false ;
		}

		/// <summary>
		/// <b>Don't call this member unless you're sure, what you're doing.</b>
		/// Returns the RowRegion that should accept glyphs after the 
		/// calling <see cref="RowRegion"/>. Normally a call to this method returns
		/// <c> this </c> , but some RowRegion implementations might prohibit
		/// certain operations. In this case <see cref="RegionOnNextRow"/> can be used
		/// to locate the next Region that can receive glyphs.
		/// </summary>
		public virtual RowRegion RegionOnNextRow
		{
			get
			{
				return this ;
			}
		}

		public GlyphCollection LastGlyphCollection
		{
			get
			{
				if(startRow == null)
				{
					return null ;
				}

				// The scan compares rows against the start row's owner rather than this region, so
				// for a start row taken from a child it returns the end of that child's block.
				// Example: if rows 2 to 4 share the owner and row 5 does not, row 4 is returned.
				int row = startRow.Row ;
				if(row < 0)
				{
					return null ;
				}

				while ( row < CodeLoaderInfo.RowCollection.Count )
				{
					if(startRow.RowRegion != CodeLoaderInfo.RowCollection[row].RowRegion)
					{
						return CodeLoaderInfo.RowCollection[row - 1] ;
					}
					row++ ;
				}

				return CodeLoaderInfo.RowCollection[CodeLoaderInfo.RowCollection.Count - 1] ;
			}
		}

		/// <summary>
		/// Only a region without own rows follows its first child's start row. When that child
		/// reports null, the next child with a start row supplies it, and the change continues
		/// upward through SetStartRow.
		/// </summary>
		private void ChildSetStartRow ( RowRegion child , GlyphCollection col )
		{
			if(!HasRows)
			{
				if(childRegions != null)
				{
					int index = childRegions.IndexOf ( child ) ;
					if(index == 0)
					{
						if(col == null)
						{
							for (int j = 1 ; j < ChildRegions.Count ; j ++)
							{
								if(ChildRegions[j].StartRow != null)
								{
									col = ChildRegions[j].StartRow ;
									break ;
								}
							}
						}
						SetStartRow ( col ) ;
					}
				}
			}
		}

		internal void SetStartRow ( GlyphCollection startRow )
		{
			this.startRow = startRow ;
			// The stored value stays null, but the first child's start row is what gets passed to
			// the parent.
			if(startRow == null && HasChildRegions)
			{
				startRow = childRegions[0].StartRow ;
			}
			if(parentRegion != null)
			{
				parentRegion.ChildSetStartRow ( this , startRow ) ;
			}
		}

		public virtual bool CanInsertGlyph ( Glyph glyph , int x )
		{
			return false ;
		}

		public virtual RowRegion PreviousRegion
		{
			get
			{
				// Returns the previous sibling, the parent for a first child, or null for a root
				// region.
				if(parentRegion == null)
				{
					return null ;
				}

				int index = parentRegion.ChildRegions.IndexOf ( this ) ;
				if(index > 0)
				{
					return parentRegion.ChildRegions[index - 1] ;
				}
				return parentRegion ;
			}
		}
	}
}
