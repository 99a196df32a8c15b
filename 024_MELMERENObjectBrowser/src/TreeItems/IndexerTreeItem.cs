#region Comments
//
// MELMEREN.ObjectBrowser.TreeItems.IndexerTreeItem.cs
//
// Describes the indexers of classes.
//
//  $Revision$, $Date$, $Author$
//
#endregion

using System;
using System.Text;
using System.Diagnostics;

using SdcLanguages = MELMEREN.SourceCode.Languages;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Navigator;
using MELMEREN.Localization;


namespace MELMEREN.ObjectBrowser.TreeItems
{
	/// <summary>
	/// Describes indexers.
	/// </summary>
	internal class IndexerTreeItem: BaseTypeMemberTreeItem
	{
		private static string hintName;

		#region Initialization
			/// <summary>
			/// Static constructor - initializes static variables.
			/// </summary>
			static IndexerTreeItem()
			{
				hintName = LocalizationManager.GetString("MELMEREN.ObjectBrowser.TreeItems.Hints.Indexer");
			}
		#endregion

		#region Construction
			/// <summary>
			/// Initializes a new instance of the IndexerTreeItem class with the
			/// specified resolution.
			/// </summary>
			/// <param name="resolution">resolution of the indexer.
			/// The resolution cannot be null.</param>
			/// <param name="flags">Flags whether to show items of each type.</param>
			public IndexerTreeItem(ICodeCompletionObjectResolution resolution, ItemVisibilityFlags flags): base(resolution)
            {
                CollapsedImageIndex = ExpandedImageIndex = ClassBrowserIconService.GetIcon(ResolutionRepresentant.Object);

				// add the caption cell
				Cells.Add(new CaptionCell());

				// add the hint cell
				Cells.Add(new TreeCellHint(hintName));

				// add the cref
				AddCrefCell();
			} //ctor
		#endregion

		#region Control Methods
			/// <summary>
			/// Gets the item comparer sort category.
			/// </summary>
			protected override NavigatorTreeItem.ItemComparer.Category SortCategory
			{
				get
				{
					return NavigatorTreeItem.ItemComparer.Category.Indexers;
				}
			}
			/// <summary>
			/// Focus flags specifies what items are shown.
			/// </summary>
			/// <param name="flags">Bitmask - items which are its part are visible.</param>
			/// <returns>Returns true, if the item is visible.</returns>
			public override bool UpdateVisibilityState(ItemVisibilityFlags flags)
			{
				return ((flags & ItemVisibilityFlags.Indexers) == ItemVisibilityFlags.Indexers)
					&& base.UpdateVisibilityState(flags);
			}
			#endregion
			#region Properties
				/// <summary>
				/// Gets the sort string for this item.
				/// </summary>
				protected override string SortString
				{
					get
                    {
                        ICodeCompletionObject ccObject = ResolutionRepresentant.Object;

						GeneralName eii = ccObject.ExplicitlyImplementedInterface;
						// An explicitly implemented interface prefixes the name with the interface
						// and the language's type separator, otherwise nothing is prefixed.
						string sEii = eii != null
							? Utility.Format(eii) + SdcLanguages.LanguageManager.CurrentLanguage.TypeSeparator
							: string.Empty;

						ITypeLiteral type = ccObject.Type;
						Debug.Assert(type != null);
						// Invariant culture keeps the sort key independent of the user's locale;
						// the result has the form "prefix this [params] : type".
						return string.Format(System.Globalization.CultureInfo.InvariantCulture,
							"{0}this [{1}] : {2}", sEii,
							SdcLanguages.LanguageManager.CurrentLanguage.CreateFormatter().FormatFormalParameterList(ccObject.FormalParameters, false, false, true),
							SdcLanguages.LanguageManager.CurrentLanguage.FormatTypeShort(type));
					}
				}
			#endregion
		#region Inner Classes
                /// <summary>
			/// Description of CaptionCell.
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
						IndexerTreeItem treeItem = ((IndexerTreeItem)this.Item);
						// The caption reuses the sort string, so the displayed text and the sort
						// order always agree.
						Debug.Assert(treeItem.SortString != null);
						return treeItem.SortString;
					}
				}
			} //CaptionCell
		#endregion
	}
}
