/*
 * Shows the debugger's breakpoints in a checkable list with a toolbar to remove the selected one,
 * clear all, or switch all on or off. The constructor fetches the debugger and the icon service
 * from XServiceManager and subscribes to the breakpoint collection's Inserted and Removed events.
 * It then flags the list for loading, and the load waits until the control is visible: the flag is
 * checked on set, on paint and on visibility change. Each row is a BreakpointListViewItem that
 * listens to its own breakpoint and redraws its text, check state, hit count and icon. User
 * actions change the debugger's collection or the breakpoints, and the list follows through those
 * events; Dispose detaches the collection handlers.
 */
using System;
using MELMEREN.SourceCode;
using MELMEREN.IDE.Debugger;
using MELMEREN.IDE.Services;
using MELMEREN.Windows.Forms;
using MELMEREN.Localization;
using MELMEREN.XUtility;

namespace MELMEREN.IDE.Controls
{
    /// <summary>
    /// Summary description for DebuggerBreakpointControl.
    /// </summary>
    public class DebuggerBreakpointControl : UserControl
    {
        /// <summary>
        /// Rows are BreakpointListViewItem instances, added by LoadBreakpoints and
        /// Breakpoints_Inserted; the remove and check handlers cast each item to that type.
        /// </summary>
        private SortedListView lvBreakpoints;
        private System.Windows.Forms.ColumnHeader chName;
        private System.Windows.Forms.ColumnHeader chHitCount;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;
        private System.Windows.Forms.ToolBar tbButtons;
        private System.Windows.Forms.ToolBarButton tbRemove;
        private System.Windows.Forms.ToolBarButton tbClearAll;
        private System.Windows.Forms.ToolBarButton tbToogleEnabled;
        private System.Windows.Forms.ToolBarButton tbSeparator;
        private IDebugger debugger;
        private IMenuIconService service;
        /// <summary>
        /// Indexes into the shared icon list, looked up once in the constructor; Refresh reads them
        /// only when the icon service was found, so their default of zero is never used as an icon.
        /// </summary>
        private int indexBreakpointUnresolved;
        private int indexBreakpointActive;
        private int indexBreakpointInactive;
        private System.Windows.Forms.Panel panel1;
 
        
        /// <summary>
        /// True while the list must be rebuilt from the debugger; cleared once a load runs, so
        /// later paints do not rebuild it again.
        /// </summary>
        private bool forceLoadingBreakpoints = false;

        public DebuggerBreakpointControl()
        {
            InitializeComponent();

            // In the designer no services are looked up and the list stays empty.
            if (!DesignMode)
            {
                debugger = (IDebugger)XServiceManager.Services.GetService(typeof(IDebugger));
                service = (IMenuIconService)XServiceManager.Services.GetService(typeof(IMenuIconService));
               
                if (service != null)
                {
                    // load a image list that correspond with the main image list
                    tbButtons.ImageList = lvBreakpoints.LargeImageList = lvBreakpoints.SmallImageList = service.Icons.ImageList;                    
                    indexBreakpointUnresolved = service.Icons.GetImageIndex("Debugger.BreakpointNoSymbols");
                    indexBreakpointActive = service.Icons.GetImageIndex("Debugger.Breakpoint");
                    indexBreakpointInactive = service.Icons.GetImageIndex("Debugger.BreakpointInactive");           
                    tbClearAll.ImageIndex = service.Icons.GetImageIndex("Edit.DeleteCommands");
                    tbRemove.ImageIndex = service.Icons.GetImageIndex("Edit.Delete");
                    // The toggle button reuses the inactive-breakpoint icon.
                    tbToogleEnabled.ImageIndex = service.Icons.GetImageIndex("Debugger.BreakpointInactive");
                }

                if (debugger != null)
                {
                    // handle insert/remove breakpoints
                    debugger.Breakpoints.Removed += new MELMEREN.SourceCode.CollectionChangeHandler(Breakpoints_Removed);
                    // These handlers keep the list in step with the collection without a full
                    // reload.
                    debugger.Breakpoints.Inserted += new MELMEREN.SourceCode.CollectionChangeHandler(Breakpoints_Inserted);
                }

                UpdateButtons();
                // The setter calls CheckLoadBreakpoints, which loads at once only if the control
                // is visible; otherwise the flag stays set and OnVisibleChanged or OnPaint loads
                // later.
                ForceLoadingBreakpoints = true;
                // Called with nulls just to set the remove button from the current selection,
                // which is empty here, so it starts disabled.
                lvBreakpoints_SelectedIndexChanged(null, null);
            }

            tbButtons.ShowToolTips = true;
            BackColor = System.Drawing.Color.White;
            panel1.BackColor = System.Drawing.SystemColors.Control;
        }

