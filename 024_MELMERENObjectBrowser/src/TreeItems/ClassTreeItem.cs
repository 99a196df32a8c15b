/*
 * Tree node for a class in the object browser. It takes its icon from the class browser icon
 * service and shows a localized "class" hint cell. It is visible only when the visibility flags
 * include Classes and the base type's own rules also allow it.
 */
using System;
using System.Windows.Forms;

using MELMEREN.XUtility;
using MELMEREN.Localization;
using MELMEREN.CodeCompletion;
using MELMEREN.IDE.Services;
using MELMEREN.SourceCode.Navigator;
using MELMEREN.SourceCode.ReflectedData;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.ObjectBrowser.TreeItems
{
	internal class ClassTreeItem : CompoundTypeDeclarationTreeItem
	{
		private static string hintName;

		static ClassTreeItem()
		{
			// Looked up once per type, so a later localization change does not update the hint on
			// new nodes.
			hintName = LocalizationManager.GetString("MELMEREN.ObjectBrowser.TreeItems.Hints.Class");
		}

		public ClassTreeItem(ICodeCompletionObjectResolution resolution,
			ItemVisibilityFlags flags) : base(resolution)
		{
			ItemVisible = UpdateVisibilityState (flags);
						
			CollapsedImageIndex = ExpandedImageIndex =
				NavigatorTreeItem.ClassBrowserIconService.GetIcon(ResolutionRepresentant.Object);

			Cells.Add(new TreeCellHint(hintName));
			AddCrefCell();
		} /// ClassTreeItem

		protected override ItemComparer.Category SortCategory
		{
			get { return ItemComparer.Category.Class; } /// get
		} /// SortCategory

		public override bool UpdateVisibilityState(ItemVisibilityFlags flags)
		{
			// Short-circuit: without the Classes bit the base rules are never consulted; with it,
			// the base check decides.
			return ((flags & ItemVisibilityFlags.Classes) == ItemVisibilityFlags.Classes) &&
				base.UpdateVisibilityState (flags);
		} /// UpdateVisibilityState
	} /// ClassTreeItem
} /// MELMEREN.ObjectBrowser.TreeItems
