/*
 * Keeps a region's child regions and editor rows in step with a collection of code objects. On
 * insertion, Members_Inserted finds the sibling region the item follows, adds an editor row after
 * that sibling's block and builds a child region through CreateRegion. On removal, Members_Removed
 * disposes the matching child region and deletes its block of rows. Both handlers run between
 * BeginUpdate and EndUpdate of the editor control, inside a sync action opened for this region.
 */
using System ;
using MELMEREN.SourceCode;
using System.Collections;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	public abstract class CodeObjectRowRegion : RowRegion
	{
		public CodeObjectRowRegion ( BaltieEditorCodeLoaderInfo codeLoaderInfo , GlyphCollection startRow , ICodeObject owner , SyncBoolObject sync ) : base ( codeLoaderInfo , startRow , owner , sync )
		{
		}

		public ICodeObject CodeObject
		{
			get
			{
				return (ICodeObject)Owner ;
			}
		}

		protected abstract RowRegion CreateRegion ( ICodeObject item , GlyphCollection startRow ) ;

		/// <summary>
		/// Returns the last child region whose code object sits at or before value in the
		/// collection. It returns this region when there are no children or the first child already
		/// lies after value. Example: with children for items at indices 0, 1 and 3 and value 2,
		/// the result is the child for index 1.
		/// </summary>
		protected CodeObjectRowRegion LocatePreviousRegion ( int value , IChangeReportingCollection collection )
		{
			// need to find the region + 1
			if(HasChildRegions)
			{
				CodeObjectRowRegion prev = this ;
				foreach ( CodeObjectRowRegion childRegion in ChildRegions )
				{
					int index0 = collection.IndexOf (childRegion.CodeObject ) ;
					if(index0 > value)
					{
						return prev;
					}
					prev = childRegion ;
					
				}
				return prev ;
			}
			else 
			{
				return this ;
			}
		}

		protected abstract bool CanCreateRegion ( ICodeObject o);

		protected virtual void Members_Inserted(object sender, CollectionChangeArgs e)
		{
			if(CanCreateRegion ( (ICodeObject)e.Item ))
			{
				CodeLoaderInfo.BaltieEditorControl.BeginUpdate();
				try
				{
					sync.BeginAction ( this );
					try
					{
						// need to find the region + 1
						CodeObjectRowRegion reg = LocatePreviousRegion ( e.Index , e.ChangedCollection ) ;

						// A region with no start row gets a fresh row at the top, so there is a
						// position to insert after.
						if(reg.StartRow == null)
						{
							reg.StartRow = CodeLoaderInfo.BaltieEditorControl.AddNewRow ( 0 , false , false ) ;
						}
						int atRow = reg.StartRow.Row ;
						RowCollection rc = CodeLoaderInfo.RowCollection ;
						int atRow2 = atRow ;
						// When inserting after a sibling, the new row goes below every row owned
						// by that sibling or its descendants. As a first child, it goes at this
						// region's own start row and pushes that row down.
						if(reg != this)
						{
							atRow2++ ;
							while(atRow2 < rc.Count)
							{
								if(rc[atRow2].RowRegion != null)
									if(rc[atRow2].RowRegion.IsParent ( reg ) || reg == rc[atRow2].RowRegion)
									{
										atRow2++ ;
									}
									else
									{
										break ;
									}
								else
								{
									break;
								}
							}
						}


						ArrayList ends = new ArrayList () ;
						// Every open sync action is closed around AddNewRow and reopened in
						// reverse order in finally, so the nesting of actions is restored even if
						// adding the row throws.
						while ( sync.SyncRoot )
						{
							ends.Add ( sync.EndAction () );
						}

						GlyphCollection col = null ;
						try
						{
							col = CodeLoaderInfo.BaltieEditorControl.AddNewRow ( atRow2 , false , false ) ;
						}
						finally 
						{
							for ( int j = ends.Count - 1 ; j >= 0 ; j -- )
							{
								sync.BeginAction ( (RowRegion)ends[j] );
							}
						}


						RowRegion newReg = CreateRegion ( (ICodeObject) e.Item , col ) ;

						if(reg != this)
						{
							ChildRegions.Insert ( ChildRegions.IndexOf ( reg ) + 1 , newReg ) ;
						}
						else
						{
							ChildRegions.Insert ( 0 , newReg ) ;
						}

					}
					catch(Exception e1)
					{
						// Any failure is rethrown as InvalidOperationException, with the original
						// exception kept as the inner one.
						throw new InvalidOperationException ( string.Empty , e1 ) ;
					}
				}
				finally 
				{
					CodeLoaderInfo.BaltieEditorControl.EndUpdate();
					sync.EndAction () ;
				}
			}
		}
		
		/// <summary>
		/// Drops each glyph's IconCommand from the CommandToGlyph map before its row is deleted.
		/// </summary>
		void RemoveRow ( GlyphCollection col )
		{
			foreach ( Glyph glyph in col )
			{
				CodeLoaderInfo.CommandToGlyph.Remove ( glyph.IconCommand ) ;
			}
		}

		protected virtual void Members_Removed(object sender, CollectionChangeArgs e)
		{
			CodeObjectRowRegion memberRegion = FindObject ( (ICodeObject) e.Item , e.ChangedCollection ) ;
			if(memberRegion != null)  // if the region wasn't found it was gone like that...
			{
				try
				{
					sync.BeginAction ( this ) ;
					CodeLoaderInfo.BaltieEditorControl.BeginUpdate();

					int startrow = memberRegion.StartRow.Row ;

					// search for children
					int endrow = startrow + 1 ;
					// The block covers the member's start row and every following row owned by it
					// or one of its descendants.
					while(endrow < CodeLoaderInfo.RowCollection.Count)
					{
						GlyphCollection col0 = CodeLoaderInfo.RowCollection[endrow] ;
						if(col0.RowRegion == null || !(col0.RowRegion.IsParent ( memberRegion ) || col0.RowRegion == memberRegion))
						{
							break ;
						}
						endrow++ ;
					}

					ChildRegions.Remove ( memberRegion );
					memberRegion.Dispose () ;

					for (int j = startrow ; j < endrow ; j++)
					{
						GlyphCollection col = CodeLoaderInfo.RowCollection[startrow] ; // the following rows move up after each removal
						RemoveRow ( col ) ;

						CodeLoaderInfo.RowCollection.RemoveAt ( startrow ) ;
					}

				}
				finally
				{
					CodeLoaderInfo.BaltieEditorControl.EndUpdate();
					sync.EndAction () ;
				}
			}
		}

		/// <summary>
		/// Looks only at direct child regions and compares Owner by reference; returns null when
		/// none match.
		/// </summary>
		protected CodeObjectRowRegion FindObject(ICodeObject value , IChangeReportingCollection collection )
		{
			if(HasChildRegions)
			{
				foreach ( CodeObjectRowRegion region in ChildRegions )
				{
					if(region.Owner == value)
					{
						return region ;
					}
				}
			}
			return null ;
		}
	}
}
