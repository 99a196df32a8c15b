#region Comments
//
// MELMEREN.ObjectBrowser.TreeItems.EnumerationTreeItem.cs
//
// Represents an enumeration in a tree.
//
//  $Revision$, $Date$, $Author$
//
#endregion

using System;
using System.Collections.Generic;


using SdcLanguages = MELMEREN.SourceCode.Languages;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Navigator;
using MELMEREN.Localization;
using CC = MELMEREN.CodeCompletion;
using MELMEREN.Windows.Forms;

namespace MELMEREN.ObjectBrowser.TreeItems
{
	/// <summary>
	/// Description of enumerations.
	/// </summary>
	internal class EnumerationTreeItem: TypeDeclarationTreeItem
    {
        private static string hintName;

        #region Visibility Control
            /// <summary>
            /// Flags specifies what items are shown.
            /// </summary>
            /// <param name="flags">Bitmask - items which are its part are visible.</param>
            /// <returns>Returns true, if the item is visible.</returns>
            public override bool UpdateVisibilityState(ItemVisibilityFlags flags)
            {
                return ((flags & ItemVisibilityFlags.Enums) == ItemVisibilityFlags.Enums)
                    && base.UpdateVisibilityState(flags);
            }
        #endregion

        #region Initialization
            /// <summary>
            /// Static constructor - initializes static variables.
            /// </summary>
            static EnumerationTreeItem()
            {
                hintName = MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.ObjectBrowser.TreeItems.Hints.Enumeration");
            }
        #endregion

        #region Construction

            /// <summary>
            /// Initializes a new instance of the EnumerationTreeItem class with the
            /// specified resolution.
            /// </summary>
            /// <param name="resolution">resolution of the enumeration.
            /// The resolution cannot be null.</param>
            /// <param name="flags">Flags whether to show items of each type.</param>
            public EnumerationTreeItem(ICodeCompletionObjectResolution resolution, ItemVisibilityFlags flags): base(resolution)
            {
                // Visibility comes from the Enums flag together with the base class rule.
                ItemVisible = UpdateVisibilityState(flags);

                // add the caption cell
                Cells.Add(new CaptionCell());

                // add the hint cell
                Cells.Add(new TreeCellHint(hintName));

                AddCrefCell();

                CollapsedImageIndex = ExpandedImageIndex = ClassBrowserIconService.GetIcon(ResolutionRepresentant.Object);
            } //ctor
        #endregion

        #region has children
            /// <summary>
            /// Gets whether the item has children.
            /// </summary>
            public override bool HasChildren
            {
                get
                {
                    // Always reports children so that the expansion mark appears before the
                    // members are loaded.
                    return true;
                }
            }
        #endregion

        #region LoadItemsAtOnce
            /// <summary>
            /// Loads all children of this item.
            /// </summary>
            protected override void LoadItemsAtOnce() {
                base.LoadItemsAtOnce();

                LoaderResult result = new LoaderResult(Items);
                // Members are listed from the container of every object in the resolution, so a
                // resolution with several objects adds each one's members.
                foreach(ObjectResolutionItem item in Resolution) {
                    ICodeCompletionContainer container = item.Object.Container;
                    container.ListNontypeMembers(null, result);
                    }
            } //LoadItemsAtOnce
            #endregion

        #region Item Comparer
        /// <summary>
        /// Gets the sort category.
        /// </summary>
        protected override NavigatorTreeItem.ItemComparer.Category SortCategory
        {
            get
            {
                return NavigatorTreeItem.ItemComparer.Category.Enums;
            }
        }
        #endregion
        #region Inner classes
            /// <summary>
            /// Enumeration declaration node caption cell.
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
                        ICodeCompletionObjectResolution resolution = ((EnumerationTreeItem)Item).resolution;
                        return resolution.Representant.Object.Name;
                    }
                }
            } //CaptionCell


			private class LoaderResult : ICodeCompletionResult
            {
                private readonly TreeItem.TreeItemCollection items;

				public LoaderResult(TreeItem.TreeItemCollection items)
				{
					this.items = items;
				}

                public void Add(ICodeCompletionObject ccObject) {
                    // Objects flagged with ComplementVisibility are skipped and get no tree item.
                    if ((ccObject.Additionals & CodeCompletionAdditionals.ComplementVisibility) == 0) {
                        DefaultCodeCompletionObjectResolution enumResolution = new DefaultCodeCompletionObjectResolution();
                        enumResolution.Add(ccObject, TypeSubstitutionMap.EmptyMap);
                        // Each member gets its own single-entry resolution with an empty
                        // substitution map.
                        items.Add(new EnumerationMemberTreeItem(enumResolution));
                        }
                    } //Add
                } //LoaderResult
        #endregion
        } //class EnumerationTreeItem
} //namespace
