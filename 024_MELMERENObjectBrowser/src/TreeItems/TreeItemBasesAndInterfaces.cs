/*
 * Tree node under a type that groups the type's base class and interfaces as child nodes. Its
 * caption and hint come from one localized string that is read once for all instances. Children
 * are built in LoadItemsAtOnce. A class first gets the language's object type, then the declared
 * base type and each interface. A child is added only when its type literal resolves to a
 * consistent result. A literal with a preresolved result uses it; the others are resolved in the
 * context of the declaring object.
 */
using System;

using MELMEREN.CodeCompletion;
using MELMEREN.ObjectBrowser.Controls;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.Navigator;
using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;
using MELMEREN.Localization;

namespace MELMEREN.ObjectBrowser.TreeItems
{
 /// <summary>
 /// A tree item grouping base types and interfaces of a class.
 /// </summary>
 internal class TreeItemBasesAndInterfaces : BaseSourceCodeTreeItem
 {
  /// <summary>
  /// A hint displayed by the item.
  /// </summary>
  private static readonly string hintName;

  private TreeItemSourceCode baseTypeTreeItem;

  /// <summary>
  /// Static constructor.
  /// </summary>
  static TreeItemBasesAndInterfaces()
  {
   // Read when the type is first used, so every instance shows the same text.
   hintName =
    LocalizationManager.GetString("MELMEREN.ObjectBrowser.TreeItems.Hints.BaseAndInterfaces");
  }

  /// <summary>
  /// Constructor.
  /// </summary>
  /// <param name="resolution">Resolution.</param>
  public TreeItemBasesAndInterfaces(ICodeCompletionObjectResolution resolution)
   :
   base(resolution)
  {
   // The same class icon is used whether the node is expanded or collapsed.
   this.CollapsedImageIndex = this.ExpandedImageIndex = NavigatorTreeItem.ClassBrowserIconService.ClassIndex;
   this.Cells.Add(new TreeItemBasesAndInterfaces.CaptionCell(hintName));
   // The hint cell shows the caption in lower case.
   this.Cells.Add(new TreeCellHint(hintName.ToLower()));

   // The cref cell is inserted at index 2, so it must come after the two cells above.
   this.AddCrefCell();
  }

  protected override NavigatorTreeItem.ItemComparer.Category SortCategory
  {
   get
   {
    // Sorts as a grouper, and the empty sort string adds no further ordering key.
    return NavigatorTreeItem.ItemComparer.Category.Grouper;
   }
  }

  protected override string SortString
  {
   get
   {
    return string.Empty;
   }
  }

  /// <summary>
  /// As this element can have final children, it always have children.
  /// </summary>
  public override bool HasChildren
  {
   get
   {
    // Returns true without looking at the type, so the node can always be expanded.
    return true;
   }
  }

  protected override void LoadItemsAtOnce()
  {
   base.LoadItemsAtOnce();

   ItemVisibilityFlags flags = this.TreeControl.Settings.VisibilityFlags;

   ICodeCompletionObjectResolution parentResolution = this.Resolution;
   // For a class, object is added whatever base the class declares. Example: class Foo : Bar,
   // IDisposable yields children object, Bar and IDisposable, added in that order.
   if( this.Resolution.Count > 0 && this.Resolution.IsClassificationConsistent && this.Resolution.Representant.Object.Classification == CodeCompletionClassification.Class )
   {
    this.Items.Add(new ClassTreeItem(LanguageManager.CurrentLanguage.BuiltinTypes.objectT.CodeCompletionResolve(), flags));
   }
   ICodeCompletionObject parentObject;
   // Also sets parentObject, which becomes the resolver's context. A null result leaves only the
   // object node, if one was added.
   ICodeCompletionBaseTypes parentBaseTypes = Utility.GetBaseTypes(parentResolution, out parentObject);

   if (parentBaseTypes != null)
   {
    Resolver resolver = new Resolver(new ResolutionContext(parentObject));
    ITypeLiteral bt = parentBaseTypes.BaseType;

    // Interfaces are listed whether or not a base type literal exists.
    if (bt != null)
    {
     // The preresolved resolution is used when present; the resolver runs only when it is null.
     ICodeCompletionObjectResolution resolution = bt.PreresolvedResolution;
     if (resolution == null)
     {
      resolution = resolver.ResolveTypeLiteral(bt);
     }

     // Unresolved literals, and those whose matches differ in classification, are left out without
     // an error.
     if( resolution.Count > 0 && resolution.IsClassificationConsistent )
     {
      this.Items.Add(TypeDeclarationTreeItem.Create(resolution, flags));
     }
    }

     foreach (ITypeLiteral iface in parentBaseTypes.Interfaces)
     {
      ICodeCompletionObjectResolution resolution = iface.PreresolvedResolution;
      if (resolution == null)
      {
       resolution = resolver.ResolveTypeLiteral(iface);
      }

      if( resolution.Count > 0 && resolution.IsClassificationConsistent )
      {
       this.Items.Add(TypeDeclarationTreeItem.Create(resolution, flags));
      }
     }
   }
  }

  /// <summary>
  /// Caption cell whose text is the string it was built with.
  /// </summary>
  protected class CaptionCell : TreeCellCaption
  {
   private readonly string str;
   public CaptionCell(string str)
   {
    this.str = str;
   }

   protected override string CurrentText
   {
    get
    {
     return this.str;
    }
   }
  }
 }
}
