/*
 * A navigator tree node for a type whose declaration is unknown. It reuses TypeDeclarationTreeItem
 * construction and then appends a caption and a localized hint. It sorts under UnknownTypes. The
 * caption is only the resolved object's name. It takes no visibility flags and does not set
 * ItemVisible itself.
 */
using CC = MELMEREN.CodeCompletion;

using MELMEREN.Localization;
using MELMEREN.Windows.Forms;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Navigator;
using MELMEREN.SourceCode.Languages;

using System;

using Crownwood.DotNetMagic.Controls;
using WFC = System.Windows.Forms;



namespace MELMEREN.ObjectBrowser.TreeItems
{
   internal class UnknownTypeDeclarationTreeItem : TypeDeclarationTreeItem
	{

      private static string hintName;


      static UnknownTypeDeclarationTreeItem()
      {
         // This is loaded once, when the class is first used.
         hintName = LocalizationManager.GetString("MELMEREN.ObjectBrowser.TreeItems.Hints.UnknownType");
      }


      public UnknownTypeDeclarationTreeItem(CC.ICodeCompletionObjectResolution resolution)
			:base(resolution)
		{
         this.Cells.Add(new CaptionCell());
         this.Cells.Add(new TreeCellHint(hintName));         
		}


      protected override NavigatorTreeItem.ItemComparer.Category SortCategory
      {
         get
         {
            return NavigatorTreeItem.ItemComparer.Category.UnknownTypes;
			}
		}


		protected class CaptionCell : BaseSourceCodeTreeItem.BaseCaptionCell
		{


         protected override String CurrentText
         {
            get
            {
               UnknownTypeDeclarationTreeItem item = ((UnknownTypeDeclarationTreeItem) this.Item);
               CC.ICodeCompletionObjectResolution resolution = item.Resolution;
               CC.ICodeCompletionObject codeCompletionObject = resolution.Representant.Object;

               // Only the bare name is shown, with no parameter list and no language formatter.
               return codeCompletionObject.Name;
 				}
			}

		}

   }

}
