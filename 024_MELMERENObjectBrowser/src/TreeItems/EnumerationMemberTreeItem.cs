#region Comments
//
// MELMEREN.ObjectBrowser.TreeItems.EnumerationMemberTreeItem.cs
//
// Describes the members of enumerations in tree.
//
//  $Revision$, $Date$, $Author$
//
#endregion

using System;


using SdcLanguages = MELMEREN.SourceCode.Languages;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Navigator;
using MELMEREN.Localization;
using MELMEREN.Windows.Forms;

namespace MELMEREN.ObjectBrowser.TreeItems
{
	/// <summary>
	/// Description of enumeration members.
	/// </summary>
	internal class EnumerationMemberTreeItem: BaseTypeMemberTreeItem
	{
        private static string hintName;

        #region Initialization
            /// <summary>
            /// Static constructor - initializes static variables.
            /// </summary>
            static EnumerationMemberTreeItem()
            {
                hintName = MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.ObjectBrowser.TreeItems.Hints.EnumerationMember");
            }
        #endregion

        #region Construction
            /// <summary>
            /// Initializes a new instance of the EnumerationMemberTreeItem class with the
            /// specified resolution.
            /// </summary>
            /// <param name="resolution">resolution of the enumeration member.
            /// The resolution cannot be null.</param>
            public EnumerationMemberTreeItem(ICodeCompletionObjectResolution resolution): base(resolution) {
                if (resolution == null)
                    throw new ArgumentNullException("resolution");

                // Only a non-empty, consistently classified resolution whose representant is an
                // enumeration member is accepted; anything else throws ArgumentException.
                if (resolution.Count == 0
                    || !resolution.IsClassificationConsistent
                    || resolution.Representant.Object.Classification != CodeCompletionClassification.EnumerationMember)
                    throw new ArgumentException(string.Empty, "resolution");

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
        /// Gets the sort string for this item.
        /// </summary>
        protected override string SortString
        {
            get
            {
                // Members sort by their plain name, the same text as the caption.
                return resolution.Representant.Object.Name;
            }
        }

        /// <summary>
        /// Sort category.
        /// </summary>
        protected override NavigatorTreeItem.ItemComparer.Category SortCategory
        {
            get
            {
                return NavigatorTreeItem.ItemComparer.Category.EnumerationMembers;
            }
        }
        #endregion
        #region Inner classes
            /// <summary>
            /// Description of enumeration members for tree.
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
                        // The cast assumes the cell is only ever attached to an
                        // EnumerationMemberTreeItem.
                        ICodeCompletionObjectResolution resolution = ((EnumerationMemberTreeItem)this.Item).Resolution;
                        ICodeCompletionObject ccObject = resolution.Representant.Object;
                        return ccObject.Name;
                    }
                }
            } //CaptionCell
        #endregion
	} //class EnumerationMemberTreeItem
} //namespace
