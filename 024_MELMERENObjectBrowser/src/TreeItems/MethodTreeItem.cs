/*
 * Represents a method member as a row in the object browser tree. The static constructor loads the
 * localized hint text once, and all instances share it. Each instance sets its visibility from the
 * flags, uses one icon for both expanded and collapsed states, and adds caption, hint and cref
 * cells. The caption cell displays SortString, which combines an optional interface prefix, the
 * method's short name, its formatted parameter list and its short return type. That text is used
 * both for display and for ordering among items of the Method category.
 */
#region Using Directives

using System;
using System.Globalization;

using MELMEREN.Windows.Forms;
using MELMEREN.ObjectBrowser;

#endregion Using Directives

namespace MELMEREN.ObjectBrowser.TreeItems
{
  /// <summary>
  /// Information about a method in a <see cref="ITypeMembers"/>.
  /// </summary>
  internal class MethodTreeItem: BaseTypeMemberTreeItem
  {
      #region Protected Classes

      /// <summary>
      /// Casts its owning item to MethodTreeItem, so it must only be added to a MethodTreeItem's
      /// cells or the cast fails.
      /// </summary>
      protected class CaptionCell: BaseSourceCodeTreeItem.BaseCaptionCell
      {
          protected override string CurrentText
          {
              get { return ((MethodTreeItem) Item).SortString; }
          }
      }

      #endregion

      #region Construction and Destruction

      static MethodTreeItem()
      {
          hintName = Localization.LocalizationManager.GetString( "MELMEREN.ObjectBrowser.TreeItems.Hints.Method" );
      }

    /// <summary>
    /// Initializes a new instance of the <see cref="MethodTreeItem"/> class for the
    /// specified resolution.
    /// </summary>
    /// <param name="resolution">The associated resolution.</param>
    /// <param name="flags">The visibility flags.</param>
    public MethodTreeItem( CodeCompletion.ICodeCompletionObjectResolution resolution, ItemVisibilityFlags flags ): base( resolution )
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
            get { return SourceCode.Navigator.NavigatorTreeItem.ItemComparer.Category.Method; }
        }

        protected override string SortString
        {
            get
            {
                CodeCompletion.ICodeCompletionObject o= this.ResolutionRepresentant.Object;

                CodeCompletion.GeneralName n= o.ExplicitlyImplementedInterface;
                // The prefix is non-empty only for explicit interface implementations: the
                // formatted interface name plus the current language's type separator.
                string interfaceName= null==n ? string.Empty : CodeCompletion.Utility.Format(n) + SourceCode.Languages.LanguageManager.CurrentLanguage.TypeSeparator;

                // Builds the method's simple name from the code completion object; FormatNameShort
                // then renders it in the current language's short form.
                CodeCompletion.GeneralName gn= CodeCompletion.Utility.BuildTypeOrMemberSimpleName(o);

                // Uses the invariant culture so the composed text does not depend on the user's
                // culture. For example, method Add explicitly implementing IList, with a "."
                // separator, yields "IList.Add (", then the formatted parameter list, then ") : "
                // and the short return type name.
                return string.Format( CultureInfo.InvariantCulture,
                  "{0}{1} ({2}) : {3}",
                  interfaceName,
                  SourceCode.Languages.LanguageManager.CurrentLanguage.FormatNameShort(gn),
                  SourceCode.Languages.LanguageManager.CurrentLanguage.CreateFormatter().FormatFormalParameterList( o.FormalParameters, false, false, true ),
                  SourceCode.Languages.LanguageManager.CurrentLanguage.FormatTypeShort(o.Type)
                  );
                }
        }

    #endregion Public Overrides BaseSourceCodeTreeItem

    #region Public Overrides HierarchyTreeItem

        public override bool UpdateVisibilityState( ItemVisibilityFlags flags )
        {
            // The Methods bit must be set. If it is clear, short-circuiting skips the base check
            // and the item is hidden regardless of the other flags.
            return (flags & ItemVisibilityFlags.Methods) == ItemVisibilityFlags.Methods && base.UpdateVisibilityState( flags );
        }

    #endregion Public Overrides HierarchyTreeItem

    #region Private Data Members

        private static string hintName;

    #endregion Private Data Members
  }
}
