/*
 * Builds and shows the right-click menu of the Baltie editor control for the glyphs under the
 * pointer, and runs the chosen command against that control. ShowContextMenu is the entry point:
 * on first use it creates the reusable menu items through Initialize, then on every opening it
 * discards the previous menu, stores the glyph array and calls BuildContextMenu to assemble a
 * fresh ContextMenu from those items. While building, each glyph is handed this object as a
 * provider so it can add its own items, and the control gets a final hook before mnemonics and
 * read-only disabling are applied. The click handlers read the stored glyphs back through
 * GetActualGlyphs, so they act on the selection the menu was opened for.
 */
namespace MELMEREN.Baltie4.Editor
{
	using System;
	using MELMEREN.IDE.Services;
	using MELMEREN.Windows.Forms;
	using MELMEREN.Localization;
	using MELMEREN.TextDocument;
	using MELMEREN.XUtility;
	using System.Windows.Forms;
	using MELMEREN.Baltie4.Editor.Glyphs;
	using MELMEREN.Baltie4.Editor.Glyphs.Data;
	using MELMEREN.SourceCode;

	/// <summary>
	/// Serves both as the strategy the control calls to open a menu and as the provider handed to
	/// glyphs, which reach the menu, its items and the memorizer through the public members.
	/// </summary>
	internal class ContextMenuStrategy : IContextMenuStrategy, IContextMenuProvider
	{
		/// <summary>
		/// The editor this menu serves; every handler reads state from it or sends commands to it.
		/// </summary>
		public readonly BaltieEditorControl Control;

		/// <summary>
		/// Replaced on every ShowContextMenu and null until the first opening.
		/// </summary>
		private ContextMenu contextMenu;
		/// <summary>
		/// Item instances created once by Initialize and re-added to each new menu; their Enabled
		/// and Visible flags carry over between openings unless BuildContextMenu sets them again.
		/// </summary>
		private System.Windows.Forms.MenuItem cut;
		private System.Windows.Forms.MenuItem paste;
		private System.Windows.Forms.MenuItem copy;
		private System.Windows.Forms.MenuItem miZoom;
		private System.Windows.Forms.MenuItem miZoom400;
		private System.Windows.Forms.MenuItem miZoom200;
		private System.Windows.Forms.MenuItem miZoom150;
		private System.Windows.Forms.MenuItem miZoom125;
		private System.Windows.Forms.MenuItem miZoom100;
		private System.Windows.Forms.MenuItem miZoom75;
		private System.Windows.Forms.MenuItem miZoom50;
		private System.Windows.Forms.MenuItem miZoomIn;
		private System.Windows.Forms.MenuItem miZoomOut;
		private System.Windows.Forms.MenuItem delete;
		private System.Windows.Forms.MenuItem commentSelection;
		private System.Windows.Forms.MenuItem uncommentSelection;
		private System.Windows.Forms.MenuItem findAndReplace;
		private System.Windows.Forms.MenuItem replace;
		private System.Windows.Forms.MenuItem find;
		private System.Windows.Forms.MenuItem help;
		private System.Windows.Forms.MenuItem findUsage;
		private System.Windows.Forms.MenuItem showInOB;
		/// <summary>
		/// Set by Initialize so that item creation and the LocalizationChanged subscription happen
		/// only once per instance.
		/// </summary>
		private bool initialized;

		/// <summary>
		/// Glyphs passed to the latest ShowContextMenu call; may be null or empty, so the handlers
		/// that use the first element check for both first.
		/// </summary>
		MELMEREN.Baltie4.Editor.Glyphs.Glyph[] glyphs;

		/// <summary>
		/// A new MemorizerImpl is created for each build after the old one is dropped, so glyph
		/// code reading Memorizer sees state for the current opening only.
		/// </summary>
		private MELMEREN.SourceCode.Memorizer memorizer;

		public System.Windows.Forms.ContextMenu ContextMenu
		{
			get
			{
		return this.contextMenu;
			}
		}
		/// <summary>
		/// Lets glyphs add items straight into the menu being built; valid only after
		/// BuildContextMenu has created the menu.
		/// </summary>
		public System.Windows.Forms.Menu.MenuItemCollection MenuItems
		{
			get
			{
				return this.contextMenu.MenuItems;
			}
		}
		public MELMEREN.Baltie4.Editor.Glyphs.Glyph[] GetActualGlyphs()
		{
			return this.glyphs;
		}
		
