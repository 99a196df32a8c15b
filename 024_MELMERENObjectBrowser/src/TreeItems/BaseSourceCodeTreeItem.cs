using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.CodeCompletion;
using MELMEREN.ObjectBrowser.Controls;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.Navigator;
using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;
using MELMEREN.IDE.Services;
using MELMEREN.SourceCode.UserData;
using MELMEREN.SourceCode.ReflectedData;
using MELMEREN.IDE.Controls;
using MELMEREN.Localization;

namespace MELMEREN.ObjectBrowser.TreeItems
{
 /// <summary>
 /// A base class for tree item grouping class members.
 /// </summary>
 internal abstract class BaseSourceCodeTreeItem : TreeItemSourceCode
 {
  /// <summary>
  /// Constructor.
  /// </summary>
  /// <param name="resolution">Resolution.</param>
  public BaseSourceCodeTreeItem(ICodeCompletionObjectResolution resolution)
   :
   base (resolution)
  {

  }

  public virtual bool UpdateVisibilityState(ItemVisibilityFlags flags)
  {
   // Visibility depends only on this item's resolution and the given flags. Derived items may
   // override it to apply their own rule.
   return NavigatorTree.NavigatorTreeSettings.IsVisible(this.Resolution, flags);
  }
  
  protected NavigatorTree TreeControl
  {
   get
   {
    // Returns null when the owning tree is not a NavigatorTree; TreeControlSettings would then
    // throw NullReferenceException.
    return base.TreeControl as NavigatorTree;
   }
  }

  protected NavigatorTree.NavigatorTreeSettings TreeControlSettings
  {
   get
   {
    return this.TreeControl.Settings;
   }
  }

  /// <summary>
  /// Adds a column reserved for the declaration of the object.
  /// </summary>
  protected void AddCrefCell()
  {
   string cref = string.Empty;
   // This inserts at index 2, so the item must already have at least two cells; with fewer, Insert
   // throws ArgumentOutOfRangeException. Derived constructors add the caption and hint cells
   // first.
   this.Cells.Insert(2, new TreeCellHint(cref));
  }

  #region Menu

  protected int CollapsedImageIndex
  {
   get
   {
    return this._collapsedImageIndex;
   }
   set
   {
    this._collapsedImageIndex = value;
   }
  }
  protected int ExpandedImageIndex
  {
   get
   {
    return this._expandedImageIndex;
   }
   set
   {
    this._expandedImageIndex = value;
   }
  }
  public override int ImageIndex
  {
   get
   {
    // ImageIndex follows the expanded state, so set both indexes; an index left unset stays 0.
    if (!this.Expanded)
    {
     return this._collapsedImageIndex;
    }
    else
    {
     return this._expandedImageIndex;
    }
   }
  }
  private int _expandedImageIndex;
  private int _collapsedImageIndex;

  /// <summary>
  /// Displays upper-right info window with the object information.
  /// </summary>
  /// <param name="mode">Documentation display mode.</param>
  protected void DisplayInfo(DisplayModes mode)
  {
   // The casts assume the tree's parent is a NavigatorControl; any other parent throws
   // InvalidCastException.
   ObjectBrowserForm ow = ((NavigatorControl)this.TreeControl.Parent).ObjectBrowser;
   if (ow != null)
   {
    ow.InfoControl.DisplayInfo(this.Resolution, mode);
   }
  }

  public override ContextMenu CreateContextMenu
  {
   get
   {
    ContextMenu menu = new ContextMenu();
    MenuExtender me = new MenuExtender();
    IMenuIconService menuIcons = (IMenuIconService) XServiceManager.Services[typeof(IMenuIconService)];
    me.ImageList = menuIcons.Icons.ImageList;

    menu.MenuItems.Add(LocalizationManager.GetString("MELMEREN.ObjectBrowser.TreeItems.BaseSourceCodeTreeItem.Copy"), new System.EventHandler(this.OnCopy));
    // Index 0 is the Copy item only because it is added first into a fresh menu; reordering the
    // items would put the icon on the wrong entry.
    me.SetImageIndex(menu.MenuItems[0], menuIcons.Icons.GetImageIndex("Edit.Copy")); // 'Copy' action icon

    menu.MenuItems.Add("-");

    ICodeCompletionObjectResolution resolution = this.Resolution;
    // Overview is left out only for a consistent, non-empty resolution whose representant is a
    // namespace. Empty or inconsistent resolutions still get it.
    if (resolution.Count == 0 || !resolution.IsClassificationConsistent || !Utility.IsNamespace(resolution.Representant.Object.Classification))
    {
     menu.MenuItems.Add(LocalizationManager.GetString("MELMEREN.ObjectBrowser.TreeItems.BaseSourceCodeTreeItem.DisplayOverview"), new System.EventHandler(this.OnDisplayOverview));
    }
    // Members and SDK items are kept in fields so ContextMenuPopup can enable or disable them each
    // time the menu opens.
    menu.MenuItems.Add(this.members = new MenuItem(LocalizationManager.GetString("MELMEREN.ObjectBrowser.TreeItems.BaseSourceCodeTreeItem.DisplayMembers"), new System.EventHandler(this.OnDisplayMembers)));

    menu.MenuItems.Add("-");

    menu.MenuItems.Add(this.sdkRef = new MenuItem(LocalizationManager.GetString("MELMEREN.ObjectBrowser.TreeItems.BaseSourceCodeTreeItem.DisplayLocalSDKDoc"), new System.EventHandler(this.OnDisplaySdkReference)));
    sdkRef.Enabled = false;

    foreach (MenuItem mi in menu.MenuItems)
    {
     me.SetExtEnable(mi, true);
    }
    // Mnemonics are generated after every item exists, so each item gets an access key that does
    // not clash with the others.
    MELMEREN.Windows.Forms.MnemonicGenerator.GenerateMnemonic(menu);

    menu.Popup += new EventHandler(this.ContextMenuPopup);

    return menu;
   }
  }

