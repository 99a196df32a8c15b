using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Security;

using MELMEREN.SourceCode.Navigator;
using MELMEREN.ObjectBrowser.TreeItems;
using MELMEREN.Localization;
using MELMEREN.Windows.Forms;
using SdcLanguages = MELMEREN.SourceCode.Languages;
using MELMEREN.CodeCompletion;

namespace MELMEREN.ObjectBrowser.Controls
{
    /// <summary>
    /// Parent class of navigator controls.
    /// </summary>
    public class NavigatorControl: MELMEREN.Windows.Forms.UserControl
    {
        #region Attributes

            public const string PanelGuid = "1237B5D8-8FF6-4C40-9066-F3B3B7CBF1B7";

            /// <summary>
            /// Naming container for the component's children components.
            /// </summary>
            protected System.ComponentModel.Container components = null;

            // ---------------------------------------------------------------------
            //    GUI Controls
            // ---------------------------------------------------------------------
            private System.Windows.Forms.Label lblTitleVertical;

            /// <summary>
            /// The class navigatonal tree view control.
            /// </summary>
            private NavigatorTree twNavigator;
            #region Local Events
                private NavigateEventHandler navigate;
            #endregion
        #endregion

        #region Events & handlers
        #region Public events

            /// <summary>
            /// Raised when the user requests navigation to the specified compilation unit.
            /// </summary>
            public event NavigateEventHandler Navigate
            {
                // The accessors are synchronized so that concurrent subscribe and unsubscribe
                // calls do not lose a handler while the delegate field is being combined.
                [MethodImpl(MethodImplOptions.Synchronized)]
                    add { navigate += value; }
                [MethodImpl(MethodImplOptions.Synchronized)]
                    remove { navigate -= value; }
            }
        #endregion
        #region Protected events

            /// <summary>
            /// Fires the Navigate event.
            /// </summary>
            /// <param name="e">        navigate event arguments.</param>
            protected void FireNavigateEvent(NavigateEventArgs e)
            {
                // The delegate is copied to a local first so that a handler removed on another
                // thread between the null test and the call cannot cause a null invocation.
                NavigateEventHandler n = navigate;
                if (n != null)
                    n(this, e);
            }
        #endregion
        #endregion

        #region Properties
            #region Public properties

            private ObjectBrowserForm objectBrowser;

            internal ObjectBrowserForm ObjectBrowser {
                get { return objectBrowser; }
                set { objectBrowser = value; }
                }

            /// <summary>
            /// Gets the compilation unit of the currently focused item if at least one exists.
            /// </summary>
            public ICodeCompletionObject SelectedCompilationUnit
            {
                get
                { 
                    TreeItemSourceCode item = twNavigator.FocusedItem as TreeItemSourceCode;
                    if (item == null)
                        return null;
                    else 
                        return Utility.GetCompilationUnit(item.ResolutionRepresentant.Object);
                }
            }


            /// <summary>
            /// Returns the tree control which is the main part of the control.
            /// </summary>
            public NavigatorTree TreeView {
                get { return this.twNavigator; }
                }
            #endregion
        #endregion

        private Dictionary<ICodeCompletionObject, RootNamespaceTreeItem> compilationUnitToItem
            = new Dictionary<ICodeCompletionObject, RootNamespaceTreeItem>();
        private Dictionary<RootNamespaceTreeItem, ICodeCompletionObject> itemToCompilationUnit
            = new Dictionary<RootNamespaceTreeItem, ICodeCompletionObject>();

        #region constructor
        public NavigatorControl()
        {
            InitializeComponent();

            // listen to navigator settings changes
            // Namespaces handling
            TreeView.Settings.FlattenNamespaceChanged
                += new EventHandler(Settings_FlattenNamespaceChanged);

        }
        #endregion

        #region methods


        /// <summary>
        /// Collection events are hooked on Load rather than in the constructor because
        /// ObjectBrowser is assigned after construction and the handle must exist for
        /// OnCompilationUnitAdded.
        /// </summary>
        private void OnNavigatorLoad(object sender, System.EventArgs e) {
            twNavigator.Navigate += OnNavigate;

            if (ObjectBrowser != null) {
                ObjectBrowser.CompilationUnits.Removed += OnCompilationUnitRemoved;
                ObjectBrowser.CompilationUnits.Added += OnCompilationUnitAdded;
                }
            }

        /// <summary>
        /// Focus the item corresponding to the specified object or tries to open the compilation unit containing the specified object.
        /// </summary>
        /// <param name="resolution">           resolution whose representant is the entity to focus.</param>
        public void FocusItem(ICodeCompletionObjectResolution resolution)
        {
            FocusItem(resolution, true);

            } //FocusItem

