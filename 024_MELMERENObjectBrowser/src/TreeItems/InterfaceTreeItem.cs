/*
 * Tree node for an interface. It is sorted in the interfaces category and shows the type icon, a
 * localized hint cell and a cref cell. The node is visible only when the Interfaces flag is set
 * and the base rules also allow it.
 */
using System;

namespace MELMEREN.ObjectBrowser.TreeItems
{
	using CodeCompletion;
	using SourceCode.Navigator;

	using Localization;

	internal class InterfaceTreeItem : CompoundTypeDeclarationTreeItem
	{
		/// <summary>
		/// Localized hint text, loaded once by the static constructor and shared by all instances.
		/// </summary>
		private static readonly string hintName;

		static InterfaceTreeItem()
		{
			hintName = LocalizationManager.GetString(
				"MELMEREN.ObjectBrowser.TreeItems.Hints.Interface");
		}

		/// <summary>
		/// Shows only the representant's plain Name, hiding the inherited CaptionCell nested type.
		/// </summary>
		protected new class CaptionCell : BaseCaptionCell
		{
			protected override string CurrentText
			{
				get
				{
					ICodeCompletionObjectResolution resolution =
						((InterfaceTreeItem) Item).Resolution;
					ICodeCompletionObject ccObject = resolution.Representant.Object;

					return ccObject.Name;
				}
			}
		}

		public InterfaceTreeItem(ICodeCompletionObjectResolution resolution,
			ItemVisibilityFlags flags)
			: base(resolution)
		{
			ItemVisible = UpdateVisibilityState(flags);

			CollapsedImageIndex = ExpandedImageIndex = NavigatorTreeItem.ClassBrowserIconService.
				GetIcon(ResolutionRepresentant.Object);

			Cells.Add(new TreeCellHint(hintName));
			AddCrefCell();
		}

		protected override NavigatorTreeItem.ItemComparer.Category SortCategory
		{
			get
			{
				return NavigatorTreeItem.ItemComparer.Category.Interfaces;
			}
		}

		public override bool UpdateVisibilityState(ItemVisibilityFlags flags)
		{
			// Both conditions must hold. For example, flags without the Interfaces bit hide the
			// node whatever the base check returns.
			return ((flags & ItemVisibilityFlags.Interfaces)
				== ItemVisibilityFlags.Interfaces) && base.UpdateVisibilityState(flags);
		}
	}
}