        /// <summary>
        /// Updates the buttons showed
        /// </summary>
        private void UpdateButtons() 
        {
            if (debugger != null) 
            {
                // Remove is left alone here because it follows the selection instead. For example,
                // with three breakpoints both buttons are enabled; with none both are disabled.
                tbClearAll.Enabled = tbToogleEnabled.Enabled = debugger.Breakpoints.Count > 0;    
            } 
            else 
            {
                tbRemove.Enabled = tbClearAll.Enabled = tbToogleEnabled.Enabled = false;
            }
        }
        
        /// <summary>
        /// Localizes all components
        /// </summary>
        /// <param name="e"></param>
        protected internal override void OnLocalizationChanged(EventArgs e)
        {
            base.OnLocalizationChanged (e);
            // Run on each localization change, so column headers and tooltips follow the current
            // language.
            chName.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerBreakpointControl.Name");
		    chHitCount.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerBreakpointControl.HitCount");
            tbToogleEnabled.ToolTipText = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerBreakpointControl.tbToogleEnabled.ToolTipText");
            tbRemove.ToolTipText = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerBreakpointControl.tbRemove.ToolTipText");
            tbClearAll.ToolTipText = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerBreakpointControl.tbClearAll.ToolTipText");
        }
        

        #region Properties

        /// <summary>
        /// Gets or sets the back color. The default is <see cref="System.Drawing.Color.White"/>
        /// </summary>
        [
            System.ComponentModel.Category("Appearance"), 
            System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "White")
        ]
        public override System.Drawing.Color BackColor
        {
            get
            {
                // Passes through to the base; the attributes declare White as the default,
                // matching what the constructor assigns.
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
            }
        }

        /// <summary>
        /// A list row bound to one breakpoint; it keeps its owning control to read that control's
        /// icon service and icon indexes.
        /// </summary>
        public class BreakpointListViewItem : System.Windows.Forms.ListViewItem
        {
            private IBreakpoint breakpoint;
            private DebuggerBreakpointControl debuggerBreakpointControl;

            public IBreakpoint Breakpoint
            {
                get
                {
                    return this.breakpoint;
                }
            }

            public DebuggerBreakpointControl DebuggerBreakpointControl
            {
                get
                {
                    return this.debuggerBreakpointControl;
                }
            }
            
            public  BreakpointListViewItem (DebuggerBreakpointControl control, IBreakpoint breakpoint) 
            {
                if (breakpoint == null)
                    throw new ArgumentNullException("breakpoint");
                if (control == null)
                    throw new ArgumentNullException("control");
                this.debuggerBreakpointControl = control;
                this.breakpoint = breakpoint;
                // The row refreshes itself on every breakpoint change; Dispose must be called to
                // drop this subscription, or the breakpoint keeps the row referenced.
                this.breakpoint.Changed += new MELMEREN.SourceCode.ChangeEventHandler(breakpoint_Changed);
                Refresh ();
            }

            /// <summary>
            /// Called when the breakpoint object is changed
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void breakpoint_Changed(object sender, ChangeEventArgs e)
            {
                Refresh ();
            }

