/*
 * A navigator tree node for a type constructor. It derives directly from BaseSourceCodeTreeItem,
 * and its visibility needs the TypeConstructors flag plus the base check. It sorts in the
 * TypeConstructors category by the enclosing type's name. Its caption reuses that sort string with
 * " ()" appended. The caption is drawn in dark gray except when the node is selected in a focused
 * tree.
 */
using CC = MELMEREN.CodeCompletion;

using MELMEREN.Localization;
using MELMEREN.Windows.Forms;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Data;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.Navigator;

using System;
using System.Drawing;
using System.Globalization;

using WFC = System.Windows.Forms;



namespace MELMEREN.ObjectBrowser.TreeItems
{
	internal class TypeConstructorTreeItem : BaseSourceCodeTreeItem
	{


      static private string hintName;


      static TypeConstructorTreeItem()
      {
         TypeConstructorTreeItem.hintName = LocalizationManager.GetString("MELMEREN.ObjectBrowser.TreeItems.Hints.TypeConstructor");
      }


      /// <summary>
      /// ItemVisible is computed first, from this class's override, and then the icon and the
      /// caption, hint and cref cells are added.
      /// </summary>
      public TypeConstructorTreeItem(CC.ICodeCompletionObjectResolution resolution, ItemVisibilityFlags flags)
			:base(resolution)
		{
			this.ItemVisible = this.UpdateVisibilityState(flags);

         this.CollapsedImageIndex =
         this.ExpandedImageIndex = ClassBrowserIconService.GetIcon(this.ResolutionRepresentant.Object);
         this.Cells.Add(new CaptionCell());
         this.Cells.Add(new TreeCellHint(TypeConstructorTreeItem.hintName));
         this.AddCrefCell();
      }


      protected override NavigatorTreeItem.ItemComparer.Category SortCategory
      {
         get
         {
            return NavigatorTreeItem.ItemComparer.Category.TypeConstructors;
			}
		}


      protected override String SortString
      {
         get
         {
            // The parent of the resolved object supplies the name, so the key is the declaring
            // type's name.
            CC.ICodeCompletionObjectResolution resolution = this.Resolution;
            CC.ICodeCompletionObject codeCompletionObject = resolution.Representant.Object.Parent;

            return codeCompletionObject.Name;
         }

		}


      public override bool UpdateVisibilityState(ItemVisibilityFlags flags)
      {
			// Without the TypeConstructors bit, the base check is not evaluated.
			return ((flags & ItemVisibilityFlags.TypeConstructors) == ItemVisibilityFlags.TypeConstructors) && base.UpdateVisibilityState (flags);
		}


      protected class CaptionCell : BaseSourceCodeTreeItem.BaseCaptionCell
      {


         /// <summary>
         /// Text color
         /// </summary>
         protected override Color TextColor
         {
            get
            {
               // TreeControl can be null when the item is not attached, so it is checked before
               // Focused is read.
               WFC.Control container = this.Item.TreeControl;
               
               // A selected item in an unfocused tree still gets dark gray; highlight text needs
               // both focus and selection.
               if ( container != null &&
                    container.Focused &&
                    this.Item.IsSelected )
               {
                  return SystemColors.HighlightText;
               }
               else
               {
                  return Color.DarkGray;
               }
            }
         }


         protected override String CurrentText
         {
            get
            {
               TypeConstructorTreeItem treeItem = ((TypeConstructorTreeItem) this.Item);

               // For example, a SortString of Foo produces "Foo ()".
               return String.Format(CultureInfo.InvariantCulture, "{0} ()", treeItem.SortString);
            }
         }
      }

   }

}