		public MELMEREN.SourceCode.Memorizer Memorizer
		{
			get
			{
				return this.memorizer;
			}
		}

		/// <summary>
		/// Opens help on the first glyph's command keyword; with no glyphs it falls back to the
		/// general help.
		/// </summary>
		private void OnHelp(object sender, System.EventArgs e)
		{
			MELMEREN.Baltie4.Editor.Glyphs.Glyph[] currentGlyphs = this.GetActualGlyphs();

			if(currentGlyphs != null && currentGlyphs.Length > 0)
			{
				MELMEREN.Windows.Forms.ApplicationManager.ShowHelp(currentGlyphs[0].IconCommand.HelpKeyword);
				return;
			}

			MELMEREN.Windows.Forms.ApplicationManager.ShowHelp();
		}

		/// <summary>
		/// Searches for examples of the first glyph's command using the control's clipboard engine;
		/// does nothing when no glyph was stored.
		/// </summary>
		private void OnFindUsage(object sender, System.EventArgs e)
		{
			MELMEREN.Baltie4.Editor.Glyphs.Glyph[] currentGlyphs = this.GetActualGlyphs();

			if(currentGlyphs != null && currentGlyphs.Length > 0)
			{
				new MELMEREN.Baltie4.Editor.Glyphs.Data.SearchExamplesEngine(this.Control.ClipboardEngine).SearchFor(currentGlyphs[0].IconCommand, this.Control);
			}
		}

