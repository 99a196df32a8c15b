/*
 * Tree node for a property. Its caption and its sort key are the same text: the optional
 * explicitly implemented interface, then the name, then the short type. A hint cell lists the
 * property's accessors. Visibility requires the Properties flag in addition to the base rules.
 */
using System;

namespace MELMEREN.ObjectBrowser.TreeItems
{
	using CodeCompletion;
	using Windows.Forms;

	using SourceCode.Languages;
	using SourceCode.Navigator;

	using Localization;

	internal class PropertyTreeItem : BaseTypeMemberTreeItem
	{
		private static string hintName;

		static PropertyTreeItem()
		{
			hintName = LocalizationManager.GetString("MELMEREN.ObjectBrowser.TreeItems.Hints.Property");
		}

		public PropertyTreeItem(ICodeCompletionObjectResolution resolution,
			ItemVisibilityFlags flags)
			: base(resolution)
		{
			ItemVisible = UpdateVisibilityState(flags);

			ICodeCompletionObject ccRepresentant = ResolutionRepresentant.Object;

			CollapsedImageIndex = ExpandedImageIndex =
				NavigatorTreeItem.ClassBrowserIconService.GetIcon(ccRepresentant);

			string accessors;
			// The accessor text comes from the getter and setter flags. Both flags give "get;set",
			// only the setter gives "set", and neither gives an empty string, so the hint then
			// ends in " []".
			CodeCompletionAdditionals accessorFlags = ccRepresentant.Additionals;
			if (((accessorFlags & CodeCompletionAdditionals.PropertyGetter)
				!= 0) && ((accessorFlags
				& CodeCompletionAdditionals.PropertySetter) != 0))
			{
				accessors = "get;set";
			}
			else if ((accessorFlags & CodeCompletionAdditionals.PropertyGetter) != 0)
			{
				accessors = "get";
			}
			else if ((accessorFlags & CodeCompletionAdditionals.PropertySetter) != 0)
			{
				accessors = "set";
			}
			else
			{
				accessors = string.Empty;
			}

			Cells.Add(new CaptionCell());
			// Formatted with the invariant culture, giving the localized hint followed by the
			// accessor list in square brackets.
			Cells.Add(new TreeCellHint(string.Format(
				System.Globalization.CultureInfo.InvariantCulture,
				hintName + " [{0}]", accessors)));
			AddCrefCell();
		}

		public override bool UpdateVisibilityState(ItemVisibilityFlags flags)
		{
			return ((flags & ItemVisibilityFlags.Properties)
				== ItemVisibilityFlags.Properties)
				&& base.UpdateVisibilityState(flags);
		}

		protected override NavigatorTreeItem.ItemComparer.Category SortCategory
		{
			get
			{
				return NavigatorTreeItem.ItemComparer.Category.Properties;
			}
		}

		/// <summary>
		/// Example: for an explicitly implemented property Count, this yields the interface name,
		/// the language's type separator, "Count : ", and the short type form.
		/// </summary>
		protected override string SortString
		{
			get
			{
				ICodeCompletionObject ccObject = ResolutionRepresentant.Object;
				GeneralName exp = ccObject.ExplicitlyImplementedInterface;
				string expStr = (exp != null) ?
					Utility.Format(exp) + LanguageManager.CurrentLanguage.TypeSeparator : string.Empty;
				return expStr + ccObject.Name + " : " + LanguageManager.CurrentLanguage.FormatTypeShort(
					ccObject.Type);
			}
		}

		/// <summary>
		/// The caption returns SortString, so the displayed text and the sort key stay identical.
		/// </summary>
		protected class CaptionCell : BaseCaptionCell
		{
			protected override string CurrentText
			{
				get
				{
					return ((PropertyTreeItem) Item).SortString;
				}
			}
		}
	}
}