        /// <summary>
        /// Focus the item corresponding to the specified object or tries to open the compilation unit containing the specified object.
        /// </summary>
        /// <param name="resolution">           resolution whose representant is the entity to focus.</param>
        /// <param name="showChildren">         true, if children of the found item should be revealed; otherwise false.
        ///                                      Note that this argument is honored only if item is successfully found.</param>
        public void FocusItem(ICodeCompletionObjectResolution resolution, bool showChildren) {
            // An empty or inconsistently classified resolution has no single representant to
            // focus, so the call does nothing.
            if (resolution.Count == 0 || !resolution.IsClassificationConsistent)
                return;

            FocusItem(resolution.Representant.Object, showChildren); 
            } //FocusItem

        /// <summary>
        /// Focus the item corresponding to the specified object or tries to open the compilation unit containing the specified object.
        /// </summary>
        /// <param name="ccObject">          representant of the entity to focus.</param>
        public void FocusItem(ICodeCompletionObject ccObject) {
            FocusItem(ccObject, true);
            } //FocusItem

        /// <summary>
        /// Focus the item corresponding to the specified object or tries to open the compilation unit containing the specified object.
        /// </summary>
        /// <param name="ccObject">          representant of the entity to focus.</param>
        /// <param name="showChildren">      true, if children of the found item should be revealed; otherwise false.</param>
        public void FocusItem(ICodeCompletionObject ccObject, bool showChildren) {
            if (ccObject == null)
                return;
            // Objects that cannot be traced to a compilation unit cannot be loaded, so the request
            // is dropped.
            ICodeCompletionObject compilationUnit = Utility.GetCompilationUnit(ccObject);
            if (compilationUnit == null)
                return;

            // make sure the unit is loaded
            lock(objectBrowser.CompilationUnits)// block manipulation on defaut cu collection to get correct presence
                if (!objectBrowser.CompilationUnits.Contains(compilationUnit))
                    objectBrowser.CompilationUnits.Add(compilationUnit);

            // find the item
            NavigatorTree navigatorTree = twNavigator;
            // The lookup runs after the unit is added so that its root item can already be
            // present; when the add is dispatched to the UI thread later, the item may not be
            // found yet and nothing is focused.
            TreeItemSourceCode item = navigatorTree.LookUpFirstItem(ccObject);
            if (item != null) {
                navigatorTree.SelectedItem = item;

                if (showChildren)
                    navigatorTree.ScrollToTreeBranch(item);
                else
                    navigatorTree.ScrollToItem(item);
                }
        } //FocusItem


        /// <summary>
        /// Reacts on when a navigation request is raised.
        /// </summary>
        /// <param name="sender">Source of the request.</param>
        /// <param name="e">Arguments carrying new position to be navigated.</param>
        protected void OnNavigate(object sender, NavigateEventArgs e)
        {
            this.FireNavigateEvent(e);
        }

        #endregion

        /// <summary>
        /// Method representing reaction on addition of the compilation
        /// unit to the collection.</summary>
        /// <param name="compilationUnit">Reference to newly added compilation unit.</param>
        protected void OnCompilationUnitAdded(ICodeCompletionObject compilationUnit)
        {
            #region Test preconditions
            if (this.IsDisposed)
                return;

            // BeginInvoke needs a window handle, so a call before the handle exists is rejected
            // rather than dropped silently.
            if (IsHandleCreated == false)
                throw new InvalidOperationException("Cannot execute.");
            #endregion

            #region Dispatch the work to UI thread
            if (this.InvokeRequired)
            {
                // Work arriving from another thread is posted back to the UI thread; BeginInvoke
                // does not wait, so the caller returns before the tree changes.
                BeginInvoke(new AddCompilationUnitDelegate(OnCompilationUnitAdded), new object[] { compilationUnit });
                return;
            } 
            #endregion

            RootNamespaceTreeItem item;
            // A unit that already has a root item is not added twice; the only effect is to select
            // it when nothing is selected yet.
            if (compilationUnitToItem.TryGetValue(compilationUnit, out item)) {
                if (twNavigator.SelectedItem == null)
                    twNavigator.SelectedItem = item;
                return;
            }

            // create new root namespace item
            DefaultCodeCompletionObjectResolution resolution = new DefaultCodeCompletionObjectResolution();
            resolution.Add(compilationUnit, TypeSubstitutionMap.EmptyMap);
            item = new RootNamespaceTreeItem(resolution);

            // show it in the list
            twNavigator.Items.Add(item);

            if (twNavigator.SelectedItem == null) {
                twNavigator.SelectedItem = item;
                twNavigator.ScrollToItem(item);
                }

            // The two dictionaries are filled together and must always hold the same pairs, one in
            // each direction; removal clears both.
            compilationUnitToItem.Add(compilationUnit, item);
            itemToCompilationUnit.Add(item, compilationUnit);
        }

