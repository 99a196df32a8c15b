/*
 * Shows the documentation of the command behind the glyph being edited, one overload at a time,
 * and lets the user commit it as generated glyphs, cancel, or open help, usage examples or the
 * Object Browser. An IDynamicHelpProvider supplies the overloads and text; this control subscribes
 * to its OverloadChanged event and rebuilds labels, button visibility and its own and its parent's
 * height each time it fires. The parent is expected to be a DynamicHelpEditor, which supplies the
 * glyph and whose KeepsMinX/KeepsMinY flags are raised while an overload switch is in progress.
 * Commit and Cancel both end in the Closed event, which the owner uses to dismiss the editor.
 */
namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using MELMEREN.Drawing;
	using MELMEREN.CSharpParser;
	using MELMEREN.CodeCompletion;
	using MELMEREN.SourceCode;
	using MELMEREN.ObjectBrowser;
  using MELMEREN.SourceCode.Data;
	using MELMEREN.Localization;
	using MELMEREN.XUtility;
  using MELMEREN.Windows.Forms;
	using MELMEREN.Windows.Forms.Editor;
	using System.Globalization;

	/// <summary>
	/// Popup body for the dynamic help editor; most members cast Parent to DynamicHelpEditor, so it
	/// must be hosted there to use the glyph-related actions.
	/// </summary>
	public class DynamicHelpEditorControl : MELMEREN.Windows.Forms.UserControl
	{
    private System.Windows.Forms.Label lblIndex;
    private MELMEREN.Windows.Forms.MarkupLabel lblDynamicHelp;
    private EditorButton btnPrev;
    private EditorButton btnNext;
    private EditorButton btnCancel;
    private EditorButton btnOK;
    private MELMEREN.Windows.Forms.MarkupLabel lblDocumentationMissing;
    private EditorButton btnOKWithComment;
    private System.Windows.Forms.Label lblOverloadCount;
    private EditorButton btnShowInObjectBrowser;
		private System.ComponentModel.Container components = null;
    /// <summary>
    /// Never null once the constructor finishes: the HelpProvider setter swaps null for
    /// NullDynamicHelpProvider.Null.
    /// </summary>
    private Data.IDynamicHelpProvider helpProvider;
		
		public DynamicHelpEditorControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

      MELMEREN.IDE.Services.IResourceService resources = (MELMEREN.IDE.Services.IResourceService)XServiceManager.Services.GetService(typeof(MELMEREN.IDE.Services.IResourceService));
      this.btnCancel.Image = resources.GetBitmap("MELMEREN.Baltie4.Editor.Images.CancelImage");
      this.btnOK.Image = resources.GetBitmap("MELMEREN.Baltie4.Editor.Images.OKImage");
      this.btnOKWithComment.Image = resources.GetBitmap("MELMEREN.Baltie4.Editor.Images.OKGrayImage");
      this.btnShowInObjectBrowser.Image = resources.GetBitmap("MELMEREN.Baltie4.Images.Help");
			this.btnPrev.Image = resources.GetBitmap("MELMEREN.Baltie4.Editor.Images.DownArrow");
			this.btnNext.Image = resources.GetBitmap("MELMEREN.Baltie4.Editor.Images.UpArrow");

			// The wheat background is applied only outside high-contrast mode, so system colours
			// stay in effect there.
			if (!SystemInformation.HighContrast)
			{
				this.lblIndex.BackColor =
				this.lblDynamicHelp.BackColor = Color.Wheat;
			}
      
      this.btnCancel.Focusable = false;
      this.btnNext.Focusable = false;
      this.btnOK.Focusable = false;
      this.btnOKWithComment.Focusable = false;
      this.btnPrev.Focusable = false;
      this.lblDynamicHelp.Focusable = false;
      this.btnShowInObjectBrowser.Focusable = false;

      // Assigned last, after the controls exist, because the setter immediately refreshes every
      // label and button from the provider.
      this.HelpProvider = Data.NullDynamicHelpProvider.Null;
		}

    protected internal override void OnLocalizationChanged(EventArgs e)
    {
      base.OnLocalizationChanged (e);

      this.lblDocumentationMissing.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.DynamicHelpEditorControl.lblDocumentationMissing.Text");  

      this.btnCancel.ToolTip = ModalFormEditor.ToolTipCancel;
      this.btnOK.ToolTip = ModalFormEditor.ToolTipOK;
      this.btnOKWithComment.ToolTip = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.DynamicHelpEditorControl.btnOKWithComment.ToolTip");
      this.btnNext.ToolTip = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.DynamicHelpEditorControl.btnPrev.ToolTip");
      this.btnShowInObjectBrowser.ToolTip = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.DynamicHelpEditorControl.btnShowInObjectBrowser.ToolTip");
      this.btnPrev.ToolTip = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.DynamicHelpEditorControl.btnNext.ToolTip");
    }

    /// <summary>
    /// Wheel up moves to the previous overload, wheel down to the next; with no overloads nothing
    /// happens, which also keeps the rotate methods from producing index -1.
    /// </summary>
    public void ProcessMouseWheel(MouseEventArgs e)
    {
      if (this.HelpProvider.OverloadCount == 0)
      {
        return;
      }

      if (e.Delta > 0)
      {
        this.RotatePrev();
      }
      else
      {
        this.RotateNext();
      }
    }

    /// <summary>
    /// Wraps around: with 3 overloads and CurrentOverload 0, i becomes -1 and is reset to 2.
    /// </summary>
    public void RotatePrev()
    {
      int i = helpProvider.CurrentOverload - 1;
      if (i < 0)
      {
        i = helpProvider.OverloadCount - 1;
      }
      // The parent's KeepsMinX/KeepsMinY flags stay set only while CurrentOverload is assigned, so
      // any resize triggered by that change runs with them on; they are cleared right after.
      if (this.Parent is DynamicHelpEditor)
      {
        ((DynamicHelpEditor)this.Parent).KeepsMinX = true;
        ((DynamicHelpEditor)this.Parent).KeepsMinY = true;
      }

      helpProvider.CurrentOverload = i;

      if (this.Parent is DynamicHelpEditor)
      {
        ((DynamicHelpEditor)this.Parent).KeepsMinX = false;
        ((DynamicHelpEditor)this.Parent).KeepsMinY = false;
      }
    }

    /// <summary>
    /// Up and Down are claimed as input keys so they reach this control's key handling instead of
    /// moving focus.
    /// </summary>
    protected override bool IsInputKey(Keys keyData)
    {
      if (keyData == Keys.Up || keyData == Keys.Down)
      {
        return true;
      }

      return base.IsInputKey (keyData);
    }

    /// <summary>
    /// Wraps around: with 3 overloads and CurrentOverload 2, i becomes 3, which is not below the
    /// count, so it resets to 0.
    /// </summary>
    public void RotateNext()
    {
      int i = helpProvider.CurrentOverload + 1;
      if (i >= helpProvider.OverloadCount)
      {
        i = 0;
      }

      if (this.Parent is DynamicHelpEditor)
      {
        ((DynamicHelpEditor)this.Parent).KeepsMinX = true;
        ((DynamicHelpEditor)this.Parent).KeepsMinY = true;
      }

      helpProvider.CurrentOverload = i;

      if (this.Parent is DynamicHelpEditor)
      {
        ((DynamicHelpEditor)this.Parent).KeepsMinX = false;
        ((DynamicHelpEditor)this.Parent).KeepsMinY = false;
      }
    }

    public Data.IDynamicHelpProvider HelpProvider
    {
      get
      {
        return this.helpProvider;
      }
      set
      {
        // Null is replaced by the null provider, so callers can clear the provider without leaving
        // the control without one.
        if (value == null)
        {
          value = Data.NullDynamicHelpProvider.Null;
        }

        // The old provider is unhooked before the swap so it no longer drives this control's
        // display.
        if (this.helpProvider != null)
        {
          this.helpProvider.OverloadChanged -= new EventHandler(helpProvider_OverloadChanged);
        }

        this.helpProvider = value;

        if (this.helpProvider != null)
        {
          this.helpProvider.OverloadChanged += new EventHandler(helpProvider_OverloadChanged);
        }

        // Refreshes the display for the new provider right away instead of waiting for its first
        // OverloadChanged.
        OnHelpProviderChanged();
      }
    }

    private void OnHelpProviderChanged()
    {
      this.helpProvider_OverloadChanged(this, EventArgs.Empty);
    }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblIndex = new System.Windows.Forms.Label();
            this.lblDynamicHelp = new MELMEREN.Windows.Forms.MarkupLabel();
            this.btnCancel = new EditorButton();
            this.btnPrev = new EditorButton();
            this.btnNext = new EditorButton();
            this.btnOK = new EditorButton();
            this.lblDocumentationMissing = new MELMEREN.Windows.Forms.MarkupLabel();
            this.btnOKWithComment = new EditorButton();
            this.lblOverloadCount = new System.Windows.Forms.Label();
            this.btnShowInObjectBrowser = new EditorButton();
            this.SuspendLayout();
            // 
            // lblIndex
            // 
            this.lblIndex.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblIndex.Location = new System.Drawing.Point(48, 5);
            this.lblIndex.Name = "lblIndex";
            this.lblIndex.Size = new System.Drawing.Size(24, 16);
            this.lblIndex.TabIndex = 5;
            this.lblIndex.Text = "99";
            this.lblIndex.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblDynamicHelp
            // 
            this.lblDynamicHelp.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right;
            this.lblDynamicHelp.IgnoreLeadingWhitespaces = true;
            this.lblDynamicHelp.Location = new System.Drawing.Point(96, 0);
            this.lblDynamicHelp.MarginBottomRight = new System.Drawing.Point(6, 6);
            this.lblDynamicHelp.MarginTopLeft = new System.Drawing.Point(6, 6);
            this.lblDynamicHelp.MaxWidth = 712;
            this.lblDynamicHelp.Name = "lblDynamicHelp";
            this.lblDynamicHelp.Size = new System.Drawing.Size(728, 144);
            this.lblDynamicHelp.TabIndex = 7;
            this.lblDynamicHelp.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.lblDynamicHelp.WordWrap = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.btnCancel.Glyph = null;
            this.btnCancel.Location = new System.Drawing.Point(0, 112);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(40, 32);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Can";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnPrev
            // 
            this.btnPrev.Glyph = null;
            this.btnPrev.Location = new System.Drawing.Point(40, 61);
            this.btnPrev.Name = "btnPrev";
            this.btnPrev.Size = new System.Drawing.Size(40, 32);
            this.btnPrev.TabIndex = 4;
            this.btnPrev.Text = "<-";
            this.btnPrev.Click += new System.EventHandler(this.btnPrev_Click);
            // 
            // btnNext
            // 
            this.btnNext.Glyph = null;
            this.btnNext.Location = new System.Drawing.Point(40, 29);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(40, 32);
            this.btnNext.TabIndex = 2;
            this.btnNext.Text = "->";
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnOK
            // 
            this.btnOK.Glyph = null;
            this.btnOK.Location = new System.Drawing.Point(0, 0);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(40, 32);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // lblDocumentationMissing
            // 
            this.lblDocumentationMissing.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right;
            this.lblDocumentationMissing.Location = new System.Drawing.Point(96, 8);
            this.lblDocumentationMissing.MarginBottomRight = new System.Drawing.Point(0, 0);
            this.lblDocumentationMissing.MarginTopLeft = new System.Drawing.Point(0, 0);
            this.lblDocumentationMissing.Name = "lblDocumentationMissing";
            this.lblDocumentationMissing.Size = new System.Drawing.Size(640, 120);
            this.lblDocumentationMissing.TabIndex = 8;
            this.lblDocumentationMissing.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnOKWithComment
            // 
            this.btnOKWithComment.Glyph = null;
            this.btnOKWithComment.Location = new System.Drawing.Point(0, 40);
            this.btnOKWithComment.Name = "btnOKWithComment";
            this.btnOKWithComment.Size = new System.Drawing.Size(40, 32);
            this.btnOKWithComment.TabIndex = 9;
            this.btnOKWithComment.Text = "OK";
            this.btnOKWithComment.Click += new System.EventHandler(this.btnOKWithComment_Click);
            // 
            // lblOverloadCount
            // 
            this.lblOverloadCount.Location = new System.Drawing.Point(72, 4);
            this.lblOverloadCount.Name = "lblOverloadCount";
            this.lblOverloadCount.Size = new System.Drawing.Size(22, 18);
            this.lblOverloadCount.TabIndex = 10;
            this.lblOverloadCount.Text = "99";
            this.lblOverloadCount.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnShowInObjectBrowser
            // 
            this.btnShowInObjectBrowser.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.btnShowInObjectBrowser.Glyph = null;
            this.btnShowInObjectBrowser.Location = new System.Drawing.Point(40, 112);
            this.btnShowInObjectBrowser.Name = "btnShowInObjectBrowser";
            this.btnShowInObjectBrowser.Size = new System.Drawing.Size(40, 32);
            this.btnShowInObjectBrowser.TabIndex = 11;
            this.btnShowInObjectBrowser.Text = "OB";
            this.btnShowInObjectBrowser.Click += new System.EventHandler(this.btnShowInObjectBrowser_Click);
            // 
            // DynamicHelpEditorControl
            // 
            this.Controls.Add(this.btnShowInObjectBrowser);
            this.Controls.Add(this.btnOKWithComment);
            this.Controls.Add(this.lblDynamicHelp);
            this.Controls.Add(this.lblIndex);
            this.Controls.Add(this.btnPrev);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblOverloadCount);
            this.Controls.Add(this.lblDocumentationMissing);
            this.Name = "DynamicHelpEditorControl";
            this.Size = new System.Drawing.Size(824, 144);
            this.ResumeLayout(false);

		}
		#endregion

    public event EventHandler Closed;

    private void btnOK_Click(object sender, EventArgs e)
		{
      this.Commit(false);
		}

    /// <summary>
    /// Throws InvalidCastException when Parent is not a DynamicHelpEditor.
    /// </summary>
    private Glyph EditingGlyph
    {
      get
      {
        return ((DynamicHelpEditor)this.Parent).EditingGlyph;
      }
    }

    private BaltieEditorControl EditingBaltieEditorControl
    {
      get
      {
        Glyph glyph = EditingGlyph;
        if (glyph == null)
        {
          return null;
        }
        else
        {
          return glyph.Editor;
        }
      }
    }

    /// <summary>
    /// When the glyph and its editor exist, the generator builds glyphs from the provider's current
    /// documentation, and comment is passed through to it; Closed is raised whether or not anything
    /// was generated.
    /// </summary>
    public void Commit(bool comment)
    {
      if (helpProvider == null)
      {
        return;
      }
      if (this.EditingGlyph != null && this.EditingGlyph.Editor != null)
      {
        new Data.XmlDocumentationDynamicHelpGenerator(
          this.EditingGlyph, helpProvider).GenerateGlyphs(comment);
      }

      OnClosed(EventArgs.Empty);
    }

    private void btnCancel_Click(object sender, System.EventArgs e)
		{
			OnClosed(EventArgs.Empty); 
		}

    /// <summary>
    /// Raises Closed only if someone subscribed; Commit and the Cancel button share this path.
    /// </summary>
    private void OnClosed(EventArgs e)
    {
      if (this.Closed != null)
      {
        this.Closed(this, e);
      }
    }

    private void btnPrev_Click(object sender, System.EventArgs e)
		{
			this.RotateNext();
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			this.RotatePrev();
		}

    /// <summary>
    /// Zero overloads switches the view to the missing-documentation label and hides the index,
    /// count, help text and both OK buttons; otherwise the reverse.
    /// </summary>
    private void helpProvider_OverloadChanged(object sender, EventArgs e)
    {
      this.SuspendLayout();
      this.lblOverloadCount.Visible = this.lblIndex.Visible =
        !(this.HelpProvider.OverloadCount == 0);
      this.lblDynamicHelp.Visible = !(this.HelpProvider.OverloadCount == 0);
      this.lblDocumentationMissing.Visible =
        (this.HelpProvider.OverloadCount == 0);
      this.btnOK.Visible = this.btnOKWithComment.Visible
        = !(this.HelpProvider.OverloadCount == 0);

      if (this.HelpProvider.OverloadCount != 0)
      {
        this.lblDynamicHelp.Text = helpProvider.Documentation;
        // CurrentOverload is zero-based, so overload 0 of 3 shows as 1 next to the count 3.
        lblIndex.Text = (helpProvider.CurrentOverload + 1).ToString(CultureInfo.InvariantCulture);
        lblOverloadCount.Text = helpProvider.OverloadCount.ToString(CultureInfo.InvariantCulture);

        // Height of control: not smaller than 144
        const int MinHeight = 144;
        // destHeight works out to max(144, text height): text 100 high gives h = 44, clamped to 0,
        // so 144; text 200 high gives h = -56, so 200.
        int h = MinHeight - lblDynamicHelp.TextSize.Height;
        if (h > 0)
        {
          h = 0;
        }
        int destHeight = MinHeight - h;

        // The parent is sized 12 pixels larger than this control in both directions and only
        // resized when its height actually differs, avoiding needless layout passes.
        if (this.Parent != null && destHeight + 12 != this.Parent.Height)
        {
          if (this.Parent != null)
          {
            this.Parent.Size = new Size(this.Width + 12, destHeight + 12);
          }
          this.lblDynamicHelp.Size = new Size(this.lblDynamicHelp.Width,
            destHeight);
        }
      }
      // Overload navigation buttons appear only when there is more than one overload to cycle
      // through.
      this.btnNext.Visible =
        this.btnPrev.Visible = helpProvider.OverloadCount > 1;
      this.ResumeLayout();
    }

    private void btnOKWithComment_Click(object sender, EventArgs e)
    {
      this.Commit(true);
    }

    private void btnShowInObjectBrowser_Click(object sender, EventArgs e)
    {
      // The Object Browser entry is offered only for completion objects backed by an ICodeObject.
      bool enableOB = this.HelpProvider != null &&
        this.HelpProvider.CurrentCCObject != null &&
        this.HelpProvider.CurrentCCObject.UnderlyingObject is ICodeObject;


      ContextMenu m = new ContextMenu();

      MenuExtender menuExtender = new MenuExtender();
      MELMEREN.IDE.Services.IMenuIconService menuIconService = (MELMEREN.IDE.Services.IMenuIconService)XServiceManager.Services.GetService(typeof(MELMEREN.IDE.Services.IMenuIconService));

      // Menu order is fixed: 0 help, 1 usage, 2 separator, 3 Object Browser; the index-based icon
      // and enable calls below depend on it.
      m.MenuItems.Add(new MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.DynamicHelpEditorControl.ShowInHelp"),
        new EventHandler(this.OnShowInHelp)));
      m.MenuItems.Add(new MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.DynamicHelpEditorControl.ShowUsage"),
        new EventHandler(this.OnShowUsage)));

      if (enableOB)
      {
        m.MenuItems.Add("-");
        m.MenuItems.Add(new MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.DynamicHelpEditorControl.ShowInOB"),
          new EventHandler(this.OnShowInOB)));
      }

      menuExtender.ImageList = menuIconService.Icons.ImageList;
      menuExtender.SetExtEnable(m.MenuItems[0], true);
      menuExtender.SetExtEnable(m.MenuItems[1], true);
      if (enableOB)
      {
        menuExtender.SetExtEnable(m.MenuItems[3], true);
      }

      menuExtender.SetImageIndex(m.MenuItems[0], menuIconService.Icons.GetImageIndex("Help.Help"));
      if (enableOB)
      {
        menuExtender.SetImageIndex(m.MenuItems[3], menuIconService.Icons.GetImageIndex("View.ObjectBrowser"));
      }

      MnemonicGenerator.GenerateMnemonic(m);

      // Without a visible, created button there is no anchor for the menu, so the usage search
      // runs directly.
      if (!this.btnShowInObjectBrowser.Visible ||
        !this.btnShowInObjectBrowser.IsHandleCreated)
      {
        // Not visible or not yet shown, just use usage menu item.
        this.OnShowUsage(this, EventArgs.Empty);
        return;
      }

      // The button shows as pressed while the menu is open; ContextMenu.Show returns only after
      // the menu closes, so Pushed is reset afterwards.
      this.btnShowInObjectBrowser.Pushed = true;
      m.Show(this.btnShowInObjectBrowser, new Point(
        this.btnShowInObjectBrowser.Width, 0));
      this.btnShowInObjectBrowser.Pushed = false;
    }

    private void OnShowInOB(object sender, EventArgs e)
    {
      if (HelpProvider != null && HelpProvider.CurrentCCObject != null)
      {
        MELMEREN.IDE.Services.IProjectService projectService = (MELMEREN.IDE.Services.IProjectService)XServiceManager.Services[typeof(MELMEREN.IDE.Services.IProjectService)];

        // The current project's references are added first so its own types can be found in the
        // Object Browser.
        if (projectService != null && projectService.CurrentProject != null)
        { // Enable OB for current project.
          MELMEREN.ObjectBrowser.ObjectBrowser.Instance.AddReferences(
            projectService.CurrentProject.References);
        }

        MELMEREN.ObjectBrowser.ObjectBrowser.Instance.NavigateTo(ApplicationManager.ApplicationMainForm, HelpProvider.CurrentCCObject);
      }
    }

    private void OnShowUsage(object sender, EventArgs e)
    {
      Form parentForm = this.ParentForm;
      // popupForm keeps the original form so SuspendAutoHide can be reset on it after parentForm
      // is replaced by its owner.
      Form popupForm = parentForm;
      // Auto-hide is held off during the search so the popup stays open while the search window
      // has focus.
      if (parentForm is ModalFormEditor)
      {
        ((ModalFormEditor)parentForm).SuspendAutoHide = true;
      }
      // The search results are owned by the popup's owner form when there is one, otherwise by the
      // popup itself.
      if (parentForm != null && parentForm.Owner != null)
      {
        parentForm = parentForm.Owner;
      }
      Glyph glyph = ((DynamicHelpEditor)this.Parent).EditingGlyph;
      if (glyph != null)
      {
        new Data.SearchExamplesEngine(glyph.Editor.ClipboardEngine).SearchFor(glyph.IconCommand, parentForm);
      }
      if (popupForm is ModalFormEditor)
      {
        ((ModalFormEditor)popupForm).SuspendAutoHide = false;
      }
    }

    private void OnShowInHelp(object sender, EventArgs e)
    {
      // Opens help by the keyword of the editing glyph's command; without a glyph nothing happens.
      Glyph glyph = ((DynamicHelpEditor)this.Parent).EditingGlyph;
      if (glyph != null)
      {
        ApplicationManager.ShowHelp(glyph.IconCommand.HelpKeyword);
      }
    }

  }
}
