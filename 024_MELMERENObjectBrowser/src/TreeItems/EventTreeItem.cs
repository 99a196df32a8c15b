/*
 * Represents an event member as a row in the object browser tree. The static constructor loads the
 * localized hint text once, and all instances share it. Each instance sets its visibility from the
 * flags, uses one icon for both expanded and collapsed states, and adds a caption cell, a hint
 * cell and a cref cell. The caption cell shows SortString, so the row's displayed text and its
 * sort text are the same.
 */
#region Using Directives

using System;

using MELMEREN.ObjectBrowser;

#endregion Using Directives

namespace MELMEREN.ObjectBrowser.TreeItems
{
  /// <summary>
  /// Information about an event in a <see cref="ITypeMembers"/>.
  /// </summary>
  internal class EventTreeItem: BaseTypeMemberTreeItem
  {
      #region Protected Classes

      /// <summary>
      /// Casts its owning item to EventTreeItem, so it must only be added to an EventTreeItem's
      /// cells or the cast fails.
      /// </summary>
      protected class CaptionCell: BaseSourceCodeTreeItem.BaseCaptionCell
      {
          protected override string CurrentText
          {
              get { return ((EventTreeItem) Item).SortString; }
          }
      }

      #endregion

      #region Construction and Destruction

      static EventTreeItem()
      {
          hintName = Localization.LocalizationManager.GetString( "MELMEREN.ObjectBrowser.TreeItems.Hints.Event" );
      }


    /// <summary>
    /// Initializes a new instance of the <see cref="EventTreeItem"/> class for the
    /// specified resolution.
    /// </summary>
    public EventTreeItem( CodeCompletion.ICodeCompletionObjectResolution resolution, ItemVisibilityFlags flags ): base( resolution )
    {
        ItemVisible= UpdateVisibilityState( flags );
        CollapsedImageIndex=
        ExpandedImageIndex= SourceCode.Navigator.NavigatorTreeItem.ClassBrowserIconService.GetIcon( this.ResolutionRepresentant.Object );
        Cells.Add( new CaptionCell() );
        Cells.Add( new SourceCode.Navigator.TreeCellHint( hintName ) );
        AddCrefCell();
    }

    #endregion Construction and Destruction

    #region Public Overrides BaseSourceCodeTreeItem

        protected override SourceCode.Navigator.NavigatorTreeItem.ItemComparer.Category SortCategory
        {
            get { return SourceCode.Navigator.NavigatorTreeItem.ItemComparer.Category.Event; }
        }
    
        protected override string SortString
        {
            get
            {
                CodeCompletion.ICodeCompletionObject o= this.ResolutionRepresentant.Object;

                CodeCompletion.GeneralName n= o.ExplicitlyImplementedInterface;
                // Only explicitly implemented events get a prefix: the formatted interface name
                // followed by the current language's type separator. Otherwise the prefix is
                // empty.
                string interfaceName= null==n ? string.Empty : CodeCompletion.Utility.Format(n) + SourceCode.Languages.LanguageManager.CurrentLanguage.TypeSeparator;

              // For example, event Changed of type EventHandler that explicitly implements IFoo,
              // with a "." separator, gives "IFoo.Changed : EventHandler".
              return interfaceName+o.Name + " : "+SourceCode.Languages.LanguageManager.CurrentLanguage.FormatTypeShort( o.Type );
            }
        }
    
    #endregion Public Overrides BaseSourceCodeTreeItem

    #region Public Overrides HierarchyTreeItem

        public override bool UpdateVisibilityState( ItemVisibilityFlags flags )
        {
            // The Events bit must be set. If it is clear, short-circuiting skips the base check
            // and the item is hidden.
            return (flags & ItemVisibilityFlags.Events) == ItemVisibilityFlags.Events && base.UpdateVisibilityState( flags );
        }

    #endregion Public Overrides HierarchyTreeItem

    #region Private Data Members

        private static string hintName;

    #endregion Private Data Members
  }
}