            private void Refresh() 
            {
                // After Dispose the breakpoint is null, and a disposed breakpoint is not read, so
                // late change events do nothing.
                if (breakpoint == null || breakpoint.IsDisposed)
                    return;
                this.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerBreakpointControl.LocationInfo", 
                                                          breakpoint.EditorLine + 1, 
                                                          breakpoint.EditorColumn + 1);
                // Once the row is in a list, setting Checked can raise the list's ItemCheck, whose
                // handler writes this same value back to the breakpoint.
                this.Checked = breakpoint.Active;
                // Formatted with the UI culture; a breakpoint hit 3 times shows "3 x".
                string strHits = string.Format(LocalizationManager.CurrentUICulture, "{0} x", breakpoint.CurrentHits);
                // The first refresh adds the hit-count column and later ones overwrite it, so the
                // row keeps exactly two columns.
                if (this.SubItems.Count > 1)
                    this.SubItems[1].Text = strHits;
                else
                    this.SubItems.Add(strHits);

                // Icons are set only when the icon service supplied the shared image list.
                if (debuggerBreakpointControl.service != null) 
                { 
                    // The debugger is looked up again through the service manager, not taken from
                    // the owning control.
                    IDebugger debugger = (IDebugger)XServiceManager.Services[typeof(IDebugger)];
                    // When not debugging, validity is ignored and only active or inactive is
                    // shown. While debugging, or if no debugger is found, an active breakpoint
                    // that is not valid gets the unresolved icon.
                    if (debugger != null && !debugger.IsDebugging) 
                    {
                        if (this.Breakpoint.Active)
                        {
                            this.ImageIndex = debuggerBreakpointControl.indexBreakpointActive;
                        }
                        else
                        {
                            this.ImageIndex = debuggerBreakpointControl.indexBreakpointInactive;
                        }
                    } 
                    else 
                    {
                        if (this.Breakpoint.Active && this.Breakpoint.IsValid)
                        {
                            this.ImageIndex = debuggerBreakpointControl.indexBreakpointActive;
                        } 
                        else if (this.Breakpoint.Active && !this.Breakpoint.IsValid) 
                        {
                            this.ImageIndex = debuggerBreakpointControl.indexBreakpointUnresolved;
                        }
                        else
                        {
                            this.ImageIndex = debuggerBreakpointControl.indexBreakpointInactive;
                        }
                    }
                }
            }
        
