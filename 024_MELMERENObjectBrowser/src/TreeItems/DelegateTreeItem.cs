#region Comments
//
// MELMEREN.ObjectBrowser.TreeItems.DelegateTreeItem.cs
//
// Describes the item of delegates - user defined declarations in tree.
//
//  $Revision$, $Date$, $Author$
//
#endregion

using System;

using SdcLanguages = MELMEREN.SourceCode.Languages;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Navigator;
using MELMEREN.Localization;

namespace MELMEREN.ObjectBrowser.TreeItems
{
    /// <summary>
    /// Delegate tree item declaration.
    /// </summary>
    internal class DelegateTreeItem: TypeDeclarationTreeItem
    {
        private static string hintName;

        #region Initialization
            /// <summary>
            /// Static constructor - initializes static variables.
            /// </summary>
            static DelegateTreeItem()
            {
                hintName = LocalizationManager.GetString("MELMEREN.ObjectBrowser.TreeItems.Hints.Delegate");
            }
        #endregion

        #region Construction
            /// <summary>
            /// Initializes a new instance of the DelegateTreeItem class with the
            /// specified parent.
            /// </summary>
            /// <param name="resolution">Code completion object resolution which represents custom type
            /// definition (enum, struct, class) or reference (namespace) to it, cannot be null.</param>
            /// <param name="flags">Flags whether to show items of each type.</param>
            public DelegateTreeItem(ICodeCompletionObjectResolution resolution, ItemVisibilityFlags flags): base(resolution)
            {
                // The item is visible only when the Delegates flag is set and the base class
                // allows it.
                ItemVisible = UpdateVisibilityState(flags);

                // set the image index
                CollapsedImageIndex = ExpandedImageIndex = ClassBrowserIconService.GetIcon(ResolutionRepresentant.Object);

                // add the caption cell
                Cells.Add(new CaptionCell());

                // add the hint cell
                Cells.Add(new TreeCellHint(hintName));

                // add the cref
                AddCrefCell();
            } //ctor
        #endregion

        #region Item Comparer
        /// <summary>
        /// Gets the item comparer sort category.
        /// </summary>
        protected override NavigatorTreeItem.ItemComparer.Category SortCategory
        {
            get
            {
                return NavigatorTreeItem.ItemComparer.Category.Delegates;
            }
        }
        #endregion

        #region Visibility Control
            /// <summary>
            /// Flags specifies what items are shown.
            /// </summary>
            /// <param name="flags">Bitmask - items which are its part are visible.</param>
            /// <returns>Returns true, if the item is visible.</returns>
            public override bool UpdateVisibilityState(ItemVisibilityFlags flags)
            {
                return ((flags & ItemVisibilityFlags.Delegates) == ItemVisibilityFlags.Delegates)
                    && base.UpdateVisibilityState(flags);
            }
        #endregion

        #region Inner classes
            /// <summary>
            /// Description of caption cell.
            /// </summary>
            protected class CaptionCell: BaseSourceCodeTreeItem.BaseCaptionCell
            {
                /// <summary>
                /// Current text of the caption.
                /// </summary>
                protected override string CurrentText
                {
                    get
                    {
                        ICodeCompletionObjectResolution resolution = ((DelegateTreeItem)this.Item).Resolution;
                        ICodeCompletionObject ccObject = resolution.Representant.Object;
                        GeneralName typeName = Utility.BuildTypeOrMemberSimpleName(ccObject);
                        // The caption combines the short name and the short form of the delegate's
                        // type, separated by " : ".
                        return SdcLanguages.LanguageManager.CurrentLanguage.FormatNameShort(typeName) + " : " + SdcLanguages.LanguageManager.CurrentLanguage.FormatTypeShort(ccObject.Type);
                    }
                }
            } //CaptionCell
        #endregion
    }
}