		/// <summary>
		/// Resolves the first glyph to its documentation object and, when that is a code object,
		/// opens it in the object browser.
		/// </summary>
		private void OnShowInOB(object sender, System.EventArgs e)
		{
			MELMEREN.Baltie4.Editor.Glyphs.Glyph[] currentGlyphs = this.GetActualGlyphs();

			if(currentGlyphs != null && currentGlyphs.Length > 0)
			{
				MELMEREN.Baltie4.Editor.Glyphs.Data.XmlDocumentationDynamicHelpProvider provider = new MELMEREN.Baltie4.Editor.Glyphs.Data.XmlDocumentationDynamicHelpProvider();
				// The constraint is set before Initialize, so it is already in place when the
				// provider resolves the glyph.
				provider.TemplateCategoryConstraint = currentGlyphs[0].IconCommand.CurrentTemplateCategory;
				provider.Initialize(currentGlyphs[0]);

				if(provider.CurrentCCObject != null)
				{
					if(provider.CurrentCCObject is ICodeObject)
					{
						// The current project's references are handed to the browser before
						// NavigateTo; without the service or a project this step is skipped and
						// navigation still runs.
						MELMEREN.IDE.Services.IProjectService ps2 = (MELMEREN.IDE.Services.IProjectService) XServiceManager.Services[typeof(MELMEREN.IDE.Services.IProjectService)];
				
						if(ps2 != null && ps2.CurrentProject != null)
						{
							MELMEREN.ObjectBrowser.ObjectBrowser.Instance.AddReferences(ps2.CurrentProject.References);
						}

						MELMEREN.ObjectBrowser.ObjectBrowser.Instance.NavigateTo(ApplicationManager.ApplicationMainForm, provider.CurrentCCObject);
					}
					// A resolved object that is not an ICodeObject ends here with no message; only
					// a null result shows the error box.
					return;
				}
				else
				{
					MessageBox.Show(this.Control, LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.CannotOpenOB"), ApplicationManager.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Both find handlers do nothing when the control has no find-and-replace strategy, which
		/// is also the case in which BuildContextMenu leaves the submenu out.
		/// </summary>
		private void OnFind(object sender, System.EventArgs e)
		{
			if(this.Control.FindAndReplaceStrategy != null)
			{
				this.Control.FindAndReplaceStrategy.Find();
			}
		}

		private void OnReplace(object sender, System.EventArgs e)
		{
			if(this.Control.FindAndReplaceStrategy != null)
			{
				this.Control.FindAndReplaceStrategy.Replace();
			}
		}

		private void OnPaste(object sender, System.EventArgs e)
		{
			this.Control.ClipboardEngine.Paste();
		}

		/// <summary>
		/// Copy and Cut do not touch the clipboard: both only ask the unavailable-function notifier
		/// service to report, matching the SetDEMOMenuItem marks placed on these two items in
		/// BuildContextMenu.
		/// </summary>
		private void OnCopy(object sender, System.EventArgs e)
		{
			IDemoUnavailableFunctionNotifierService service = (MELMEREN.IDE.Services.IDemoUnavailableFunctionNotifierService) XServiceManager.Services[typeof(MELMEREN.IDE.Services.IDemoUnavailableFunctionNotifierService)];
			service.ReportUnavailableFunction();
		}

		private void OnCut(object sender, System.EventArgs e)
		{
			IDemoUnavailableFunctionNotifierService service = (MELMEREN.IDE.Services.IDemoUnavailableFunctionNotifierService) XServiceManager.Services[typeof(MELMEREN.IDE.Services.IDemoUnavailableFunctionNotifierService)];
			service.ReportUnavailableFunction();
		}

		/// <summary>
		/// Passes the stored array to the clipboard engine as it is; when the menu was opened with
		/// null glyphs the Delete item is disabled, so this path is not offered then.
		/// </summary>
		private void OnDelete(object sender, System.EventArgs e)
		{
			MELMEREN.Baltie4.Editor.Glyphs.Glyph[] _glyphs = this.GetActualGlyphs();
			this.Control.ClipboardEngine.Delete(_glyphs);
		}

		/// <summary>
		/// Both comment handlers hand the stored glyphs to the control, which does the commenting.
		/// </summary>
		private void OnCommentSelection(object sender, System.EventArgs e)
		{
			this.Control.CommentSelection(this.GetActualGlyphs());
		}

		private void OnUncommentSelection(object sender, System.EventArgs e)
		{
			this.Control.UncommentSelection(this.GetActualGlyphs());
		}

		public ContextMenuStrategy(BaltieEditorControl control)
		{
			this.Control = control;
		}

		/// <summary>
		/// Icon service and owner-draw extender of the current menu; both are replaced on each
		/// build, and the old extender is cleared and dropped in ShowContextMenu.
		/// </summary>
		private MELMEREN.IDE.Services.IMenuIconService service = null;
		private MELMEREN.Windows.Forms.MenuExtender menuExtender1 = null;

		/// <summary>
		/// Lets glyph code set or remove an icon on an item while the menu is being built. A null
		/// index turns the extender off for the item; otherwise the named icon's index is looked up
		/// in the icon service. Without an extender or icon service the call does nothing, and
		/// because BuildContextMenu creates the new extender before glyphs are asked, calls made
		/// from OnBuildContextMenu reach the new one.
		/// </summary>
		public void SetImageIndex(MenuItem item, string index)
		{
			if(item == null)
			throw new ArgumentNullException("item");
    
			if(this.menuExtender1 != null && this.service != null)
			{
				if(index == null)
				{
					this.menuExtender1.SetExtEnable(item, false);
				}
				else
				{
					this.menuExtender1.SetExtEnable(item, true);
					this.menuExtender1.SetImageIndex(item, this.service.Icons.GetImageIndex(index));
				}
			}
		}

		/// <summary>
		/// Run as the last step of a build so that read-only or viewer mode overrides any earlier
		/// enabling; it only sets Enabled to false, never back to true.
		/// </summary>
		private void DisableIfReadOnly(System.Windows.Forms.MenuItem menuItem)
		{
			if(this.Control.IsReadOnly || this.Control.IsViewerMode)
			{
				menuItem.Enabled = false;
			}
		}		
			
		/// <summary>
		/// Assembles a new menu in a fixed order: glyph items, comment items, edit items with zoom,
		/// find and replace, help and glyph lookups, then the control's hook. Separators are added
		/// only when the menu already holds items, so none leads the menu.
		/// </summary>
		protected virtual void BuildContextMenu(MELMEREN.Baltie4.Editor.Glyphs.Glyph[] glyphs)
		{
			this.contextMenu = new ContextMenu();
			this.memorizer = new MELMEREN.SourceCode.MemorizerImpl();

			// Delete, cut and copy start enabled only when a glyph array was given; paste follows
			// whether the clipboard engine reports something it can paste.
			this.delete.Enabled = !(glyphs == null);
			this.cut.Enabled    = !(glyphs == null);
			this.copy.Enabled   = !(glyphs == null);
			this.paste.Enabled  = this.Control.ClipboardEngine.CanPaste();

			this.service = XServiceManager.Services.GetService(typeof(IMenuIconService)) as IMenuIconService;
			// The extender uses the system font; images come from the icon service only when one
			// is registered, and without it no icons are set here.
			this.menuExtender1 = new MenuExtender();
			this.menuExtender1.Font = null;
			this.menuExtender1.SystemFont = true;

			if(this.service != null)
			{
				this.menuExtender1.ImageList = this.service.Icons.ImageList;

				this.menuExtender1.SetExtEnable(this.uncommentSelection, true);
				this.menuExtender1.SetImageIndex(this.uncommentSelection, this.service.Icons.GetImageIndex("Edit.UncommentSelection"));

				this.menuExtender1.SetExtEnable(this.commentSelection, true);
				this.menuExtender1.SetImageIndex(this.commentSelection, this.service.Icons.GetImageIndex("Edit.CommentSelection"));

				this.menuExtender1.SetImageIndex(this.findAndReplace, this.service.Icons.GetImageIndex("Edit.Find"));
    this.menuExtender1.SetExtEnable(this.findAndReplace, true);
    this.menuExtender1.SetImageIndex(this.find, this.service.Icons.GetImageIndex("Edit.Find"));
    this.menuExtender1.SetExtEnable(this.find, true);
    this.menuExtender1.SetExtEnable(this.replace, true);
    this.menuExtender1.SetImageIndex(this.replace, this.service.Icons.GetImageIndex("Edit.Replace"));
    this.menuExtender1.SetExtEnable(this.delete, true);
    this.menuExtender1.SetImageIndex(this.delete, this.service.Icons.GetImageIndex("Edit.Delete"));
    this.menuExtender1.SetExtEnable(this.cut, true);
    this.menuExtender1.SetImageIndex(this.cut, this.service.Icons.GetImageIndex("Edit.Cut"));
    this.menuExtender1.SetExtEnable(this.copy, true);
    this.menuExtender1.SetImageIndex(this.copy, this.service.Icons.GetImageIndex("Edit.Copy"));
    this.menuExtender1.SetExtEnable(this.paste, true);
    this.menuExtender1.SetImageIndex(this.paste, this.service.Icons.GetImageIndex("Edit.Paste"));
    this.menuExtender1.SetExtEnable(this.help, true);
    this.menuExtender1.SetImageIndex(this.help, this.service.Icons.GetImageIndex("Help.Help"));
    this.menuExtender1.SetExtEnable(this.showInOB, true);
    this.menuExtender1.SetImageIndex(this.showInOB, this.service.Icons.GetImageIndex("View.ObjectBrowser"));
    this.menuExtender1.SetExtEnable(this.findUsage, true);
			}

   // Cut and copy are marked as demo items on the extender whether or not an icon service exists.
   this.menuExtender1.SetDEMOMenuItem(this.cut);
   this.menuExtender1.SetDEMOMenuItem(this.copy);

   // In viewer or read-only mode glyphs are not asked for items and the menu starts with only copy
   // and zoom.
   if(!Control.IsViewerMode && !Control.IsReadOnly)
   {
    if(glyphs != null)
    {
     foreach(MELMEREN.Baltie4.Editor.Glyphs.Glyph glyph in glyphs)
     {
      if(glyph != null)
      {
       // Each non-null glyph gets this object and the whole selection, so it can add items, set
       // icons through SetImageIndex and use the memorizer.
       glyph.OnBuildContextMenu (this, glyphs);

       // The right side is always false here because CanRemove was just found false, so one glyph
       // that cannot be removed disables cut and delete for the whole selection; later glyphs
       // never turn them back on.
       if(!glyph.CanRemove)
        this.cut.Enabled = delete.Enabled = glyph.CanRemove && !Control.IsViewerMode && !Control.IsReadOnly;
      }
     }

     // A missing designer variable counts as allowed; a present one is cast to bool.
     if(Control.DesignerVariables["Behavior.AllowCommentSelection"] == null || (bool) Control.DesignerVariables["Behavior.AllowCommentSelection"])
     {
      if(this.contextMenu.MenuItems.Count > 0)
      {
       this.contextMenu.MenuItems.Add(new System.Windows.Forms.MenuItem("-"));
      }
      this.contextMenu.MenuItems.Add(commentSelection);
      this.contextMenu.MenuItems.Add(uncommentSelection);
     }
    }

    if(this.contextMenu.MenuItems.Count > 0)
    {
     this.contextMenu.MenuItems.Add(new System.Windows.Forms.MenuItem("-"));
    }
    // The editable layout is cut, copy, paste, delete, a separator and the zoom submenu.
    this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
     this.cut,
     this.copy,
     this.paste,
     this.delete,
     new System.Windows.Forms.MenuItem("-"),
     miZoom});
   }
   else
   {
    this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
     this.copy,
     miZoom});
   }

   // Same rule for find and replace: missing means allowed. After the edit items the menu is never
   // empty, so the separator before this submenu is always added.
   if(Control.DesignerVariables["Behavior.AllowFindAndReplace"] == null || (bool) Control.DesignerVariables["Behavior.AllowFindAndReplace"])
   {
    if(this.Control.FindAndReplaceStrategy != null)
    {
     if(this.contextMenu.MenuItems.Count > 0)
     {
      this.contextMenu.MenuItems.Add(new System.Windows.Forms.MenuItem("-"));
     }

     // Replace stays in the submenu but is hidden in read-only and viewer mode, leaving only Find
     // visible there.
     this.replace.Visible = !this.Control.IsReadOnly && !this.Control.IsViewerMode;
     this.contextMenu.MenuItems.Add(this.findAndReplace);
    }
   }

   if(this.contextMenu.MenuItems.Count > 0)
   {
    this.contextMenu.MenuItems.Add(new System.Windows.Forms.MenuItem("-"));
   }
   this.contextMenu.MenuItems.Add(this.help);
   // Find usage needs at least one glyph; show-in-object-browser also needs the first glyph's
   // command to have non-empty dynamic help.
   if(glyphs != null && glyphs.Length > 0)
   {
    this.contextMenu.MenuItems.Add("-");
    this.contextMenu.MenuItems.Add(this.findUsage);
    if(glyphs[0].IconCommand.DynamicHelp != null && glyphs[0].IconCommand.DynamicHelp.Length != 0)
    {
     this.contextMenu.MenuItems.Add(this.showInOB);
    }
   }

   // The control gets the finished menu last, so items it adds come after help and are still
   // covered by the extender pass and mnemonic generation below.
   this.Control.OnBuildingContextMenu(glyphs, this.ContextMenu);

   // Only top-level items are switched on in the extender here; submenu items keep the settings
   // made above.
   foreach(System.Windows.Forms.MenuItem item in this.contextMenu.MenuItems)
   {
    if(item.Text != "-")
    {
     this.menuExtender1.SetExtEnable(item, true);
    }
   }

			// Mnemonics are generated once every item, including those from glyphs and the
			// control, is in place, so every caption takes part.
			MELMEREN.Windows.Forms.MnemonicGenerator.GenerateMnemonic(this.ContextMenu);

   DisableIfReadOnly(this.cut);
   DisableIfReadOnly(this.delete);
   DisableIfReadOnly(this.paste);
   DisableIfReadOnly(this.uncommentSelection);
   DisableIfReadOnly(this.replace);
   DisableIfReadOnly(this.commentSelection);
		}


