/*
 * Tree item for a namespace resolution, shown with its icon, a caption, a localized hint and a
 * cref cell. The caption is the sort string: the full composed name while the owning tree flattens
 * namespaces, otherwise the short name. Visibility depends on the children: once the base check
 * passes, the item marks its items loaded and is shown only if at least one child item is visible.
 */
using System;

using MELMEREN.Windows.Forms;
using MELMEREN.Localization;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.Navigator;

namespace MELMEREN.ObjectBrowser.TreeItems
{

    internal class NamespaceTreeItem : GeneralNamespaceTreeItem
    {
		#region CaptionCell class
		protected class CaptionCell : BaseSourceCodeTreeItem.BaseCaptionCell
		{
			protected override string CurrentText
			{
				get
				{
					return ((NamespaceTreeItem)Item).SortString;
				}
			}
		}
		#endregion

		private static String hintName;
		/// <summary>
		/// The hint text is read once, when the type is first used.
		/// </summary>
		static NamespaceTreeItem()
		{
			hintName		= LocalizationManager.GetString("MELMEREN.ObjectBrowser.TreeItems.Hints.Namespace");
		}
		
		public NamespaceTreeItem(ICodeCompletionObjectResolution resolution) : base (resolution)
		{
			CollapsedImageIndex= ExpandedImageIndex= ClassBrowserIconService.GetIcon(ResolutionRepresentant.Object);
			Cells.Add(new CaptionCell());
			Cells.Add(new TreeCellHint(hintName));
			AddCrefCell();
		}
		
		protected override string SortString
		{
			get
			{
				ICodeCompletionObjectResolution resolution= Resolution;
				ICodeCompletionObject ccObject= resolution.Representant.Object;
				if(TreeControl!=null && TreeControl.Settings.FlattenNamespace)
					return LanguageManager.CurrentLanguage.ComposeFullName(ccObject);
				// Without flattening, a representant that is not a namespace gets an empty
				// caption.
				if(ccObject.Classification!=CodeCompletionClassification.Namespace)
					return String.Empty;
				else
					return ccObject.Name;
			}
		}
		
		public override bool UpdateVisibilityState(ItemVisibilityFlags flags)
		{
			if(!base.UpdateVisibilityState(flags))
				return false;
			ItemsLoaded= true;
			// An item with no children is hidden.
			if(!HasChildren)
				return false;
			// Scans from the last child to the first and stops at the first visible one.
			for(int i= this.Items.Count-1;i >= 0;i--)
				if(this.Items[i].ItemVisible)
					return true;
			return false;
		}
	}
}
