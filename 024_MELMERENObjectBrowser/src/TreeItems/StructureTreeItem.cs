#region Comments
//
// MELMEREN.ObjectBrowser.TreeItems.StructureTreeItem.cs
//
// Describes item of structure in tree (source code navigator).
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
    /// Description of structs.
    /// </summary>
    internal class StructureTreeItem: CompoundTypeDeclarationTreeItem
    {
        private static readonly string hintName;

        #region Initialization
            /// <summary>
            /// Static constructor - initializes static variables.
            /// </summary>
            static StructureTreeItem() {
                hintName = LocalizationManager.GetString("MELMEREN.ObjectBrowser.TreeItems.Hints.Structure");
                }
        #endregion

        #region Construction
            /// <summary>
            /// Initializes a new instance of the StructureTreeItem class with the
            /// specified code completion object.
            /// </summary>
            /// <param name="resolution">code completion object resolution which represents
            /// namespace, class or structure.
            /// The resolution cannot be null.</param>
            /// <param name="flags">Flags whether to show items of each type.</param>
            public StructureTreeItem(ICodeCompletionObjectResolution resolution, ItemVisibilityFlags flags): base(resolution)
            {
                // Visibility is fixed from the flags at construction; a later change of flags
                // needs UpdateVisibilityState to be called again.
                ItemVisible = UpdateVisibilityState(flags);

                // Collapsed and expanded states share one icon.
                CollapsedImageIndex = ExpandedImageIndex = ClassBrowserIconService.GetIcon(ResolutionRepresentant.Object);

                // add the hint cell
                Cells.Add(new TreeCellHint(hintName));

                // add the cref
                AddCrefCell();
            } //ctor
        #endregion

        #region Visibility Control
            /// <summary>
            /// Flags specifies what items are shown.
            /// </summary>
            /// <param name="flags">Bitmask - items which are its part are visible.</param>
            /// <returns>Returns true, if the item is visible.</returns>
            public override bool UpdateVisibilityState(ItemVisibilityFlags flags)
            {
                // The item is shown only when the Structs flag is set and the base class also
                // allows it.
                return ((flags & ItemVisibilityFlags.Structs) == ItemVisibilityFlags.Structs)
                    && base.UpdateVisibilityState(flags);
            }
        #endregion

        #region Item Comparer
        /// <summary>
        /// Gets the item comparer sort category.
        /// </summary>
        protected override NavigatorTreeItem.ItemComparer.Category SortCategory
        {
            get
            {
                return NavigatorTreeItem.ItemComparer.Category.Structs;
            }
        }
        #endregion
    }

}