		/// <summary>
		/// Creates the shared menu items once and wires their click handlers, shortcuts and
		/// localized captions. Owner drawing is turned on for the edit and find items only when an
		/// icon service is registered, while the two comment items are owner-drawn in every case.
		/// </summary>
		private void Initialize()
		{
			if(this.initialized)
			{
				return;
			}

			this.initialized = true;

			IMenuIconService svc = XServiceManager.Services.GetService(typeof(MELMEREN.IDE.Services.IMenuIconService)) as MELMEREN.IDE.Services.IMenuIconService;

			// Prepare menu items
			this.Control.LocalizationChanged += new EventHandler(control_LocalizationChanged);

			this.cut = new System.Windows.Forms.MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Cut"));
			this.cut.Click +=new EventHandler(this.OnCut);
			this.cut.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
			if(svc != null)
			{
				this.cut.OwnerDraw = true;
			}

			this.copy = new System.Windows.Forms.MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Copy"));
			this.copy.Click +=new EventHandler(this.OnCopy);
			this.copy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;

			this.miZoom = new System.Windows.Forms.MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Zoom"));
			this.miZoom400 = new System.Windows.Forms.MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Zoom400"), new System.EventHandler(this.OnZoom400));
			this.miZoom200 = new System.Windows.Forms.MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Zoom200"), new System.EventHandler(this.OnZoom200));
			this.miZoom150 = new System.Windows.Forms.MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Zoom150"), new System.EventHandler(this.OnZoom150));
			this.miZoom125 = new System.Windows.Forms.MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Zoom125"), new System.EventHandler(this.OnZoom125));
			this.miZoom100 = new System.Windows.Forms.MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Zoom100"), new System.EventHandler(this.OnZoom100));
			this.miZoom50 = new System.Windows.Forms.MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Zoom50"), new System.EventHandler(this.OnZoom50));
			this.miZoom75 = new System.Windows.Forms.MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Zoom75"), new System.EventHandler(this.OnZoom75));
			this.miZoomIn = new System.Windows.Forms.MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.ZoomIn"), new System.EventHandler(this.OnZoomIn));
			this.miZoomOut = new System.Windows.Forms.MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.ZoomOut"), new System.EventHandler(this.OnZoomOut));

			// The zoom submenu lists the fixed factors from largest to smallest, then a separator
			// and the relative zoom commands.
			this.miZoom.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.miZoom400, 
				this.miZoom200, 
				this.miZoom150, 
				this.miZoom125, 
				this.miZoom100, 
				this.miZoom75, 
				this.miZoom50, 
				new System.Windows.Forms.MenuItem("-"), 
				this.miZoomIn, 
				this.miZoomOut});																	