        /// <summary>
        /// Method representing reaction on removal of the compilation
        /// unit from the collection.
        /// Argument is the compilation unit which is currently beeing removed.
        /// </summary>
        /// <param name="compilationUnit">Reference to compilation unit 
        /// which was removed.</param>        
        protected void OnCompilationUnitRemoved(ICodeCompletionObject compilationUnit) {
            try {

                RootNamespaceTreeItem item;
                // Removal of a unit that has no root item is reported by the assertion in debug
                // builds and otherwise ignored.
                if (compilationUnitToItem.TryGetValue(compilationUnit, out item)) {
                    twNavigator.Items.Remove(item);

                    itemToCompilationUnit.Remove(item);
                    compilationUnitToItem.Remove(compilationUnit);
                } else
                    Debug.Assert(false);
            } catch (ArgumentOutOfRangeException) {
                // We can ignore it - some of the unit was probably unloaded for some reason
                return;
            }
        }

        protected void InitializeComponent() {
            this.twNavigator = new NavigatorTree();
            this.SuspendLayout();

            // 
            // twNavigator
            // 
            this.twNavigator.AutoScroll = true;
            this.twNavigator.BackColor = SystemColors.Window;
            this.twNavigator.Controls.Add(this.twNavigator.TreeHeader);
            this.twNavigator.Dock = System.Windows.Forms.DockStyle.Fill;
            this.twNavigator.InactiveSelectionColor = System.Drawing.SystemColors.ScrollBar;
            this.twNavigator.Location = new System.Drawing.Point(0, 0);
            this.twNavigator.Name = "twNavigator";
            this.twNavigator.KeyDown += new System.Windows.Forms.KeyEventHandler(this.twNavigator_KeyDown);
            this.twNavigator.SelectionColor = System.Drawing.SystemColors.Highlight;
            this.twNavigator.ShowExpansionMarks = true;
            this.twNavigator.ShowSelectionCue = false;
            this.twNavigator.AlwaysFocusSelection = true;
            this.twNavigator.LeftMargin = 10;
            this.twNavigator.RootIndent = 10;
            this.twNavigator.NormalMinimalIndent = 10;
            this.twNavigator.ShowLines = false;
            this.twNavigator.Size = new System.Drawing.Size(224, 240);
            this.twNavigator.TabIndex = 1;
            // 
            // TreeHeader
            // 
            this.twNavigator.TreeHeader.Location = new System.Drawing.Point(0, 0);
            this.twNavigator.TreeHeader.Name = "";
            this.twNavigator.TreeHeader.Size = new System.Drawing.Size(224, 20);
            this.twNavigator.TreeHeader.TabIndex = 0;
            // 
            // NavigatorControl
            // 
            this.Controls.Add(this.twNavigator);
            this.Name = "NavigatorControl";
            this.Size = new System.Drawing.Size(224, 240);
            this.Load += new System.EventHandler(OnNavigatorLoad);
            this.ResumeLayout(false);
            
            }

        #region Control Methods

        protected internal override void OnLocalizationChanged(EventArgs e)
        {
            base.OnLocalizationChanged (e);
            this.Text = LocalizationManager.GetString("MELMEREN.ObjectBrowser.Controls.NavigatorControl.Text");
        }
        #endregion

        #region Initialization & Disposal
        /// <summary>
        /// Releases used resources.
        /// </summary>
        /// <param name="disposing">  true, if the managed resources should be disposed; otherwise only unmanaged
        ///                                  resources are disposed.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (twNavigator != null)
                    twNavigator.Dispose();
            }
            base.Dispose (disposing);
        }
        #endregion

        #region Delegates

        /// <summary>
        /// Delegate used to dispatch work to UI thread.
        /// </summary>
        private delegate void AddCompilationUnitDelegate(ICodeCompletionObject compilationUnit);

        #endregion

        private void twNavigator_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            Keys keyCode = e.KeyCode;
            if (keyCode != Keys.Delete)
                return;

            // delete key allows deletion of selected root compilation unit
            if (twNavigator.SelectedItem is RootNamespaceTreeItem)
                objectBrowser.CompilationUnits.Remove(((RootNamespaceTreeItem)twNavigator.SelectedItem).CompilationUnit);
            }

        /// <summary>
        /// A change to namespace flattening rebuilds every root item by removing and re-adding each
        /// unit, since the items are built for one layout only.
        /// </summary>
        private void Settings_FlattenNamespaceChanged(object sender, EventArgs e) {
            TreeView.BeginUpdate();
            try {
                // collect items
                ICodeCompletionObject[] units = new ICodeCompletionObject[compilationUnitToItem.Count];
                // Keys are copied to an array first because the loops below modify the dictionary
                // being enumerated.
                compilationUnitToItem.Keys.CopyTo(units, 0);

                // remove
                foreach (ICodeCompletionObject unit in units)
                    OnCompilationUnitRemoved(unit);

                // insert
                foreach (ICodeCompletionObject unit in units)
                    OnCompilationUnitAdded(unit);
            } finally {
                TreeView.EndUpdate();
                }
            }
    }
}