            /// <summary>
            /// Disposes the <see cref="BreakpointListViewItem"/>
            /// </summary>
            public void Dispose ()
            {
                // A new delegate for the same method and target unsubscribes the one added in the
                // constructor.
                this.breakpoint.Changed -= new MELMEREN.SourceCode.ChangeEventHandler(breakpoint_Changed);
                this.breakpoint = null;
            }
        } // class BreakpointListViewItem


        private bool ForceLoadingBreakpoints
        {
            get
            {
                return forceLoadingBreakpoints;
            }
            set
            {
                forceLoadingBreakpoints = value;
                if (value)
                    CheckLoadBreakpoints ();
            }
        }
        #endregion Properties

        #region overriden methods

        /// <summary>
        /// Checking before painting makes a pending load happen by the first paint at the latest.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            CheckLoadBreakpoints ();
            base.OnPaint (e);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged (e);
            CheckLoadBreakpoints ();
        }
        #endregion overriden methods

        private void CheckLoadBreakpoints()
        {
            // A hidden control leaves the flag set so the load happens when it is shown.
            if (Visible && forceLoadingBreakpoints)
            {
                LoadBreakpoints ();
                this.forceLoadingBreakpoints = false;
            }
        }

        /// <summary>
        /// Loads the breakpoints from the debugger
        /// </summary>
        private void LoadBreakpoints ()
        {
            if (debugger == null) return;
            // The flag is tested again inside the lock, so a second call after a load returns
            // without rebuilding.
            lock (this)
            {
                if (!forceLoadingBreakpoints)
                    return;
                forceLoadingBreakpoints = false;
                // Redrawing is suspended while all rows are cleared and re-added, then resumed by
                // EndUpdate.
                lvBreakpoints.BeginUpdate ();
                // clear all items
                lvBreakpoints.Items.Clear ();
                // add breakpoints
                foreach (IBreakpoint bp in debugger.Breakpoints)
                {
                    lvBreakpoints.Items.Add (new BreakpointListViewItem (this, bp));
                }
              
                lvBreakpoints.EndUpdate ();
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }

                // Detaching stops the debugger's collection from calling into a disposed control.
                if (debugger != null) 
                {
                    debugger.Breakpoints.Removed -= new MELMEREN.SourceCode.CollectionChangeHandler(Breakpoints_Removed);
                    debugger.Breakpoints.Inserted -= new MELMEREN.SourceCode.CollectionChangeHandler(Breakpoints_Inserted);
                    debugger = null;
                }

                service = null;				
            }
            
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lvBreakpoints = new SortedListView();
            this.chName = new System.Windows.Forms.ColumnHeader();
            this.chHitCount = new System.Windows.Forms.ColumnHeader();
            this.tbButtons = new System.Windows.Forms.ToolBar();
            this.tbRemove = new System.Windows.Forms.ToolBarButton();
            this.tbSeparator = new System.Windows.Forms.ToolBarButton();
            this.tbClearAll = new System.Windows.Forms.ToolBarButton();
            this.tbToogleEnabled = new System.Windows.Forms.ToolBarButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lvBreakpoints
            // 
            this.lvBreakpoints.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lvBreakpoints.CheckBoxes = true;
            this.lvBreakpoints.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                             this.chName,
                                                                                             this.chHitCount});
            this.lvBreakpoints.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvBreakpoints.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvBreakpoints.Location = new System.Drawing.Point(0, 32);
            this.lvBreakpoints.MultiSelect = false;
            this.lvBreakpoints.Name = "lvBreakpoints";
            this.lvBreakpoints.Size = new System.Drawing.Size(392, 176);
            this.lvBreakpoints.TabIndex = 0;
            this.lvBreakpoints.View = System.Windows.Forms.View.Details;
            this.lvBreakpoints.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvBreakpoints_KeyDown);
            this.lvBreakpoints.SelectedIndexChanged += new System.EventHandler(this.lvBreakpoints_SelectedIndexChanged);
            this.lvBreakpoints.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lvBreakpoints_ItemCheck);
            // 
            // chName
            // 
            this.chName.Text = "Name";
            this.chName.Width = 211;
            // 
            // chHitCount
            // 
            this.chHitCount.Text = "Hit Count";
            this.chHitCount.Width = 67;
            // 
            // tbButtons
            // 
            this.tbButtons.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
                                                                                         this.tbRemove,
                                                                                         this.tbSeparator,
                                                                                         this.tbClearAll,
                                                                                         this.tbToogleEnabled});
            this.tbButtons.Divider = false;
            this.tbButtons.Dock = System.Windows.Forms.DockStyle.None;
            this.tbButtons.DropDownArrows = true;
            this.tbButtons.Location = new System.Drawing.Point(4, 4);
            this.tbButtons.Name = "tbButtons";
            this.tbButtons.ShowToolTips = true;
            this.tbButtons.Size = new System.Drawing.Size(393, 26);
            this.tbButtons.TabIndex = 1;
            this.tbButtons.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tbButtons_ButtonClick);
            // 
            // tbSeparator
            // 
            this.tbSeparator.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tbButtons);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(392, 32);
            this.panel1.TabIndex = 2;
            // 
            // DebuggerBreakpointControl
            // 
            this.BorderColor = System.Drawing.Color.Gray;
            this.Controls.Add(this.lvBreakpoints);
            this.Controls.Add(this.panel1);
            this.Name = "DebuggerBreakpointControl";
            this.Size = new System.Drawing.Size(392, 208);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion Component Designer generated code

        /// <summary>
        /// Adds the breakpoint to the breakpoints collection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Breakpoints_Inserted(object sender, MELMEREN.SourceCode.CollectionChangeArgs e)
        {
            // Null or already disposed breakpoints get no row, and the buttons are left as they
            // were.
            IBreakpoint bp = (IBreakpoint)e.Item;
            if (bp == null || bp.IsDisposed)
                return;
            lvBreakpoints.Items.Add (new BreakpointListViewItem (this, bp));
            UpdateButtons ();
        }

        /// <summary>
        /// Removes the breakpoint from the collecion
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Breakpoints_Removed(object sender, MELMEREN.SourceCode.CollectionChangeArgs e)
        {
            // Every row whose breakpoint is the removed object, compared by reference, is
            // unsubscribed and taken out of the list.
            foreach (BreakpointListViewItem lvitem in lvBreakpoints.Items)
            {
                if (lvitem.Breakpoint == e.Item)
                {
                    lvitem.Dispose ();
                    lvitem.Remove ();
                }
            }
            UpdateButtons ();
        }

        /// <summary>
        /// e.NewValue is the state after the click, so checking a row activates its breakpoint and
        /// unchecking deactivates it.
        /// </summary>
        private void lvBreakpoints_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            ((BreakpointListViewItem)(lvBreakpoints.Items[e.Index])).Breakpoint.Active =  e.NewValue == System.Windows.Forms.CheckState.Checked;
        }

        /// <summary>
        /// Remove the selected item from the breakpoint.
        /// </summary>
        private void RemoveSelected ()
        {
            if (lvBreakpoints.SelectedItems != null) {
                lvBreakpoints.BeginUpdate ();
                // The selection is copied first because each Remove below fires
                // Breakpoints_Removed, which deletes rows and so changes SelectedItems during the
                // loop.
                BreakpointListViewItem[] bpItems =  (BreakpointListViewItem[])(XCollectionUtility.ToArray (lvBreakpoints.SelectedItems, typeof(BreakpointListViewItem)));
                foreach (BreakpointListViewItem bpItem in bpItems)
                {
                    // Only the debugger's collection is changed here; the row itself is removed by
                    // Breakpoints_Removed.
                    debugger.Breakpoints.Remove (bpItem.Breakpoint);
                }
            
                lvBreakpoints.EndUpdate ();
            }
        }

        private void lvBreakpoints_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Delete on the list does the same as the remove button.
            if (e.KeyCode == System.Windows.Forms.Keys.Delete) 
            {
                RemoveSelected ();
            }
        }

        private void tbButtons_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            if (e.Button == tbClearAll) 
            {
                // Only the debugger's collection is cleared; the rows are not touched here.
                debugger.Breakpoints.Clear ();
            } 
            else if (e.Button == tbRemove) 
            {
                RemoveSelected ();
            } 
            else if (e.Button == tbToogleEnabled) 
            {
                // If any breakpoint is active, all become inactive; otherwise all become active.
                // With two active and one inactive, all three end inactive; with all three
                // inactive, all become active.
                bool enabled = false;
                foreach (IBreakpoint bp in debugger.Breakpoints)
                {
                    if (bp.Active) 
                    {
                        enabled = true;
                        break;
                    }
                }
                foreach (IBreakpoint bp in debugger.Breakpoints)
                {
                    bp.Active = !enabled;
                }
            }
        }

        /// <summary>
        /// Remove is enabled only while at least one row is selected.
        /// </summary>
        private void lvBreakpoints_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // update buttons
            tbRemove.Enabled = lvBreakpoints.SelectedItems != null && lvBreakpoints.SelectedItems.Count > 0;
        }
    }
}
