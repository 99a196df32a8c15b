/*
 * Shows the methods of one class in a dialog so the user can pick one for the icon editor, and
 * lets them create, edit, remove or scroll to a method. PopulateList asks code completion for
 * every member across all partial parts of the class; MethodCollectResult groups them by name so
 * overloads share one row, and each group is wrapped in an ObjectWrapper for the owner-drawn
 * HelperListBox. Both the Class and BaltieEditorControl properties must be set before the list
 * fills, which then happens on load or on any later change of either. Picking a method puts a call
 * glyph plus its two round brackets into Glyphs and closes the form with OK, so the caller reads
 * that property afterwards.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.Editor.Glyphs;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.IDE;
using MELMEREN.IDE.Services;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.XUtility;
using MELMEREN.Windows.Forms;
using MELMEREN.Windows.Forms.Editor;
using MELMEREN.Localization;
using MELMEREN.Win32;
using MELMEREN.CodeCompletion;

namespace MELMEREN.Baltie4.Editor
{
  [PersistFormKey("MELMEREN.Baltie4.Editor.MethodViewerForm")]
  public class MethodViewerForm : PersistForm
  {
    private FlatButton btnCancel;
    private HelperListBox lbHelpersWindow;
    private System.Windows.Forms.Label lblCount;
    private MELMEREN.Windows.Forms.GlyphButton btnMethodHeader;
    private System.Windows.Forms.CheckBox cbSortByName;

    /// <summary>
    /// Builds the controls in place. The form's KeyDown is wired to lbHelpersWindow_KeyDown, and
    /// with KeyPreview on, the shortcut keys work whichever child control has focus.
    /// </summary>
    private void InitializeComponent()
    {
      this.btnCancel = new MELMEREN.Windows.Forms.FlatButton();
      this.lbHelpersWindow = new MELMEREN.Baltie4.Editor.MethodViewerForm.HelperListBox();
      this.lblCount = new System.Windows.Forms.Label();
      this.btnMethodHeader = new MELMEREN.Windows.Forms.GlyphButton();
      this.cbSortByName = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // btnCancel
      // 
      this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Flat = false;
      this.btnCancel.Focusable = false;
      this.btnCancel.Location = new System.Drawing.Point(256, 392);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.TabIndex = 3;
      // 
      // lbHelpersWindow
      // 
      this.lbHelpersWindow.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
        | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right);
      this.lbHelpersWindow.AutoScroll = true;
      this.lbHelpersWindow.BackColor = System.Drawing.SystemColors.Control;
      this.lbHelpersWindow.BaltieEditorControl = null;
      this.lbHelpersWindow.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.lbHelpersWindow.ItemHeight = 29;
      this.lbHelpersWindow.Location = new System.Drawing.Point(8, 32);
      this.lbHelpersWindow.Name = "lbHelpersWindow";
      this.lbHelpersWindow.NavigateUsingMnemonics = true;
      this.lbHelpersWindow.SelectedRow = -1;
      this.lbHelpersWindow.Size = new System.Drawing.Size(328, 344);
      this.lbHelpersWindow.TabIndex = 0;
      this.lbHelpersWindow.OverMethod = false;
      this.lbHelpersWindow.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lbHelpersWindow_MouseDown);
      this.lbHelpersWindow.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.lbHelpersWindow_MouseWheel);
      this.lbHelpersWindow.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lbHelpersWindow_MouseUp);
      this.lbHelpersWindow.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lbHelpersWindow_MouseMove);
      this.lbHelpersWindow.MouseEnter += new System.EventHandler(this.lbHelpersWindow_MouseEnter);
      this.lbHelpersWindow.MouseLeave += new System.EventHandler(this.lbHelpersWindow_MouseLeave);
      // 
      // lblCount
      // 
      this.lblCount.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right);
      this.lblCount.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lblCount.ImageAlign = ContentAlignment.MiddleLeft;
      this.lblCount.Location = new System.Drawing.Point(64, 392);
      this.lblCount.Name = "lblCount";
      this.lblCount.Size = new System.Drawing.Size(184, 24);
      this.lblCount.TabIndex = 2;
      this.lblCount.TextAlign = ContentAlignment.MiddleLeft;
      // 
      // btnMethodHeader
      // 
      this.btnMethodHeader.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
      this.btnMethodHeader.CachedImageGlyph = null;
      this.btnMethodHeader.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnMethodHeader.HelpKeyword = null;
      this.btnMethodHeader.Location = new System.Drawing.Point(8, 382);
      this.btnMethodHeader.Name = "btnMethodHeader";
      this.btnMethodHeader.Size = new System.Drawing.Size(40, 32);
      this.btnMethodHeader.TabIndex = 1;
      this.btnMethodHeader.Click += new System.EventHandler(this.btnMethodHeader_Click);
      // 
      // cbSortByName
      // 
      this.cbSortByName.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.cbSortByName.CheckAlign = ContentAlignment.MiddleRight;
      this.cbSortByName.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cbSortByName.Location = new System.Drawing.Point(-16, 8);
      this.cbSortByName.Name = "cbSortByName";
      this.cbSortByName.Size = new System.Drawing.Size(352, 16);
      this.cbSortByName.TabIndex = 4;
      this.cbSortByName.Text = "Sort by name";
      this.cbSortByName.TextAlign = ContentAlignment.MiddleRight;
      this.cbSortByName.CheckedChanged += new System.EventHandler(this.cbSortByName_CheckedChanged);
      // 
      // MethodViewerForm
      //
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size(344, 422);
      this.Controls.Add(this.cbSortByName);
      this.Controls.Add(this.btnMethodHeader);
      this.Controls.Add(this.lblCount);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.lbHelpersWindow);
      this.KeyPreview = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(350, 300);
      this.Name = "MethodViewerForm";
      this.ShowInTaskbar = false;
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lbHelpersWindow_KeyDown);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Owner-drawn list that paints each name group as a method-call glyph, with an overload count
    /// after it when there are several overloads. It also tracks the row and whether the pointer is
    /// over the icon cell of that row, and sets the cursor to match.
    /// </summary>
    private class HelperListBox : MELMEREN.Windows.Forms.ListBox
    {
      /// <summary>
      /// Widest row width drawn so far, in pixels. OnMeasureItem reports it as the width of every
      /// item.
      /// </summary>
      private int len = 0;
      /// <summary>
      /// Format string for the overload count, loaded once per process by the static constructor.
      /// It gets the overload count as its single argument.
      /// </summary>
      static string overloadCountLabel;
      /// <summary>
      /// True when the pointer is within the first grid cell of a row whose method header is not
      /// locked.
      /// </summary>
      bool overMethod = false;
      /// <summary>
      /// A single glyph reused to draw every row: its image, font and text are reset before each
      /// item is measured and painted.
      /// </summary>
      SourceCodeMethodCallGlyph callGlyph;

      /// <summary>
      /// Measures and paints one row, then records its total width in widths. This keeps len at the
      /// widest row for horizontal scrolling.
      /// </summary>
      protected override void OnDrawItem(MELMEREN.Windows.Forms.ListBoxDrawItemEventArgs e)
      {
        unchecked
        {
          // Skips indexes outside the item range, such as the -1 that ListBox drawing can pass
          // when the list is empty.
          if ((e.Index >= 0) && (e.Index < this.Items.Count))
          {
            ObjectWrapper ow = (ObjectWrapper)this.Items[e.Index];
            DrawGlyphEventArgs args = new DrawGlyphEventArgs();

            // Now render the method

            callGlyph.UserImage = ow.UserImage;
            callGlyph.Font = this.BaltieEditorControl.Font;
            callGlyph.Text = ow.Name;
            // The glyph's width depends on its text and font, so it is measured and set before
            // bounds are built from GridWidth.
            double w = callGlyph.MeasureGlyph(e.Graphics);
            callGlyph.SetWidth(w);

            Rectangle bounds = e.Bounds;
            bounds = new Rectangle(bounds.X, e.Bounds.Y, callGlyph.GridWidth, e.Bounds.Height);

            // Both rounded ends are forced on so each row looks like a standalone call icon.
            DrawGlyphState state = DrawGlyphState.Default;
            state |= DrawGlyphState.DrawLeftRound;
            state |= DrawGlyphState.DrawRightRound;

            args.UpdateArgs(e.Graphics, callGlyph, bounds, this.BaltieEditorControl.Font, callGlyph.State | state, 0, 0);
            callGlyph.FirePaint(args);
            widths[e.Index] = callGlyph.GridWidth;
            bounds.X += callGlyph.GridWidth;

            // The count text is added only for overloaded names. Example: GridWidth 60 and a text
            // width of 70 give a row width of 60 + 70 + 30 = 160; 20 of the 30 are the gap before
            // the text.
            if (ow.CcObject.Length > 1)
            {
              bounds.X += 20;
              string overloadCount = string.Format(LocalizationManager.CurrentUICulture, overloadCountLabel, ow.CcObject.Length);
              Size sz = Utilities.GDIMeasureText(e.Graphics, callGlyph.Font, overloadCount, Size.Empty, Utilities.DrawTextFlags.TopLeft | Utilities.DrawTextFlags.SingleLine | Utilities.DrawTextFlags.NoClipping);
              Utilities.GDIDrawText(e.Graphics, callGlyph.Font, overloadCount, new Rectangle(bounds.X, bounds.Y, sz.Width, bounds.Height), SystemColors.GrayText, Color.Transparent, Utilities.DrawTextFlags.VerticalCentring | Utilities.DrawTextFlags.PrefixOnly | Utilities.DrawTextFlags.SingleLine | Utilities.DrawTextFlags.TopLeft);
              widths[e.Index] = (int)widths[e.Index] + sz.Width + 30;
            }

            // len only grows, so after a repopulate with shorter names the horizontal extent stays
            // at the earlier maximum.
            if ((int)widths[e.Index] > len)
              len = (int)widths[e.Index];
          }
        }
      }

      private void RenderSingleGlyph(Glyph glyph, DrawItemEventArgs e, DrawGlyphEventArgs args, DrawGlyphState state, ref Rectangle bounds)
      {
        bounds.Width = glyph.GridWidth;
        args.UpdateArgs(e.Graphics, glyph, bounds, this.BaltieEditorControl.Font, this.callGlyph.State | state, 0, 0);
        glyph.FirePaint(args);
        bounds.X += glyph.GridWidth;
        widths[e.Index] = glyph.GridWidth + (int)widths[e.Index];
      }

      /// <summary>
      /// Every item reports the same width, the widest seen in OnDrawItem, so the scroll range
      /// covers the longest row.
      /// </summary>
      protected override void OnMeasureItem(MELMEREN.Windows.Forms.ListBoxMeasureItemEventArgs e)
      {
        e.ItemWidth = len;
      }

      /// <summary>
      /// Treats F3 and Escape as input keys so they reach the key events instead of being taken by
      /// dialog key processing.
      /// </summary>
      protected override bool IsInputKey(Keys keyData)
      {
        if (keyData == Keys.F3)
          return true;
        if (keyData == Keys.Escape)
          return true;
        return base.IsInputKey(keyData);
      }

      /// <summary>
      /// Updates the hovered row and OverMethod before the base handler and the form's MouseDown
      /// handler run, so those handlers see the current row.
      /// </summary>
      protected override void OnMouseDown(MouseEventArgs e)
      {
        HitTest(e);
        base.OnMouseDown(e);
      }

      static HelperListBox()
      {
        overloadCountLabel = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.MethodViewerForm.HelperListBox.OverloadCountLabel");
      }

      /// <summary>
      /// Drawn width of each row, keyed by item index. A row has no entry until it has been painted
      /// once.
      /// </summary>
      Hashtable widths = new Hashtable();
      /// <summary>
      /// True until the first paint; afterwards RemeasureContent runs once so the widths recorded
      /// while painting can be used.
      /// </summary>
      bool firstTime = true;

      public HelperListBox()
      {
        SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        ItemHeight = 29;
        DrawMode = DrawMode.OwnerDrawFixed;
        this.callGlyph = (SourceCodeMethodCallGlyph)GlyphFactory.CreateInstance(new SourceCodeMethodCallCommand(string.Empty));
      }

      protected override void OnMouseEnter(EventArgs e)
      {
        base.OnMouseEnter(e);
      }

      protected override void OnMouseLeave(EventArgs e)
      {
        base.OnMouseLeave(e);
      }

      protected override void OnPaint(PaintEventArgs e)
      {
        base.OnPaint(e);
        if (firstTime)
          RemeasureContent();

        firstTime = false;
      }

      /// <summary>
      /// Refreshes the hovered row on wheel and move events too, so SelectedRow and the cursor
      /// follow the pointer while scrolling or dragging.
      /// </summary>
      protected override void OnMouseWheel(MouseEventArgs e)
      {
        HitTest(e);
        base.OnMouseWheel(e);
      }

      protected override void OnMouseMove(MouseEventArgs e)
      {
        HitTest(e);
        base.OnMouseMove(e);
      }

      /// <summary>
      /// Maps the pointer to a row and decides whether it is over the method icon, which sets
      /// SelectedRow and OverMethod. It does nothing when the list is empty.
      /// </summary>
      private void HitTest(MouseEventArgs e)
      {
        if (this.Items.Count > 0)
        {
          unchecked
          {
            // The row comes from the offset against item 0's top, divided by the editor grid
            // height. Example: item 0 at Y = -58 after scrolling, pointer Y 10, grid height 29
            // gives floor(68 / 29) = 2.
            int row = (int)(Math.Floor((e.Y - this.GetItemRectangle(0).Y) / ((double)this.BaltieEditorControl.EditorGridHeight)));
            if ((e.X >= 0) && (e.X <= this.ClientWidth) && (row < this.Items.Count) && (row >= 0))
            {
              this.SelectedRow = row;
              if (widths[row] != null)
              {
                // The icon cell is the first grid column in content coordinates.
                // AutoScrollPosition.X is zero or negative, so subtracting it adds back the
                // horizontal scroll.
                if (this.BaltieEditorControl.EditorGridWidth > e.X - this.AutoScrollPosition.X)
                {
                  ObjectWrapper ow = this.Items[row] as ObjectWrapper;

                  // Methods with a locked header never count as over the icon, so clicks on them
                  // scroll instead of creating a call.
                  if (ow != null && ow.CcObject != null && ow.CcObject.Length > 0 && ow.CcObject[0] is IconMethod && ((IconMethod)ow.CcObject[0]).HeaderLocked.Value)
                    OverMethod = false;
                  else
                    OverMethod = true;
                }
                else
                  OverMethod = false;
              }
              else
                OverMethod = false;
              return;
            }
            // A pointer outside the client width or outside the rows clears both the selection and
            // the hover state.
            SelectedRow = -1;
            OverMethod = false;
          }
        }
      }

      BaltieEditorControl baltieEditorControl = null;
      [Browsable(false)]
      public BaltieEditorControl BaltieEditorControl
      {
        get
        {
          return baltieEditorControl;
        }
        set
        {
          if (baltieEditorControl != value)
          {
            baltieEditorControl = value;
          }
        }
      }

      int selectedRow = -1;
      [Browsable(false)]
      public int SelectedRow
      {
        get
        {
          return selectedRow;
        }
        // Invalidates the old row and the new row so the highlight moves. oldSelected always
        // mirrors selectedRow after a change, so the next change knows which row to repaint.
        set
        {
          if (value != selectedRow)
          {
            if ((oldSelected > -1) && (Items.Count > oldSelected))
              Invalidate(GetItemRectangle(oldSelected), false);
            selectedRow = value;
            oldSelected = selectedRow;
            if ((oldSelected > -1) && (Items.Count > oldSelected))
              Invalidate(GetItemRectangle(oldSelected), false);

            RefreshCursor();
          }
        }
      }

      /// <summary>
      /// Hand cursor over a method icon, zoom cursor elsewhere on a valid row, default cursor off
      /// the rows.
      /// </summary>
      private void RefreshCursor()
      {
        if ((selectedRow > -1) && (Items.Count > selectedRow))
        {
          if (overMethod)
            this.Cursor = Cursors.Hand;
          else
            this.Cursor = BaltieCursors.Zoom;
        }
        else
          this.Cursor = Cursors.Default;
      }

      public bool OverMethod
      {
        get
        {
          return overMethod;
        }
        set
        {
          if (value != overMethod)
          {
            overMethod = value;
            RefreshCursor();
          }
        }
      }

      int oldSelected = -1;
    }

    /// <summary>
    /// One list row: all code-completion objects that share a name, with an optional custom image
    /// for the call glyph. The array must hold at least one entry, because Name reads element 0.
    /// </summary>
    class ObjectWrapper
    {
      private CodeCompletion.ICodeCompletionObject[] ccObject;
      private string userImage = null;

      public string Name
      {
        get
        {
          return ccObject[0].Name;
        }
      }

      public CodeCompletion.ICodeCompletionObject[] CcObject
      {
        get
        {
          return this.ccObject;
        }
      }

      public ObjectWrapper(CodeCompletion.ICodeCompletionObject[] ccObject)
      {
        this.ccObject = ccObject;
      }

      public override string ToString()
      {
        return this.Name;
      }

      public string UserImage
      {
        get
        {
          return userImage;
        }
        set
        {
          userImage = value;
        }
      }
    }

    /// <summary>
    /// Code-completion sink that collects methods into per-name groups. list holds one ArrayList
    /// per name in arrival order, and hashtable is used only to test whether a name has been seen.
    /// </summary>
    class MethodCollectResult : CodeCompletion.ICodeCompletionResult
    {
      private readonly ArrayList list;
      private readonly Hashtable hashtable;

      public MethodCollectResult(ArrayList list, Hashtable hashtable)
      {
        this.list = list;
        this.hashtable = hashtable;
      }

      #region ICodeCompletionResult Members

      /// <summary>
      /// Ignores anything that is not a method. Among methods backed by a MethodBase, it keeps only
      /// those whose code is icon code; methods with no such underlying object are kept.
      /// </summary>
      public void Add(CodeCompletion.ICodeCompletionObject ccObject)
      {
        CodeCompletion.CodeCompletionClassification ccClassification = ccObject.Classification;
        if (ccClassification != CodeCompletion.CodeCompletionClassification.Method)
          return;

        SourceCode.UserData.MethodBase ncsObject = ccObject.UnderlyingObject as SourceCode.UserData.MethodBase;
        if (ncsObject == null || ncsObject.Code.Value is Baltie4.IconCode.IconCode)
        {
          string methodName = ccObject.Name;
          // A known name is appended to its existing group, found by a linear search on the first
          // entry's name. Example: Move(int), Move() and Turn give [[Move(int), Move()], [Turn]].
          if (this.hashtable.Contains(methodName))
          {
            for (int i = 0; i < this.list.Count; i++)
            {
              ArrayList ar = (ArrayList)list[i];
              if (((CodeCompletion.ICodeCompletionObject)ar[0]).Name == methodName)
              {
                ar.Add(ccObject);
                return;
              }
            }
          }
          else
          {
            ArrayList ar = new ArrayList();
            ar.Add(ccObject);
            this.list.Add(ar);
            // The hashtable stores the first object for a name, but only its keys are ever read.
            this.hashtable.Add(methodName, ccObject);
          }
        }
      }

      #endregion
    }

    #region Properties
    /// <summary>
    /// Class whose methods are listed. Assigning a different value repopulates through UpdateUI.
    /// </summary>
    SourceCode.UserData.Class _class;
    public SourceCode.UserData.Class Class
    {
      get
      {
        return _class;
      }
      set
      {
        if (_class != value)
        {
          _class = value;
          UpdateUI();
        }
      }
    }

    /// <summary>
    /// Editor the form works with. It is passed on to the list box, which needs its font and grid
    /// size for drawing and hit testing.
    /// </summary>
    BaltieEditorControl baltieEditorControl;
    [DefaultValue(null)]
    public BaltieEditorControl BaltieEditorControl
    {
      get
      {
        return baltieEditorControl;
      }
      set
      {
        if (baltieEditorControl != value)
        {
          baltieEditorControl = value;
          this.lbHelpersWindow.BaltieEditorControl = value;
          UpdateUI();
        }
      }
    }

    #endregion

    /// <summary>
    /// Row whose method the editor was last scrolled to, or -1, so repeated drags over the same row
    /// do not scroll again.
    /// </summary>
    int selected = -1;

    public MethodViewerForm()
    {
      this.InitializeComponent();
      // Takes its icon from the top-level control.
      this.Icon = ((Form)TopLevelControl).Icon;
      // The method-header button shows the "void" field image shifted by the header glyph's primer
      // offset. The image is cloned so the button owns its own copy.
      MELMEREN.Baltie4.Editor.Glyphs.Data.PrimerInfo pi = MELMEREN.Baltie4.Editor.Glyphs.Data.FieldImageCreator.GetFieldPrimerIndex("void");
      pi.PrimerOffset = SourceCodeMethodHeaderGlyph.PrimerOffset;
      this.btnMethodHeader.Image = (Image)(MELMEREN.Baltie4.Editor.Glyphs.Data.FieldImageProvider.DemandImage(pi, 63).Clone());
      lbHelpersWindow.SelectedIndex = -1;
    }

    protected override void OnLocalizationChanged(EventArgs e)
    {
			base.OnLocalizationChanged(e);
      btnCancel.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.MethodViewerForm.btnCancel.Text");
      Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.MethodViewerForm.Text");
      this.btnMethodHeader.ToolTip = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.MethodViewerForm.btnMethodHeader.ToolTip");
      cbSortByName.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.MethodViewerForm.cbSortByName.Text");
    }

    /// <summary>
    /// Restores the sort choice. The field is set before Checked, so the CheckedChanged handler
    /// finds no change and does not repopulate here.
    /// </summary>
    protected override void OnLoadState(MELMEREN.XUtility.XUserSettings.Key key)
    {
      base.OnLoadState(key);
      this.sortByName = key.GetBooleanValue("SortByName", this.sortByName);
      this.cbSortByName.Checked = this.sortByName;
    }

    protected override void OnSaveState(MELMEREN.XUtility.XUserSettings.Key key)
    {
      base.OnSaveState(key);
      key.SetBooleanValue("SortByName", this.sortByName);
    }

    /// <summary>
    /// Rebuilds the list from the current class. Layout and list updates are suspended, and
    /// try/finally blocks resume them even when resolution throws.
    /// </summary>
    private void PopulateList()
    {
      this.SuspendLayout();
      try
      {
        this.lbHelpersWindow.BeginUpdate();
        try
        {
          this.lbHelpersWindow.Items.Clear();
          CodeCompletion.ICodeCompletionObject ccObject = _class == null ? null : _class.CodeCompletionObject;
          // Only a type declaration has members to list. For any other object the list stays empty
          // and the count label shows zero.
          if (ccObject != null && CodeCompletion.Utility.IsTypeDeclaration(ccObject.Classification))
          {
            CodeCompletion.ResolutionContext rctx = new CodeCompletion.ResolutionContext(ccObject);
            CodeCompletion.Resolver resolver = new CodeCompletion.Resolver(rctx);
            // Members are collected from every partial part of the class, so methods declared in
            // different parts of the class all appear.
            System.Collections.Generic.IEnumerable<CodeCompletion.ObjectResolutionItem> units = resolver.GetAllPartials(ccObject, CodeCompletion.TypeSubstitutionMap.EmptyMap);
            ArrayList templist = new ArrayList();
            Hashtable hashtable = new Hashtable();
            MethodCollectResult mcr = new MethodCollectResult(templist, hashtable);

            foreach (CodeCompletion.ObjectResolutionItem ori in units)
            {
              CodeCompletion.ICodeCompletionContainer container = ori.Object.Container;
              container.ListNontypeMembers(null, mcr);
            }
            // Without sorting, rows keep the order the names were first reported in.
            if (sortByName)
            {
              templist.Sort(new SortByNameComparer());
            }

            // Create ObjectWrappers
            MELMEREN.Baltie4.IconCode.UserImageOverrideCollection uioc = (MELMEREN.Baltie4.IconCode.UserImageOverrideCollection)this.baltieEditorControl.DesignerVariables["Glyphs.UserImageOverrides"];
            foreach (ArrayList ar in templist)
            {
              ObjectWrapper ow = new ObjectWrapper((CodeCompletion.ICodeCompletionObject[])ar.ToArray(typeof(CodeCompletion.ICodeCompletionObject)));
              if (uioc != null)
              {
                if (ow.CcObject[0] is SourceCode.UserData.DataObject)
                {
                  MELMEREN.Baltie4.IconCode.UserImageOverride uio = uioc.FindOverrideFor(ow.Name);
                  if (uio != null && uio.CallUserImage != null && uio.CallUserImage.Value != null)
                    ow.UserImage = uio.CallUserImage.Value;
                }
              }

              this.lbHelpersWindow.Items.Add(ow);
            }
            // The temporary collections are emptied once their contents are wrapped; the list
            // items keep their own arrays.
            templist.Clear();
            hashtable.Clear();
          }
          this.lblCount.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.MethodViewerForm.lblCount.Text", this.lbHelpersWindow.Items.Count);
        }
        finally
        {
          this.lbHelpersWindow.EndUpdate();
        }
      }
      finally
      {
        this.ResumeLayout();
      }
    }

    /// <summary>
    /// Fills the list only once both inputs are set and the window handle exists; before that,
    /// OnLoad does it.
    /// </summary>
    private void UpdateUI()
    {
      if (baltieEditorControl == null || _class == null)
        return;

      if (this.IsHandleCreated)
        PopulateList();
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      if (baltieEditorControl == null || _class == null)
        return;

      PopulateList();
    }

    #region Glyph Drag'n'Drop
    /// <summary>
    /// Result of the dialog: the glyphs to insert, set just before the form closes with OK.
    /// </summary>
    Glyph[] glyphs;
    public Glyph[] Glyphs
    {
      get
      {
        return this.glyphs;
      }
    }
    
    /// <summary>
    /// Despite its name, this only stores the glyphs and closes the dialog with OK; the caller
    /// reads Glyphs.
    /// </summary>
    private void CallDoDragDrop(Glyph[] glyphs)
    {
      this.glyphs = glyphs;

      this.DialogResult = DialogResult.OK;
      this.Close();
    }
    #endregion

    /// <summary>
    /// Adds a new private icon method with an indented empty body to cls and returns the glyph of
    /// its header's first command. The insertion is an editor command executed through the
    /// undo/redo command manager.
    /// </summary>
    static public Glyph AddMethod(SourceCode.UserData.Class cls, BaltieEditorControl baltieEditorControl)
    {
      if (cls == null)
        throw new ArgumentNullException("cls");
      if (baltieEditorControl == null)
        throw new ArgumentNullException("baltieEditorControl");

      MELMEREN.Baltie4.IconCode.IconMethod iconMethod = MELMEREN.Baltie4.IconCode.IconMethod.CreateIconMethod(cls, null);
      iconMethod.Access.Value = MemberAccess.Private;
      MELMEREN.Baltie4.IconCode.IconCode iconCode = new IconCode.IconCode(null);
      iconCode.Icons.Add(new IndentCommand());
      iconMethod.Code.Value = iconCode;

      // Inserts before a trailing DirectClassContent member if there is one. Example: five members
      // with the last being DirectClassContent gives index 4.
      int index = cls.Members.Count;
      if (index > 0 && cls.Members.GetAt(index - 1) is DirectClassContent)
        index--;

      IPropertyService propertyService = (IPropertyService)XServiceManager.Services[typeof(IPropertyService)];
      // The section-comment option defaults to true when the setting is absent.
      bool result = propertyService.RootKey.OpenSubKey(@"BaltieEditor\Editing").GetBooleanValue("InsertSectionComment", true);

      int iconMethodCount = 0;
      IconMethod lastMethod = null;
      // Counts icon methods and keeps the first one found. The grouped path below runs only when
      // that count is one, so it is then the class's only icon method.
      for (int i = 0; i < cls.Members.Count; i++)
      {
        if (cls.Members.GetAt(i) is IconMethod)
        {
          if (iconMethodCount == 0)
            lastMethod = cls.Members.GetAt(i) as IconMethod;
          iconMethodCount++;
        }
      }

      // When the class has exactly one icon method and the option is on, a blank line, a section
      // comment and more line ends are appended to that method's code. They are applied together
      // with the insertion as one group command.
      if (iconMethodCount == 1 && result != false)
      {
        MELMEREN.IDE.CommandManager cm = baltieEditorControl.UndoRedoEngine.CommandManager;
        new MELMEREN.IDE.GroupCommand(cm, string.Empty, 
          new CommandManager.Command[]
          {
            new MELMEREN.Baltie4.Editor.Glyphs.Data.AddIntoIconCollectionCommand(baltieEditorControl.UndoRedoEngine.CommandManager, string.Empty, ((IconCode.IconCode)lastMethod.Code.Value).Icons, new Baltie4.IconCode.EndOfLineCommand()),
            new MELMEREN.Baltie4.Editor.Glyphs.Data.AddIntoIconCollectionCommand(baltieEditorControl.UndoRedoEngine.CommandManager, string.Empty, ((IconCode.IconCode)lastMethod.Code.Value).Icons, new IconCode.TextCommentCommand(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.MethodViewerForm.MethodsSection"))), // комментарий к методам
            new MELMEREN.Baltie4.Editor.Glyphs.Data.AddIntoIconCollectionCommand(baltieEditorControl.UndoRedoEngine.CommandManager, string.Empty, ((IconCode.IconCode)lastMethod.Code.Value).Icons, new Baltie4.IconCode.EndOfLineCommand()),
            new MELMEREN.Baltie4.Editor.Glyphs.Data.AddIntoIconCollectionCommand(baltieEditorControl.UndoRedoEngine.CommandManager, string.Empty, ((IconCode.IconCode)lastMethod.Code.Value).Icons, new Baltie4.IconCode.EndOfLineCommand()),
            new MELMEREN.Baltie4.Editor.Glyphs.Data.AddIntoIconCollectionCommand(baltieEditorControl.UndoRedoEngine.CommandManager, string.Empty, ((IconCode.IconCode)lastMethod.Code.Value).Icons, new Baltie4.IconCode.EndOfLineCommand()),
            new MELMEREN.IDE.AddIntoCollectionCommand(baltieEditorControl.UndoRedoEngine.CommandManager, cls.Members, iconMethod, index)
          }
        ).Execute();
      }
      else
      {
        new MELMEREN.IDE.AddIntoCollectionCommand(
          baltieEditorControl.UndoRedoEngine.CommandManager, cls.Members, iconMethod, index).Execute();
      }

      return baltieEditorControl.CommandToGlyph(iconMethod.IconMethodHeader.Icons.FirstCommand);
    }

    /// <summary>
    /// Creating a new method from this form only reports the function as unavailable through the
    /// notifier service.
    /// </summary>
    private void btnMethodHeader_Click(object sender, EventArgs e)
    {
      IDemoUnavailableFunctionNotifierService nas = (IDemoUnavailableFunctionNotifierService)XServiceManager.Services[typeof(IDemoUnavailableFunctionNotifierService)];
      nas.ReportUnavailableFunction();
    }

    MELMEREN.Baltie4.Editor.Glyphs.Glyph methodGlyph;

    public MELMEREN.Baltie4.Editor.Glyphs.Glyph MethodGlyph
    {
      get
      {
        return methodGlyph;
      }
    }
    /// <summary>
    /// Builds a call to the selected method: a call glyph carrying the row's custom image, then
    /// opening and closing round brackets. It hands them back through CallDoDragDrop.
    /// </summary>
    private void miCreateMethodCall(object sender, System.EventArgs e)
    {
      if (this.lbHelpersWindow.SelectedValue != null)
      {
        ObjectWrapper ow = (ObjectWrapper)this.lbHelpersWindow.SelectedValue;
        string name = ow.Name;
        FastArray<Glyph> glyphs = new FastArray<Glyph>();
        glyphs.Add(MELMEREN.Baltie4.Editor.Glyphs.Data.GlyphFactory.CreateInstance(new SourceCodeMethodCallCommand(name, ow.UserImage)));
        glyphs.Add(MELMEREN.Baltie4.Editor.Glyphs.Data.GlyphFactory.CreateInstance(new Baltie4.IconCode.RoundBracketCommand(IconDirection.Front)));
        glyphs.Add(MELMEREN.Baltie4.Editor.Glyphs.Data.GlyphFactory.CreateInstance(new Baltie4.IconCode.RoundBracketCommand(IconDirection.Back)));
        CallDoDragDrop(glyphs.ToArray());
      }
    }

    /// <summary>
    /// Set on mouse down in the list, so a button release counts only when the press also happened
    /// in the list.
    /// </summary>
    bool started = false;

    /// <summary>
    /// Releasing the left button off a method icon scrolls the editor to the method; over the icon
    /// it creates a call. A single right click opens the context menu.
    /// </summary>
    private void lbHelpersWindow_MouseUp(object sender, MouseEventArgs e)
    {
      if (this.lbHelpersWindow.Items.Count > 0 && started)
      {
        started = false;
        if (e.Button == MouseButtons.Left && !lbHelpersWindow.OverMethod)
        {
          if (ScrollToMethod())
          {
            // A release within 10 pixels of the press point returns early.
            if (XMath.Distance(startX, startY, e.X, e.Y) < 10)
              return;
          }
        }
        else if (e.Button == MouseButtons.Left)
        {
          if (this.lbHelpersWindow.SelectedRow >= 0)
          {
            this.miCreateMethodCall(sender, e);
          }
        }
        else if (e.Button == MouseButtons.Right)
        {
          if (e.Clicks == 1)
          {
            ContextMenu contextMenu = new ContextMenu();
            IMenuIconService iconService = (IMenuIconService)XServiceManager.Services[typeof(IMenuIconService)];
            using (MenuExtender menuExtender = new MenuExtender())
            {
              menuExtender.ImageList = iconService.Icons.ImageList;
              MenuItem menuItem;

              if (this.lbHelpersWindow.SelectedRow >= 0)
              {
                menuItem = new MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.MethodViewerForm.CreateMethodCall"), this.miCreateMethodCall);
                // Creating a call, editing and removing require an unlocked header; scrolling to
                // the method only requires an icon method.
                menuItem.Enabled = IsValidIconMethod(true);
                menuItem.DefaultItem = true;
                menuExtender.SetExtEnable(menuItem, true);
                contextMenu.MenuItems.Add(menuItem);
                contextMenu.MenuItems.Add("-");

                menuItem = new MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.MethodViewerForm.EditMethod"), this.miEditMethod_Click);
                menuItem.Shortcut = Shortcut.F2;
                menuItem.Enabled = IsValidIconMethod(true);
                menuExtender.SetExtEnable(menuItem, true);
                contextMenu.MenuItems.Add(menuItem);

                menuItem = new MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.MethodViewerForm.ScrollToMethod"), this.btnScrollToMethod_Click);
                menuItem.Shortcut = Shortcut.F3;
                menuItem.Enabled = IsValidIconMethod(false);
                menuExtender.SetExtEnable(menuItem, true);
                contextMenu.MenuItems.Add(menuItem);

                contextMenu.MenuItems.Add("-");
              }

              menuItem = new MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.MethodViewerForm.CreateNewMethod"), this.btnMethodHeader_Click);
              menuExtender.SetExtEnable(menuItem, true);
              menuExtender.SetImageIndex(menuItem, iconService.Icons.GetImageIndex("File.New"));
              contextMenu.MenuItems.Add(menuItem);

              contextMenu.MenuItems.Add("-");

              menuItem = new MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.MethodViewerForm.RemoveMethod"), new EventHandler(this.miRemove));
              menuItem.Shortcut = Shortcut.Del;
              menuItem.Enabled = IsValidIconMethod(true) && lbHelpersWindow.SelectedRow >= 0;
              menuExtender.SetExtEnable(menuItem, true);
              menuExtender.SetImageIndex(menuItem, iconService.Icons.GetImageIndex("Edit.Delete"));
              contextMenu.MenuItems.Add(menuItem);

              contextMenu.Show(this.lbHelpersWindow, new Point(e.X, e.Y));
            }
          }
        }
      }
    }

    /// <summary>
    /// True when the selected row is an icon method. When noHeaderLock is true, its header must
    /// also be unlocked.
    /// </summary>
    private bool IsValidIconMethod(bool noHeaderLock)
    {
      if (this.lbHelpersWindow.SelectedRow < 0 || this.lbHelpersWindow.SelectedRow >= this.lbHelpersWindow.Items.Count)
        return false;

      ObjectWrapper ow = (ObjectWrapper)this.lbHelpersWindow.Items[this.lbHelpersWindow.SelectedRow];
      if (ow == null)
        return false;

      // Only the first object of a group is checked, so an overloaded name counts as an icon
      // method when its first overload is one.
      if (!(ow.CcObject[0] is IconMethod))
        return false;
      
      if (!noHeaderLock)
        return true;

      return !(((IconMethod)ow.CcObject[0]).HeaderLocked.Value);
    }


    private void miPaste(object sender, System.EventArgs e)
    {
    }

    private void miCut(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Removes the selected method by removing the glyph of its header's first command, then
    /// rebuilds the list to drop the row.
    /// </summary>
    private void miRemove(object sender, System.EventArgs e)
    {
      if (IsValidIconMethod(true))
      {
        IconMethod iconMethod = ((ObjectWrapper)this.lbHelpersWindow.Items[this.lbHelpersWindow.SelectedRow]).CcObject[0] as IconMethod;

        MELMEREN.Baltie4.IconCode.IconCommand ic = iconMethod.IconMethodHeader.Icons.FirstCommand;
        MELMEREN.Baltie4.Editor.Glyphs.Glyph gl = baltieEditorControl.CommandToGlyph(ic);
        gl.Remove();

        PopulateList();
      }
    }

    /// <summary>
    /// Scrolls the editor so the selected method's header is visible, but only when the row differs
    /// from the last one scrolled to. It returns true for any valid icon method row, even when no
    /// scroll was needed.
    /// </summary>
    private bool ScrollToMethod()
    {
      if (IsValidIconMethod(false))
      {
        int index = this.lbHelpersWindow.SelectedRow;
        if (this.selected != index)
        {
          IconMethod iconMethod = ((ObjectWrapper)this.lbHelpersWindow.Items[index]).CcObject[0] as IconMethod;
          MELMEREN.Baltie4.IconCode.IconCommand cmd = iconMethod.IconMethodHeader.Icons.FirstCommand;
          MELMEREN.Baltie4.Editor.Glyphs.Glyph glyph = this.baltieEditorControl.CommandToGlyph(cmd);
          this.baltieEditorControl.EnsureVisible(glyph, true);
          selected = index;
        }
        return true;
      }
      return false;
    }

    private void btnScrollToMethod_Click(object sender, System.EventArgs e)
    {
      ScrollToMethod();
    }

    /// <summary>
    /// Closes the form and starts editing the method header. The edit call is posted with
    /// BeginInvoke rather than made directly, and Application.DoEvents then processes pending
    /// messages.
    /// </summary>
    private void miEditMethod_Click(object sender, System.EventArgs e)
    {
      if (IsValidIconMethod(true))
      {
        IconMethod iconMethod = ((ObjectWrapper)this.lbHelpersWindow.Items[this.lbHelpersWindow.SelectedRow]).CcObject[0] as IconMethod;
        MELMEREN.Baltie4.IconCode.IconCommand cmd = iconMethod.IconMethodHeader.Icons.FirstCommand;
        MELMEREN.Baltie4.Editor.Glyphs.Glyph glyph = this.baltieEditorControl.CommandToGlyph(cmd);
        System.Delegate deleg = new EditGlyphDelegate(EditGlyph);
        
        this.BeginInvoke(deleg, new object[] { glyph });
        
        this.Close();
        Application.DoEvents();
      }
    }

    private delegate void EditGlyphDelegate(MELMEREN.Baltie4.Editor.Glyphs.Glyph glyph);

    private void EditGlyph(MELMEREN.Baltie4.Editor.Glyphs.Glyph glyph)
    {
      if (glyph == null)
        throw new ArgumentNullException("glyph");

      glyph.BeginEdit();
    }

    private void miCopy(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Pointer position and editor scroll offset captured at mouse down. They are used to measure
    /// click distance and to restore the view after a drag.
    /// </summary>
    int startX = 0;
    int startY = 0;
    Point startScrollPosition;

    /// <summary>
    /// While dragging with the left button, the editor follows the row under the pointer. Leaving
    /// the list width or moving onto a non-method row restores the editor's original scroll
    /// position.
    /// </summary>
    private void lbHelpersWindow_MouseMove(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        if (e.X < 0 || e.X > this.lbHelpersWindow.ClientWidth || !IsValidIconMethod(false))
        {
          ResetScrollPosition();
          return;
        }
        ScrollToMethod();
      }
    }

    private void lbHelpersWindow_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      this.startX = e.X;
      this.startY = e.Y;
      started = true;
      // Saved so ResetScrollPosition can undo any scrolling done while the button is held.
      startScrollPosition = this.baltieEditorControl.AutoScrollPosition;
      if (e.Button == MouseButtons.Left && !(lbHelpersWindow.OverMethod) && IsValidIconMethod(false))
      {
        ScrollToMethod();
      }
    }

    private void lbHelpersWindow_MouseWheel(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        this.btnScrollToMethod_Click(sender, e);
      }
    }

    /// <summary>
    /// Routes the checkbox through the SortByName property so the field, the checkbox and the list
    /// stay in step.
    /// </summary>
    private void cbSortByName_CheckedChanged(object sender, EventArgs e)
    {
      this.SortByName = cbSortByName.Checked;
    }

    private bool sortByName = false;
    [DefaultValue(false)]
    public bool SortByName
    {
      get
      {
        return this.sortByName;
      }
      // A real change repopulates the list. Setting Checked here raises CheckedChanged again, but
      // the value then matches and the call returns without doing anything more.
      set
      {
        if (this.sortByName != value)
        {
          this.sortByName = value;
          this.cbSortByName.Checked = value;
          this.PopulateList();
        }
      }
    }

    public override string HelpKeyword
    {
      get
      {
        return @"ModeProgram.Helpers";
      }
    }

    /// <summary>
    /// Form-wide shortcuts: Escape closes, Delete removes, F2 edits, F3 scrolls to the method and
    /// Return creates a call. Events already handled elsewhere are skipped.
    /// </summary>
    private void lbHelpersWindow_KeyDown(object sender, KeyEventArgs e)
    {
      if (!e.Handled)
      {
        switch (e.KeyData)
        {
          case Keys.Escape:
            {
              this.Close();
              break;
            }
          case Keys.Delete:
            {
              this.miRemove(sender, e);
              e.Handled = true;
              break;
            }
          case Keys.F2:
            {
              this.miEditMethod_Click(sender, e);
              e.Handled = true;
              break;
            }
          case Keys.F3:
            {
              this.btnScrollToMethod_Click(sender, e);
              e.Handled = true;
              break;
            }
          case Keys.Return:
            {
              this.miCreateMethodCall(sender, e);
              e.Handled = true;
              break;
            }
          default:
            {
              break;
            }
        }
      }
    }

    private void lbHelpersWindow_MouseEnter(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// AutoScrollPosition reads back as negative offsets but is set with positive ones, hence the
    /// negation. Clearing selected lets the next ScrollToMethod scroll again.
    /// </summary>
    private void ResetScrollPosition()
    {
      this.baltieEditorControl.AutoScrollPosition = new Point(-startScrollPosition.X, -startScrollPosition.Y);
      selected = -1;
    }

    private void lbHelpersWindow_MouseLeave(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Orders name groups by their first object. When both are icon methods and only one has a
    /// locked header, the locked one comes first; otherwise names are compared case-sensitively in
    /// the current UI culture.
    /// </summary>
    class SortByNameComparer : IComparer
    {
      #region IComparer Members

      public int Compare(object x, object y)
      {
        // Everything sorted here is the CCObject[0]
        CodeCompletion.ICodeCompletionObject xCC = (CodeCompletion.ICodeCompletionObject)((ArrayList)x)[0];
        CodeCompletion.ICodeCompletionObject yCC = (CodeCompletion.ICodeCompletionObject)((ArrayList)y)[0];

        if (xCC is IconMethod && yCC is IconMethod && ((IconMethod)xCC).HeaderLocked.Value != ((IconMethod)yCC).HeaderLocked.Value)
        {
          if (((IconMethod)xCC).HeaderLocked.Value)
            return -1;

          if (((IconMethod)yCC).HeaderLocked.Value)
            return 1;
        }

        string xName = xCC.Name;
        string yName = yCC.Name;
        return string.Compare(xName, yName, false, LocalizationManager.CurrentUICulture);
      }

      #endregion
    }
  }
}
