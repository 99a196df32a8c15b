/*
 * A navigator tree node for a constructor. It is visible only when the Constructors flag is set
 * and the base check agrees. Its icon comes from ClassBrowserIconService for the resolved object,
 * and its cells are a caption, a shared localized hint and a cref cell. It sorts in the
 * Constructors category, keyed by the declaring type's name. The caption joins that name with a
 * parameter list formatted by the current language.
 */
using CC = MELMEREN.CodeCompletion;

using MELMEREN.Localization;
using MELMEREN.Windows.Forms;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Data;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.Navigator;

using System;
using System.Globalization;

using WFC = System.Windows.Forms;



namespace MELMEREN.ObjectBrowser.TreeItems
{
	/// <summary>
	/// Class <see cref="ConstructorTreeItem"/> is used to specify a constructor inside type declaration
   /// </summary>
	internal class ConstructorTreeItem : BaseTypeMemberTreeItem
	{


      public override bool UpdateVisibilityState(ItemVisibilityFlags flags)
      {
         // The && short-circuits, so without the Constructors bit the base check is never
         // consulted and the result is false.
         return ((flags & ItemVisibilityFlags.Constructors) == ItemVisibilityFlags.Constructors) && base.UpdateVisibilityState (flags);
      }


      /// <summary>
      /// This is loaded once by the static constructor and shared by every instance.
      /// </summary>
      private static string hintName;
      

      static ConstructorTreeItem()
      {
         hintName = LocalizationManager.GetString("MELMEREN.ObjectBrowser.TreeItems.Hints.Constructor");
      }


      public ConstructorTreeItem(CC.ICodeCompletionObjectResolution resolution, ItemVisibilityFlags flags)
			:base(resolution)
		{
			// Visibility is fixed from the flags passed at construction, before any cells are
			// added.
			this.ItemVisible = this.UpdateVisibilityState(flags);

         this.CollapsedImageIndex =
         this.ExpandedImageIndex = ClassBrowserIconService.GetIcon(this.ResolutionRepresentant.Object);

		   this.Cells.Add(new CaptionCell());
         this.Cells.Add(new TreeCellHint(ConstructorTreeItem.hintName));
         this.AddCrefCell();
      }


      protected override NavigatorTreeItem.ItemComparer.Category SortCategory
      {
         get
         {
            return NavigatorTreeItem.ItemComparer.Category.Constructors;
			}
		}


      protected override String SortString
      {
         get
         {
            CC.ICodeCompletionObjectResolution resolution = this.Resolution;
            // The key is the enclosing type's name, not the constructor's, so all constructors of
            // one type share a sort string.
            CC.ICodeCompletionObject codeCompletionObject = resolution.Representant.Object.Parent;

            return codeCompletionObject.Name;
         }

		}


      protected class CaptionCell : BaseSourceCodeTreeItem.BaseCaptionCell
      {


         protected override String CurrentText
         {
			   get
			   {
               ConstructorTreeItem cti = (ConstructorTreeItem) this.Item;
               CC.ICodeCompletionObjectResolution resolution = cti.Resolution;
               CC.ICodeCompletionObject codeCompletionObject = resolution.Representant.Object;
               CC.ICodeCompletionObject codeCompletionObjectParent = codeCompletionObject.Parent;

               ILanguageFormatter formatter = LanguageManager.CurrentLanguage.CreateFormatter();
               // For example, a parent named Foo with a formatted list "int x" gives the caption
               // "Foo (int x)", built with the invariant culture.
               String formalParameterList = formatter.FormatFormalParameterList(codeCompletionObject.FormalParameters, false, false, true);

               return String.Format(CultureInfo.InvariantCulture, "{0} ({1})", codeCompletionObjectParent.Name, formalParameterList);
            }
			}
		}

   }

}