  private void OnCopy(object sender, EventArgs e)
  {
   try
   {
    Clipboard.SetDataObject(this.ItemFullName);
   }
   catch(Exception x)
   {
    HandledExceptionForm.ShowHandledException(x);
   }
  }

  private void OnDisplayOverview(object sender, EventArgs e)
  {
   this.DisplayInfo(DisplayModes.Overview);
  }

  private void OnDisplayMembers(object sender, EventArgs e)
  {
   this.DisplayInfo(DisplayModes.Members);
  }

  /// <summary>
  /// Open doc for object within its own assembly.
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void OnDisplaySdkReference(object sender, EventArgs e)
  {
   this.DisplayInfo(DisplayModes.SdkReference);
  }

  protected virtual void ContextMenuPopup(object sender, EventArgs e)
  {
   // detect system assemblies
   bool isSystemAssembly = false;
   bool methodAvailable = false;
   if (this.resolution.Count > 0 && this.resolution.IsClassificationConsistent)
   {
    ICodeCompletionObject ccObject = this.resolution.Representant.Object;

    methodAvailable = Utility.IsTypeDeclaration(ccObject.Classification);

    ICodeCompletionObject rootObject = Utility.GetCompilationUnit(ccObject);
    SourceCode.ReflectedData.RootNamespace rootnamespace = rootObject.UnderlyingObject as SourceCode.ReflectedData.RootNamespace;
    if (rootnamespace != null)
    {
     // The comparison is on the lowercased simple name. mscorlib, any name starting with "system",
     // and any name starting with "microsoft." count as system assemblies.
     string asmName = rootnamespace.Assembly.Name.Value.ToLower();
     if (asmName == "mscorlib" || asmName.StartsWith("system") || asmName.StartsWith("microsoft."))
     {
      isSystemAssembly = true;
     }
    }
   }

   // SDK reference is enabled only for those system assemblies, and Members only for type
   // declarations; everything else is disabled on each popup.
   this.sdkRef.Enabled = isSystemAssembly;
   this.members.Enabled = methodAvailable;
  }

  private MenuItem sdkRef;
  private MenuItem members;

  #endregion

  protected abstract class BaseCaptionCell : TreeCellCaption
  {
   /// <summary>
   /// Colors used to display controls are mostly defined in this property!
   /// </summary>
   protected override Color TextColor
   {
    get
    {
     ICodeCompletionObjectResolution resolution = ((BaseSourceCodeTreeItem) this.Item).Resolution;
     if( resolution.Count > 0 && resolution.IsClassificationConsistent )
     {
      ICodeCompletionObject resObj = resolution.Representant.Object;

      // user data - no color changes
      if (resObj.UnderlyingObject is MELMEREN.SourceCode.UserData.DataObject)
      {
       return base.TextColor;
      }

      // change color of tree item based on flags
      // skip all our own reflector sources
      if ((resObj.Additionals & (CodeCompletionAdditionals.HasError | CodeCompletionAdditionals.HasWarning)) == 0)
      {
       TreeControl tc = this.Item.TreeControl;
       bool isFocused = (tc != null && tc.Focused);
       bool isSelected = this.Item.IsSelected;
       // Gray is used unless the item is both selected and the tree has focus; a focused, selected
       // item gets the highlight text color.
       if (!isFocused|| !isSelected)
       {
        return Color.DarkGray;      // Standard: SystemColors.GrayText/ControlDark non-selected non-focused items
       }
       else
       {
        return SystemColors.HighlightText;     // Standard: SystemColosr.HighlightText selected and focused item
       }
      }
     }
     return base.TextColor;
    }
   }
  }
  
  /// <summary>
  /// Utility class for determining whether a symbolic is a container or not.
  /// We can't use ICodeCompletionResult for this, because we need a result with an early stop of iteration.
  /// Eg. if we find a way to detect the first element of such a hierarchy as not empty. ICodeCompletionResult
  /// won't help in this situation, just because there is no way to stop iteration.
  /// </summary>
  protected abstract class AbstractCodeCompletionContainerEmptynessTester : ICodeCompletionResult
  {
   protected AbstractCodeCompletionContainerEmptynessTester()
   {
   }

   /// <summary>
   /// Returns true when ListContainer finishes without reporting any child, meaning the container
   /// is empty. The first Add throws StopException, which ends the listing early and returns false.
   /// </summary>
   public bool TestEmptyness()
   {
    try
    {
     ListContainer();
     return true;
    }
    catch(StopException)
    {
     return false;
    }
   }

   protected abstract void ListContainer();

   private class StopException : Exception
   {
    public StopException()
    {
    }
   }

   void ICodeCompletionResult.Add(ICodeCompletionObject ccObject)
   {
    throw new StopException();
   }
  }
 }
}