			if(svc != null)
			{
				this.copy.OwnerDraw = true;
			}

			this.delete = new System.Windows.Forms.MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Delete"), new EventHandler(this.OnDelete), Shortcut.Del);

			this.findAndReplace = new System.Windows.Forms.MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.FindAndReplace"));
			this.replace = new System.Windows.Forms.MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Replace"), new EventHandler(this.OnReplace), Shortcut.CtrlH);
			this.find = new System.Windows.Forms.MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Find"), new EventHandler(this.OnFind), Shortcut.CtrlF);
			this.help = new System.Windows.Forms.MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Help"), new EventHandler(this.OnHelp), Shortcut.F1);
			this.findUsage = new System.Windows.Forms.MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.FindUsage"), new EventHandler(this.OnFindUsage), Shortcut.F6);
			this.showInOB = new System.Windows.Forms.MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.OnShowInOB"), new EventHandler(this.OnShowInOB));

			// Find and Replace sit only inside the find-and-replace submenu; BuildContextMenu adds
			// the parent item, not these two.
			this.findAndReplace.MenuItems.Add(find);
			this.findAndReplace.MenuItems.Add(replace);

			this.paste = new System.Windows.Forms.MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Paste"));
			this.paste.Click +=new EventHandler(this.OnPaste);
			this.paste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
			if(svc != null)
			{
				this.paste.OwnerDraw = true;
			}

