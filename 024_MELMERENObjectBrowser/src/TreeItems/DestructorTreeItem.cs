/*
 * A navigator tree node for a destructor. It is shown only when the Destructors flag is set and
 * the base check agrees. Both its caption and its sort key are the fixed text "Finalize() : void",
 * so every destructor node reads and sorts the same within its category. It adds a caption and a
 * localized hint but no cref cell.
 */
using MELMEREN.Localization;
using MELMEREN.Windows.Forms;
using MELMEREN.SourceCode.Navigator;

using System;

using Crownwood.DotNetMagic.Controls;
using WFC = System.Windows.Forms;



namespace MELMEREN.ObjectBrowser.TreeItems
{
   internal class DestructorTreeItem : BaseTypeMemberTreeItem
	{

      private static String hintName;


      public override bool UpdateVisibilityState(ItemVisibilityFlags flags)
      {
         // Without the Destructors bit, the base check is skipped and the result is false.
         return ((flags & ItemVisibilityFlags.Destructors) == ItemVisibilityFlags.Destructors) && base.UpdateVisibilityState (flags);
      }


      static DestructorTreeItem()
      {
         // This is read once per type, not per node.
         DestructorTreeItem.hintName = LocalizationManager.GetString("MELMEREN.ObjectBrowser.TreeItems.Hints.Destructor");
      }


      public DestructorTreeItem(MELMEREN.CodeCompletion.ICodeCompletionObjectResolution resolution, ItemVisibilityFlags flags)
			:base(resolution)
		{
			this.ItemVisible = UpdateVisibilityState(flags);
         this.Cells.Add(new CaptionCell());
         this.Cells.Add(new TreeCellHint(DestructorTreeItem.hintName));

         this.CollapsedImageIndex =
         this.ExpandedImageIndex = ClassBrowserIconService.GetIcon(this.ResolutionRepresentant.Object);
      }


      protected override NavigatorTreeItem.ItemComparer.Category SortCategory
      {
         get
         {
            return NavigatorTreeItem.ItemComparer.Category.Destructors;
			}
		}


      protected override String SortString
      {
         get
         {
				// A constant key makes all destructors compare equal by string inside the
				// Destructors category.
				return "Finalize() : void";
         }

		}


		protected class CaptionCell : BaseSourceCodeTreeItem.BaseCaptionCell
		{


         protected override String CurrentText
         {
            get
            {
               return "Finalize() : void";
				}
			}


		}


   }

}