			if(svc != null)
			{
				this.delete.OwnerDraw = true;
				this.find.OwnerDraw = true;
				this.replace.OwnerDraw = true;
				this.findAndReplace.OwnerDraw = true;
			}

   this.commentSelection = new System.Windows.Forms.MenuItem(MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.CommentSelection"), new EventHandler(this.OnCommentSelection));
   this.commentSelection.OwnerDraw = true;
   this.uncommentSelection = new System.Windows.Forms.MenuItem(MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.UncommentSelection"), new EventHandler(this.OnUncommentSelection));
   this.uncommentSelection.OwnerDraw = true;
		}

		/// <summary>
		/// Opens the menu at the mouse position, relative to the control, for the given glyphs,
		/// which may be null.
		/// </summary>
		public void ShowContextMenu(
			System.Windows.Forms.MouseEventArgs e,
			MELMEREN.Baltie4.Editor.Glyphs.Glyph[] glyphs)
		{
			// lock(this) is reentrant on the same thread, so the doing flag is what makes a nested
			// call during Show return without rebuilding the menu that is open.
			lock(this)
			{
				if(!this.initialized)
				{
					this.Initialize();
				}

				if(doing)
				{
					return;
				}

				// The old extender and menu are cleared before the rebuild so the shared item
				// instances are detached from the previous menu before they are added to the new
				// one.
				if(this.menuExtender1 != null)
				{
					this.menuExtender1.Clear();
				}

				this.menuExtender1 = null;

				if(this.contextMenu != null)
				{
					this.contextMenu.MenuItems.Clear();
				}

				this.contextMenu = null;
				this.memorizer = null;

				// Stored before building so glyph code and later click handlers see the same array
				// through GetActualGlyphs.
				this.glyphs = glyphs;
				BuildContextMenu(glyphs);

				try
				{
					// The flag is reset in finally, so an exception from Show does not leave later
					// openings blocked.
					doing = true;
					this.ContextMenu.Show(this.Control, new System.Drawing.Point(e.X, e.Y));
				}
				finally
				{
					doing = false;
				}
			}
		}
		/// <summary>
		/// True only while ContextMenu.Show is running.
		/// </summary>
		bool doing = false;

		/// <summary>
		/// Reapplies the localized captions to the shared items in place, so the next menu built
		/// from them shows the new language without recreating them.
		/// </summary>
		private void control_LocalizationChanged(object sender, EventArgs e)
		{
			this.cut.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Cut");
			this.copy.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Copy");

			this.miZoom.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Zoom");
			this.miZoom400.Text	= LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Zoom400");
			this.miZoom200.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Zoom200");
			this.miZoom150.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Zoom150");
			this.miZoom125.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Zoom125");
			this.miZoom100.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Zoom100");
			this.miZoom50.Text	= LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Zoom50");
			this.miZoom75.Text	= LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Zoom75");
			this.miZoomIn.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.ZoomIn");
			this.miZoomOut.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.ZoomOut");

			this.delete.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Delete");

			this.findAndReplace.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.FindAndReplace");
			this.replace.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Replace");
			this.find.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Find");
			this.help.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Help");
			this.findUsage.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.FindUsage");
			this.showInOB.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.ShowInOB");

			this.paste.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Paste");

			this.commentSelection.Text = MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.CommentSelection");
			this.uncommentSelection.Text = MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.UncommentSelection");
		}

		/// <summary>
		/// Each fixed-zoom item assigns a literal factor to the control's Zoom; the relative items
		/// call ZoomIn and ZoomOut and leave the step to the control.
		/// </summary>
		private void OnZoom400(object sender, System.EventArgs args)
		{
			this.Control.Zoom = 4;
		}

		private void OnZoom200(object sender, System.EventArgs args)
		{
			this.Control.Zoom = 2;
		}

		private void OnZoom150(object sender, System.EventArgs args)
		{
			this.Control.Zoom = 1.64F;
		}

		private void OnZoom125(object sender, System.EventArgs args)
		{
			this.Control.Zoom = 1.32F;
		}

		private void OnZoom100(object sender, System.EventArgs args)
		{
			this.Control.Zoom = 1;
		}


		private void OnZoom75(object sender, System.EventArgs args)
		{
			this.Control.Zoom = 0.68F;
		}


		private void OnZoom50(object sender, System.EventArgs args)
		{
			this.Control.Zoom = 0.36F;
		}

		private void OnZoomOut(object sender, System.EventArgs args)
		{
			this.Control.ZoomOut();
		}

		private void OnZoomIn(object sender, System.EventArgs args)
		{
			this.Control.ZoomIn();
		}

	}
}
