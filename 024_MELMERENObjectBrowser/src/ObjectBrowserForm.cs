namespace MELMEREN.ObjectBrowser
{
    #region using
    using System.Windows.Forms;
    using MELMEREN.CodeCompletion;
    using MELMEREN.GAC;
    using MELMEREN.IDE.Services;
    using MELMEREN.IDE.Controls;
    using MELMEREN.IDE;
    using MELMEREN.ObjectBrowser.Controls;
    using MELMEREN.ObjectBrowser.Services;
    using MELMEREN.ObjectBrowser.TreeItems;
    using MELMEREN.SourceCode;
    using MELMEREN.SourceCode.Project;
    using MELMEREN.SourceCode.ReflectedData;
    using MELMEREN.SourceCode.UserData;
    using MELMEREN.Windows.Forms;
    using MELMEREN.XUtility;
    using System;
    using System.IO;
    using System.Reflection;
    using System.Xml;
    using Crownwood.DotNetMagic.Common;
    using Crownwood.DotNetMagic.Docking;
    using System.Collections;
    using System.ComponentModel;
    using System.Text;
    using System.Runtime.CompilerServices;
    using System.Threading;
    #endregion

    #region ObjectBrowserForm
	/// <summary>
	/// The class extends PersistForm. Its OnLoadState and OnSaveState overrides read and write the
	/// sub-keys used here, and OnClosing opens the settings key named by SettingsKey.
	/// </summary>
	[MELMEREN.Windows.Forms.PersistFormKey( "MELMEREN.ObjectBrowser.ObjectBrowserForm" )]
    public class ObjectBrowserForm : PersistForm
    {
        #region Children
        #region Children definition
        /// <summary>
        /// Assigned by InitializeComponent. OnLocalizationChanged passes it to MnemonicGenerator
        /// after every caption has been reset.
        /// </summary>
        protected System.Windows.Forms.MainMenu mainMenu;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Created in the constructor with this form as its owner. The View &gt; Search item and
        /// the F3 shortcut show it modelessly.
        /// </summary>
        protected SearchDialog searchDialog;
        /// <summary>
        /// Fills rootPanel and renders whatever OnNavigate passes to DisplayInfo. It also owns the
        /// NavigatePermission switch behind the hidden DEBUG menu.
        /// </summary>
        protected InfoControl infoControl;
        /// <summary>
        /// Wrapped in a docking Content rather than added to the form directly.
        /// EnsureVisibleSearchResults and the View menu show or hide it through the docking
        /// manager.
        /// </summary>
        protected SearchResultsListControl searchResultsControl;
        /// <summary>
        /// Docked on the left through contentNavigatorControl. Its tree's Settings object holds the
        /// visibility flags that the whole Visibility menu edits.
        /// </summary>
        protected NavigatorControl navigatorControl;
        /// <summary>
        /// Read only by OnClosing. When it is true and the form is not modal, a close request hides
        /// the window instead of destroying it.
        /// </summary>
        protected bool _hideOnClose = false;
        #endregion
        #region Children methods

        /// <summary>
        /// Indicates form should hide itself on close. In this case you
        /// can use method show which can show hidden form without recreation.
        /// </summary>
        [DefaultValue( false )]
        public bool HideOnClose
        {
            get { return _hideOnClose; }
            set { _hideOnClose = value; }
        }

        /// <summary>
        /// Starts empty. The getter below substitutes a built-in base address, so SdkDocPath never
        /// returns null or an empty string.
        /// </summary>
        protected string _sdkDocPath = string.Empty;
        public string SdkDocPath
        {
            get
            {
                // Both null and the empty string fall back to the built-in value. Assigning either
                // one therefore restores the default, and OnSaveState will then persist that
                // default rather than an empty value.
                if( _sdkDocPath == null || _sdkDocPath == string.Empty )
                {
                    return @"ms-help://MS.NETFrameworkSDKv1.1/cpref/html/frlrf";
                }
                return _sdkDocPath;
            }
            set
            {
                _sdkDocPath = value;
            }
        }

        protected string _lastOpenedAssemblyPath = string.Empty;
        public string LastOpenedAssemblyPath
        {
            get { return _lastOpenedAssemblyPath; }
            set { _lastOpenedAssemblyPath = value; }
        }

        #endregion
        #endregion

        #region Solution property
        /// <summary>
        /// Backing field for Solution. When set, this form is subscribed to its Projects
        /// collection's Inserted and Removed events.
        /// </summary>
        protected Solution _solution;
        /// <summary>
        /// Gets or sets a solution associated with this object browser.
        /// </summary>
        public Solution Solution
        {
            get { return _solution; }
            set
            {
                // Assigning the instance already held does nothing. This avoids removing and
                // re-adding every project's units for no change.
                if( value != _solution )
                {
                    // Walking every project item can be slow, so a wait cursor is shown, and the
                    // finally block restores it even if Add or Remove throws.
                    this.Cursor = Cursors.WaitCursor;
                    try
                    {
                        if( _solution != null )
                        {
                            // The handlers are detached before the old projects' units are
                            // removed, so later changes to the old solution no longer reach this
                            // form.
                            _solution.Projects.Removed -= Projects_Removed;
                            _solution.Projects.Inserted -= Projects_Inserted;
                            foreach( Project project in _solution.Projects )
                            {
                                RemoveProject( project );
                            }
                        }
                        _solution = value;
                        if( _solution != null )
                        {
                            // Existing projects are added before the handlers are attached.
                            // Projects inserted afterwards arrive through Projects_Inserted.
                            foreach( Project project in _solution.Projects )
                            {
                                AddProject( project );
                            }
                            _solution.Projects.Removed += Projects_Removed;
                            _solution.Projects.Inserted += Projects_Inserted;
                        }
                    }
                    finally
                    {
                        this.Cursor = Cursors.Default;
                    }
                }
            }
        }
        #endregion

        #region CompilationUnitProvider property
        /// <summary>
        /// Gets a compilation unit provider.
        /// </summary>
        public ICompilationUnitProvider CompilationUnitProvider
        {
            get
            {
                // Returns the resolver's shared default provider, not one owned by this form, so
                // every browser instance sees the same provider.
                return MELMEREN.CodeCompletion.Resolver.DefaultOrigins.CompilationUnitProvider;
            }
        }
        #endregion

        #region CompilationUnits property
        /// <summary>
        /// Created first in the parameterless constructor, because InitializeComponent and the
        /// later child controls may already refer to CompilationUnits. Every loader in this class
        /// adds to this one collection.
        /// </summary>
        protected CompilationUnitCollection _compilationUnits;
        /// <summary>
        /// Gets acollection of compilation units.
        /// </summary>
        public CompilationUnitCollection CompilationUnits
        {
            get
            {
                return _compilationUnits;
            }
        }
        #endregion

        #region NavigatorControl property
        public NavigatorControl NavigatorControl
        {
            get { return navigatorControl; }
        }
        #endregion

        #region InfoControl property
        public InfoControl InfoControl
        {
            get { return infoControl; }
        }
        #endregion

        #region SearchResultsListControl property
        public SearchResultsListControl SearchResultsListControl
        {
            get
            {
                return searchResultsControl;
            }
        }
        #endregion

        #region SearchDialog property
        /// <summary>
        /// Gets a search dialog.
        /// </summary>
        public SearchDialog SearchDialog
        {
            get
            {
                return searchDialog;
            }
        }
        #endregion

        #region HideByUser event
        /// <summary>
        /// Backing delegate for HideByUser. The Synchronized accessors lock on this instance, so
        /// subscribing from another thread cannot race another add or remove.
        /// </summary>
        EventHandler _hideByUser;
        public event EventHandler HideByUser
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add { _hideByUser += value; }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove { _hideByUser -= value; }
        }

        /// <summary>
        /// Fires the HideByUser event.
        /// </summary>
        private void FireHideByUserEvent()
        {
            // Raised only from OnClosing, after the form has hidden itself. Subscribers can rely
            // on the window being invisible when they run.
            if( _hideByUser != null )
            {
                _hideByUser( this, new EventArgs() );
            }
        }
        #endregion

        #region ObjectBrowserForm(Solution solution)
        /// <summary>
        /// Initializes a new instance of the ObjectBrowserForm class.
        /// </summary>
        /// <param name="solution">A solution to be associated with this object browser.</param>
        public ObjectBrowserForm( Solution solution )
            : this()
        {
            // The parameterless constructor runs first, so the controls and the collection exist
            // before the Solution setter starts adding project units.
            this.Solution = solution;
        }
        #endregion

        #region ShowHandledException(Exception exc)
        /// <summary>
        /// Handed to CompilationUnits as its error callback. Errors raised on loader threads are
        /// re-posted to the UI thread with BeginInvoke, where InvokeRequired is false and the error
        /// form is shown.
        /// </summary>
        private void ShowHandledException( Exception exc )
        {
            if( this.InvokeRequired )
            {
                // A disposed form has no handle to post to, so the exception is dropped in that
                // case instead of throwing from the worker thread.
                if( !this.IsDisposed )
                {
                    this.BeginInvoke( new ShowHandledExceptionDelegate( ShowHandledException ), new object[] { exc } );
                }
            }
            else
            {
                HandledExceptionForm.ShowHandledException( exc );
            }
        }
        #endregion

        #region ObjectBrowserForm()
        /// <summary>
        /// Maps a layout name to the docking contents that belong to it. Only "Browsing" is stored,
        /// in the constructor. LoadProfile casts the lookup result to IList and iterates it, so it
        /// expects the name it is given to be present here.
        /// </summary>
        Hashtable contentConfiguration = new Hashtable();

        /// <summary>
        /// Initializes a new instance of the ObjectBrowserForm class.
        /// </summary>
        public ObjectBrowserForm()
        {
            _compilationUnits = new CompilationUnitCollection();
            // Routes exceptions the collection reports to ShowHandledException, which handles the
            // cross-thread case.
            _compilationUnits.ShowHandledException = new ShowHandledExceptionDelegate( this.ShowHandledException );

            // Builds the menus, toolbar, rootPanel and file dialog that the rest of the
            // constructor configures.
            InitializeComponent();

            // The icon is read from an embedded manifest resource at 16 by 16 pixels.
            this.Icon = new System.Drawing.Icon( Assembly.GetExecutingAssembly().GetManifestResourceStream( "MELMEREN.ObjectBrowser.App.ico" ), 16, 16 );
            // Replaces the designer's fixed title with the string GetString returns for the key
            // "Text". OnLocalizationChanged repeats this lookup.
            this.Text = GetString( "Text" );

            // The info control is built by hand rather than by InitializeComponent. It fills
            // rootPanel, which the docking manager created below also uses as its host.
            infoControl = new InfoControl();
            infoControl.AutoScroll = true;
            infoControl.Dock = System.Windows.Forms.DockStyle.Fill;
            infoControl.Location = new System.Drawing.Point( 0, 0 );
            infoControl.Name = "infoControl";
            infoControl.Size = new System.Drawing.Size( 632, 411 );
            infoControl.TabIndex = 0;
            infoControl.Text = "Documentation";

            // The history behind Back and Next. CommandChanged keeps the two toolbar buttons
            // enabled only while an undo or redo step exists.
            commandManager = new CommandManager();
            commandManager.CommandChanged += new EventHandler( commandManager_CommandChanged );

            // Added to rootPanel before the DockingManager is created on that same panel.
            rootPanel.Controls.Add( infoControl );

            searchDialog = new SearchDialog( this );

            ResourceManager.PrepareBrowserResources();
            this.Closing += new CancelEventHandler( OnClosing );

            // Both dockable children get a back-reference to this form, as the info control does
            // below, so they can reach CompilationUnits and the other controls.
            searchResultsControl = new SearchResultsListControl();
            navigatorControl = new NavigatorControl();

            searchResultsControl.ObjectBrowser = this;
            navigatorControl.ObjectBrowser = this;

            infoControl.ObjectBrowser = this;

            //
            // searchResultsControl
            //
            this.searchResultsControl.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.searchResultsControl.Location = new System.Drawing.Point( 253, 321 );
            this.searchResultsControl.Name = "searchResultsControl";
            this.searchResultsControl.Size = new System.Drawing.Size( 379, 112 );
            this.searchResultsControl.TabIndex = 3;
            //
            // navigatorControl
            //
            this.navigatorControl.Dock = System.Windows.Forms.DockStyle.Left;
            this.navigatorControl.Location = new System.Drawing.Point( 0, 22 );
            this.navigatorControl.Name = "navigatorControl";
            this.navigatorControl.Size = new System.Drawing.Size( 248, 411 );
            this.navigatorControl.TabIndex = 4;
            // Forces both controls to be created now, before they are wrapped in docking Content
            // objects.
            navigatorControl.CreateControl();
            searchResultsControl.CreateControl();
            // The menu icon service is fetched from the global service registry. It has to be
            // registered before this form is constructed, because its icon list is used at once
            // for contents, menu items and toolbar buttons.
            IMenuIconService miService = (IMenuIconService)XServiceManager.Services[ typeof( IMenuIconService ) ];
            // The docking manager lives on rootPanel, so docked panes share that panel with the
            // info control, which fills the remaining space.
            dockingManager = new DockingManager( rootPanel, VisualStyle.IDE2005 );
            // The search results pane uses the same "Edit.Find" icon as the View > Search menu
            // item.
            contentSearchResultsControl = new Content( dockingManager, searchResultsControl, searchResultsControl.Text, miService.Icons.ImageList, miService.Icons.GetImageIndex("Edit.Find") );
            // Fixed unique names for the two contents. Keep them unchanged, because layouts saved
            // by SaveProfile are loaded back by the docking manager against these contents.
            contentSearchResultsControl.UniqueName = "DE39B5D8-8FF6-4C40-9066-F3B397CBF1B7";
            contentNavigatorControl = new Crownwood.DotNetMagic.Docking.Content( dockingManager, navigatorControl, navigatorControl.Text );
            contentNavigatorControl.UniqueName = "1237B5D8-8FF6-4C40-9066-F3B3B7CBF1B7";
            // Records which contents make up the "Browsing" layout. LoadProfile clears the docking
            // manager and re-adds exactly these before applying a saved or default layout.
            contentConfiguration[ "Browsing" ] = new ArrayList( new Content[] { contentSearchResultsControl, contentNavigatorControl } );
            menuExtender.ImageList = miService.Icons.ImageList;
            menuExtender.SetImageIndex( miViewSearch, miService.Icons.GetImageIndex( "Edit.Find" ) );
            menuExtender.SetImageIndex( miFileLoad, miService.Icons.GetImageIndex( "File.Open" ) );
            menuExtender.SetImageIndex( miViewOptions, miService.Icons.GetImageIndex( "View.Options" ) );
            menuExtender.SetImageIndex( miHelpHelp, miService.Icons.GetImageIndex( "Help.Help" ) );
            menuExtender.SetImageIndex( miHelpAbout, miService.Icons.GetImageIndex( "Help.About" ) );
            menuExtender.SetImageIndex( miFileExit, miService.Icons.GetImageIndex( "File.Exit" ) );
            // Back and Next take the undo and redo icons because they are driven by the command
            // manager's Undo and Redo.
            menuExtender.SetImageIndex( miViewBack, miService.Icons.GetImageIndex( "Edit.Undo" ) );
            menuExtender.SetImageIndex( miViewNext, miService.Icons.GetImageIndex( "Edit.Redo" ) );
            toolBar.ImageList = miService.Icons.ImageList;
            tbbBack.ImageIndex = miService.Icons.GetImageIndex( "Edit.Undo" );
            tbbNext.ImageIndex = miService.Icons.GetImageIndex( "Edit.Redo" );
            tbbOpen.ImageIndex = miService.Icons.GetImageIndex( "File.Open" );
            // Hides the DEBUG menu that InitializeComponent adds. Its handlers stay wired even
            // though the menu is not visible.
            menuItem2.Visible = false;
            // Any change to the tree's visibility flags, whether from the menu or from
            // OnLoadState, redraws the documentation page through Settings_VisibilityChanged.
            this.navigatorControl.TreeView.Settings.VisibilityChanged += Settings_VisibilityChanged;
        }
        #endregion

        #region OnObjectBrowserFormLoad(object sender, System.EventArgs e)
        /// <summary>
        /// The Navigate handlers are attached only at Load. Navigate events raised by either
        /// control before the form loads do not reach OnNavigate and are not recorded in history.
        /// </summary>
        protected void OnObjectBrowserFormLoad( object sender, System.EventArgs e )
        {
            navigatorControl.Navigate += new NavigateEventHandler( OnNavigate );
            searchResultsControl.Navigate += new NavigateEventHandler( OnNavigate );
        }
        #endregion

        #region Projects_Removed(object sender, CollectionChangeArgs e)
        /// <summary>
        /// e.Item is cast with as, so an item that is not a Project arrives as null, and
        /// RemoveProject ignores null.
        /// </summary>
        protected void Projects_Removed( object sender, CollectionChangeArgs e )
        {
            this.Cursor = Cursors.WaitCursor;
            try
            {
                RemoveProject( e.Item as Project );
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }
        #endregion
        #region Projects_Inserted(object sender, CollectionChangeArgs e)
        /// <summary>
        /// Mirrors Projects_Removed for insertions. A non-Project item becomes null and AddProject
        /// ignores it.
        /// </summary>
        protected void Projects_Inserted( object sender, CollectionChangeArgs e )
        {
            this.Cursor = Cursors.WaitCursor;
            try
            {
                AddProject( e.Item as Project );
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }
        #endregion
        #region AddProject(Project project)
        /// <summary>
        /// For each project item that has a root namespace with a non-null code-completion root,
        /// that root is added once. The Contains check stops two items that share a root from
        /// adding it twice. Unlike the assembly loaders, this path passes false as Add's second
        /// argument.
        /// </summary>
        private void AddProject( Project project )
        {
            if( project != null )
            {
                foreach( ProjectItem childProjectItem in project.ProjectItems )
                {
                    MELMEREN.SourceCode.UserData.RootNamespace childRootNamespace = childProjectItem.RootNamespace;
                    if( childRootNamespace != null )
                    {
                        ICodeCompletionObject compilationUnit = childRootNamespace.CodeCompletionRoot;
                        if( compilationUnit != null && !this.CompilationUnits.Contains( compilationUnit ) )
                        {
                            this.CompilationUnits.Add( compilationUnit, false );
                        }
                    }
                }
            }
        }
        #endregion
        #region RemoveProject(Project project)
        /// <summary>
        /// Reverses AddProject item by item. It removes each non-null root without a Contains
        /// check, so removal behaviour for an absent unit is left to the collection.
        /// </summary>
        private void RemoveProject( Project project )
        {
            if( project != null )
            {
                foreach( ProjectItem childProjectItem in project.ProjectItems )
                {
                    MELMEREN.SourceCode.UserData.RootNamespace childRootNamespace = childProjectItem.RootNamespace;
                    if( childRootNamespace != null )
                    {
                        ICodeCompletionObject compilationUnit = childRootNamespace.CodeCompletionRoot;
                        if( compilationUnit != null )
                        {
                            this.CompilationUnits.Remove( compilationUnit );
                        }
                    }
                }
            }
        }
        #endregion

        #region SaveProfile(string innerLayout)
        /// <summary>
        /// Saves docking layout.
        /// </summary>
        /// <param name="innerLayout">Suffix for layout key. For example "Browsing" for browsing layout and "NonBrowsing" for nonbrowsing layout.</param>
        private void SaveProfile( string innerLayout )
        {
            // Layouts are stored under the form's user settings key, in an "Appearance" sub-key,
            // with the value name "Layout" plus innerLayout. For "Browsing" that name is
            // "LayoutBrowsing".
            XUserSettings.Key layoutKey = XUserSettings.OpenKey( XUserSettings.GetUserSettingsKeyName( this ) ).OpenSubKey( "Appearance" );

            StringBuilder sb = new StringBuilder();
            try
            {
                // The XML writer targets the StringBuilder through a StringWriter, with no
                // formatting, so the stored value is a single compact string.
                using( TextWriter tw = new StringWriter( sb ) )
                {
                    XmlTextWriter xw = new XmlTextWriter( tw );
                    xw.Formatting = Formatting.None;
                    dockingManager.SaveConfigToXml( xw );
                }
            }
            catch( Exception ex )
            {
                // On failure an empty string is stored before rethrowing. The next LoadProfile
                // then treats the value as absent and falls back to the embedded default layout.
                // The original exception is wrapped in a TargetInvocationException.
                layoutKey.SetValue( "Layout" + innerLayout, string.Empty );
                throw new TargetInvocationException( ex );
            }

            layoutKey.SetValue( "Layout" + innerLayout, sb.ToString() );
        }
        #endregion

        #region LoadProfile(string innerLayout)
        /// <summary>
        /// Loads docking layout.
        /// </summary>
        /// <param name="innerLayout">Suffix for layout key. For example "Browsing" for browsing layout and "NonBrowsing" for nonbrowsing layout.</param>
        private void LoadProfile( string innerLayout )
        {
            // A null name is rejected before the docking manager is touched, so an invalid call
            // leaves the current layout intact.
            if( innerLayout == null )
            {
                throw new ArgumentNullException( "innerLayout" );
            }

            // clear layout
            dockingManager.Contents.Clear();

            // Contents are cleared and then re-added from contentConfiguration. Saved XML is
            // applied to exactly the set registered in the constructor, with no stale extras.
            IList list = (IList)contentConfiguration[ innerLayout ];
            foreach( Content content in list )
            {
                dockingManager.Contents.Add( content );
            }

            XUserSettings.Key layoutKey = XUserSettings.OpenKey( XUserSettings.GetUserSettingsKeyName( this ) ).OpenSubKey( "Appearance" );

            // Reads the same value name SaveProfile writes. An empty string, which a failed
            // SaveProfile leaves behind, is treated like a missing value.
            string layoutString = layoutKey.GetValue( "Layout" + innerLayout );
            if( layoutString != null && layoutString.Length > 0 )
            {
                using( StringReader sr = new StringReader( layoutString ) )
                {
                    XmlTextReader xr = new XmlTextReader( sr );
                    // Setting XmlResolver to null stops the reader from fetching external entities
                    // or DTDs while parsing the stored layout.
                    xr.XmlResolver = null;
                    xr.WhitespaceHandling = WhitespaceHandling.None;
                    // MoveToContent skips any XML declaration and whitespace so the docking
                    // manager starts reading at the root element.
                    xr.MoveToContent();
                    dockingManager.LoadConfigFromXml( xr );
                }
            }
            else
            {
                // With no stored layout, the embedded resource named by the layout is used, for
                // example "MELMEREN.ObjectBrowser.DefaultLayoutBrowsing.xml". If that resource is
                // absent, the re-added contents keep whatever arrangement the docking manager
                // gives them by default.
                Stream layoutStream = Assembly.GetExecutingAssembly().GetManifestResourceStream( "MELMEREN.ObjectBrowser.DefaultLayout" + innerLayout + ".xml" );
                if( layoutStream != null )
                {
                    XmlTextReader xr = new XmlTextReader( layoutStream );
                    xr.XmlResolver = null;
                    xr.WhitespaceHandling = WhitespaceHandling.None;
                    xr.MoveToContent();
                    dockingManager.LoadConfigFromXml( xr );
                }
            }
        }
        #endregion

        #region OnLoadState(key)
        /// <summary>
        /// Loads state information from the registry.
        /// </summary>
        /// <param name="key"></param>
        protected override void OnLoadState( XUserSettings.Key key )
        {
            // The base state is restored first, then this form's own sub-keys.
            base.OnLoadState( key );

            XUserSettings.Key layoutKey = key.OpenSubKey( "Layout" );
            XUserSettings.Key sdkDocPathKey = key.OpenSubKey( "SdkDocPath" );
            // The stored "url" is passed straight to SdkDocPath. If the value is null or empty,
            // the getter falls back to the built-in base address.
            this.SdkDocPath = sdkDocPathKey.GetValue( "url" );
            // The visibility flags live under the "SdkDocPath" key as "Visibility". The tree's
            // current flags are passed as the fallback for GetInt32Value. Assigning the flags also
            // drives a page refresh through Settings_VisibilityChanged.
            this.navigatorControl.TreeView.Settings.VisibilityFlags = (ItemVisibilityFlags)sdkDocPathKey.GetInt32Value( "Visibility", (int)this.navigatorControl.TreeView.Settings.VisibilityFlags );

            XUserSettings.Key openedRootNamespacesKey = key.OpenSubKey( "OpenedRootNamespaces" );
            ArrayList assembliesToOpen = new ArrayList();
            // The loop reads ItemAsm0, ItemAsm1 and so on until a value is null or empty.
            // OnSaveState writes an empty terminator after the last path. If ItemAsm0 = A,
            // ItemAsm1 = B and ItemAsm2 is empty, the loop stops at i = 2 with two paths.
            for( int i = 0; ; i++ )
            {
                string asmPath = openedRootNamespacesKey.GetValue( "ItemAsm" + XmlConvert.ToString( i ) );
                if( asmPath == null || asmPath.Length == 0 )
                {
                    break;
                }
                else
                {
                    assembliesToOpen.Add( asmPath );
                }
            }

            // When no assembly list was saved, the fixed implicit set is loaded instead.
            // IsBackground lets the process exit without waiting for that thread.
            if( assembliesToOpen.Count == 0 )
            {
                Thread thread = new Thread( new ThreadStart( LoadImplicitAssemblies ) );
                thread.Name = "Load implicit assemblies";
                thread.IsBackground = true;
                thread.Start();
            }
            else
            {
                // Restored assemblies are loaded with navigation turned off, so reopening the
                // window does not move the tree focus to the last one.
                LoadInfo info = new LoadInfo( assembliesToOpen, false );
                XThread thread = new XThread( new XThreadStart( LoadAssemblies ), info );
                thread.Name = "Load assemblies";
                thread.Start();
            }

            // The layout is applied on the UI thread while the loader thread may still be filling
            // CompilationUnits.
            LoadProfile( "Browsing" );
        }
        #endregion

        /// <summary>
        /// Runs on the UI thread through BeginInvoke from a loader thread. It focuses the unit left
        /// in navigateTo and clears the field so the same target is not focused twice.
        /// </summary>
        private void NagivateToLoadedAssembly()
        {
            if( navigateTo != null )
            {
                if( this.navigatorControl != null )
                {
                    this.navigatorControl.FocusItem( navigateTo, false );
                }
                this.navigateTo = null;
            }
        }
        #region LoadAssemblies(IXThread thread)
        /// <summary>
        /// Runs on an XThread whose Info is a LoadInfo holding file paths. Each path is added with
        /// true, and navigateTo keeps only the result of the last Add. For paths A then B, B's unit
        /// is the one focused, and if B's Add returns null nothing is focused.
        /// </summary>
        private void LoadAssemblies( IXThread thread )
        {
            LoadInfo info = (LoadInfo)thread.Info;
            ICodeCompletionObject navigateTo = null;
            foreach( string assemblyPath in info.CompilationUnits )
            {
                navigateTo = this.CompilationUnits.Add( assemblyPath, true );
            }
            if( navigateTo != null
                && info.NavigatePermission )
            {
                // BeginInvoke needs a live window handle, so the hand-off is skipped when the form
                // is disposed or its handle has not been created yet.
                if( !this.IsDisposed && this.IsHandleCreated )
                {
                    // The shared field is written before the call is posted, so
                    // NagivateToLoadedAssembly finds the target when it runs on the UI thread.
                    this.navigateTo = navigateTo;
                    this.BeginInvoke( new MethodInvoker( NagivateToLoadedAssembly ) );
                }
            }
        }
        #endregion
        #region LoadReferences(IXThread thread)
        /// <summary>
        /// The same flow as LoadAssemblies, but Info holds IReference objects and each reference's
        /// root namespace supplies the unit. Only non-null roots overwrite navigateTo, so the last
        /// reference with a root becomes the focus target.
        /// </summary>
        private void LoadReferences( IXThread thread )
        {
            LoadInfo info = (LoadInfo)thread.Info;
            ICodeCompletionObject navigateTo = null;

            // Any exception ends the loop quietly. Units added before the failing reference stay
            // in the collection, and navigation to the last one added still happens.
            try
            {
                foreach( IReference reference in info.CompilationUnits )
                {
                    IRootNamespace rootNamespace = reference.RootNamespace;
                    if( rootNamespace != null )
                    {
                        ICodeCompletionObject compilationUnit = rootNamespace.CodeCompletionRoot;
                        if( compilationUnit != null )
                        {
                            navigateTo = this.CompilationUnits.Add( compilationUnit, true );
                        }
                    }
                }
            }
            catch( Exception )
            {
            }
            if( navigateTo != null
                && info.NavigatePermission )
            {
                if( !this.IsDisposed && this.IsHandleCreated )
                {
                    this.navigateTo = navigateTo;
                    this.BeginInvoke( new MethodInvoker( NagivateToLoadedAssembly ) );
                }
            }
        }
        #endregion

        #region LoadImplicitAssemblies()
        /// <summary>
        /// Runs on the background thread started by OnLoadState when no assembly list was saved. It
        /// adds eight fixed assemblies one after another in the order listed.
        /// </summary>
        private void LoadImplicitAssemblies()
        {
            LoadImplicitAssembly( "mscorlib" );
            LoadImplicitAssembly( "System" );
            LoadImplicitAssembly( "System.Data" );
            LoadImplicitAssembly( "System.Drawing" );
            LoadImplicitAssembly( "System.Web" );
            LoadImplicitAssembly( "System.Windows.Forms" );
            LoadImplicitAssembly( "System.Xml" );
            LoadImplicitAssembly( "MELMEREN.XUtility" );
        }
        #endregion

        #region LoadImplicitAssembly(string implicitAsmName)
        /// <summary>
        /// Loads reflected information of specified implicit assembly.
        /// </summary>
        /// <param name="implicitAsmName">Implicit assembly name to be loaded.</param>
        private void LoadImplicitAssembly( string implicitAsmName )
        {
            // An assembly the framework's folders do not hold (MELMEREN.XUtility is built into the library) is skipped.
            AssemblyName implicitAsm = AssemblyLocations.InstanceFramework.FindAssembly( implicitAsmName );
            if( implicitAsm == null )
                return;
            // The root namespace comes from a shared cache keyed by the assembly name. A null
            // result skips the assembly.
            MELMEREN.SourceCode.ReflectedData.RootNamespace rootNamespace = RootNamespaceCache.GetRootNamespace( implicitAsm );
            if( rootNamespace != null )
            {
                ICodeCompletionObject compilationUnit = rootNamespace.CodeCompletionRoot;
                // Uses the one-argument Add, and no navigation follows.
                CompilationUnits.Add( compilationUnit );
            }
        }
        #endregion

        #region OnSaveState(XUserSettings.Key key)
        /// <summary>
        /// Saves state information to the registry.
        /// </summary>
        /// <param name="key"></param>
        protected override void OnSaveState( XUserSettings.Key key )
        {
            // Each sub-key is required, and a failure to open one throws. This aborts the save
            // before anything is written to the next key.
            if( key == null )
            {
                throw new ArgumentNullException( "key" );
            }
            XUserSettings.Key layoutKey = key.OpenSubKey( "Layout" );
            if( layoutKey == null )
            {
                throw new System.InvalidOperationException( "Cannot open Layout node" );
            }
            XUserSettings.Key sdkDocPathKey = key.OpenSubKey( "SdkDocPath" );
            if( sdkDocPathKey == null )
            {
                throw new System.InvalidOperationException( "Cannot open SdkDocPath node" );
            }
            // The getter's value is written, so an unset path is saved as the built-in default.
            sdkDocPathKey.SetValue( "url", this.SdkDocPath );
            if( this.navigatorControl != null && this.navigatorControl.TreeView != null && this.navigatorControl.TreeView.Settings != null )
            {
                sdkDocPathKey.SetInt32Value( "Visibility", (int)this.navigatorControl.TreeView.Settings.VisibilityFlags );
            }

            // Writes the counterpart of the ItemAsm list that OnLoadState reads back.
            XUserSettings.Key openedRootNamespacesKey = key.OpenSubKey( "OpenedRootNamespaces" );
            if( openedRootNamespacesKey == null )
            {
                throw new System.InvalidOperationException( "Cannot open OpenedRootNamespaces node" );
            }
            int i = 0;
            // Only units whose underlying object is a reflected RootNamespace, for which
            // HaveToBeSaved holds, and which have an assembly location are written. Others are
            // skipped without using up an index, so the saved indices stay contiguous.
            foreach( ICodeCompletionObject compilationUnit in this.CompilationUnits )
            {
                MELMEREN.SourceCode.ReflectedData.RootNamespace rootNamespace = compilationUnit.UnderlyingObject as MELMEREN.SourceCode.ReflectedData.RootNamespace;
                if( rootNamespace != null && this.CompilationUnits.HaveToBeSaved( compilationUnit ) )
                {
                    if( rootNamespace.Assembly != null && rootNamespace.Assembly.Location != null )
                    {
                        openedRootNamespacesKey.SetValue( "ItemAsm" + XmlConvert.ToString( i++ ), rootNamespace.Assembly.Location.Value );
                    }
                }
            }
            // Writes the empty terminator the loader stops on. After two saved paths it is
            // ItemAsm2, which hides any longer list left from an earlier save.
            openedRootNamespacesKey.SetValue( "ItemAsm" + XmlConvert.ToString( i++ ), string.Empty );

            // SaveProfile can throw a TargetInvocationException. In that case base.OnSaveState
            // below is not reached.
            this.SaveProfile( "Browsing" );

            base.OnSaveState( key );
        }
        #endregion

        #region OnNavigate(object sender, NavigateEventArgs e)
        /// <summary>
        /// Handles the Navigate event of navigator control and search results control.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Specifies navigation information.</param>
        protected void OnNavigate( object sender, NavigateEventArgs e )
        {
            // Shared handler for Navigate from the tree and the search list. It records history,
            // updates prevObject, and then renders the target in the info pane.
            Cursor = Cursors.WaitCursor;

            // While the command manager is performing an Undo or Redo, no new command is recorded,
            // so stepping Back or Next does not add history entries.
            if( !commandManager.IsExecuting )
            {
                // The null-conditional handles the first navigation, when prevObject is still null
                // and the previous object counts as null. Navigating to the same object again
                // records nothing.
                if( this.prevObject?.CodeObject != e.CodeObject )
                {
                    new NavigateCommand( commandManager, this.prevObject?.CodeObject, e.CodeObject, this.navigatorControl ).Execute( false );
                }
            }

            // prevObject is updated even during Undo or Redo, so the next recorded step starts
            // from the object currently shown.
            this.prevObject = e;

            try
            {
                // The cursor is restored in finally even if rendering throws.
                infoControl.DisplayInfo( e.CodeObject, e.DisplayMode );
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
        #endregion

        #region OnSearchCommand(object sender, System.EventArgs e)
        /// <summary>
        /// Handles the Search command.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Empty event data.</param>
        protected void OnSearchCommand( object sender, System.EventArgs e )
        {
            // Show, not ShowDialog, so the search dialog stays open while the user keeps browsing.
            searchDialog.Show();
        }
        #endregion

        #region miHide_Click(object sender, System.EventArgs e)
        /// <summary>
        /// Handles the miHide_Click event.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Empty event data.</param>
        protected void miHide_Click( object sender, System.EventArgs e )
        {
            // Close goes through OnClosing, which turns the request into hiding when HideOnClose
            // is set and the form is not modal.
            this.Close();
        }
        #endregion

        #region OnDisplayOptions(object sender, System.EventArgs e)
        /// <summary>
        /// Handles the DisplayOptions event.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Empty event data.</param>
        protected void OnDisplayOptions( object sender, System.EventArgs e )
        {
            // Options are edited modally with this form as owner, and the dialog is disposed on
            // return.
            using( OptionsForm optionsForm = new OptionsForm() )
            {
                optionsForm.ShowDialog( this );
            }
        }
        #endregion

        #region OnLocalizationChanged(EventArgs e)
        /// <summary>
        /// Re-reads every caption and tooltip after the base class handles the change. Back, Next
        /// and Open tooltips reuse their menu item strings.
        /// </summary>
        protected override void OnLocalizationChanged( EventArgs e )
        {
            base.OnLocalizationChanged( e );

            this.Text = GetString( "Text" );

            this.miHelp.Text = GetString( "miHelp.Text" );
            this.miHelpHelp.Text = GetString( "miHelpHelp.Text" );
            this.miHelpAbout.Text = GetString( "miHelpAbout.Text" );
            this.miView.Text = GetString( "miView.Text" );
            this.miViewBack.Text = GetString( "miViewBack.Text" );
            this.tbbBack.ToolTipText = GetString( "miViewBack.Text" );
            this.miViewNext.Text = GetString( "miViewNext.Text" );
            this.tbbNext.ToolTipText = GetString( "miViewNext.Text" );
            this.miViewOptions.Text = GetString( "miViewOptions.Text" );
            this.miViewSearch.Text = GetString( "miViewSearch.Text" );
            this.miFile.Text = GetString( "miFile.Text" );
            // A modal or ownerless window gets the "Exit" caption. An owned, modeless window gets
            // the "miFileHide.Text" caption, because that is the case where HideOnClose can hide
            // instead of close.
            if( this.Modal || this.Owner == null )
            {
                this.miFileExit.Text = GetString( "miFileExit.Text" );
            }
            else
            {
                this.miFileExit.Text = GetString( "miFileHide.Text" );
            }
            this.miFileCache.Text = GetString( "miFileCache.Text" );
            this.miFileLoad.Text = GetString( "miFileLoad.Text" );
            this.tbbOpen.ToolTipText = GetString( "miFileLoad.Text" );
            this.miViewNavigator.Text = GetString( "miViewNavigator.Text" );
            this.miViewSearchResults.Text = GetString( "miViewSearchResults.Text" );
            // Visibility
            this.miViewVisibility.Text = this.GetString( "miViewVisibility.Text" );
            this.miViewVisibilityAccess.Text = this.GetString( "miViewVisibilityAccess.Text" );
            this.miViewVisibilityAccessConstructors.Text = this.GetString( "miViewVisibilityAccessConstructors.Text" );
            this.miViewVisibilityAccessDestructors.Text = this.GetString( "miViewVisibilityAccessDestructors.Text" );
            this.miViewVisibilityAccessEvents.Text = this.GetString( "miViewVisibilityAccessEvents.Text" );
            this.miViewVisibilityAccessFields.Text = this.GetString( "miViewVisibilityAccessFields.Text" );
            this.miViewVisibilityAccessIndexers.Text = this.GetString( "miViewVisibilityAccessIndexers.Text" );
            this.miViewVisibilityAccessInternal.Text = this.GetString( "miViewVisibilityAccessInternal.Text" );
            this.miViewVisibilityAccessMethods.Text = this.GetString( "miViewVisibilityAccessMethods.Text" );
            this.miViewVisibilityAccessOperators.Text = this.GetString( "miViewVisibilityAccessOperators.Text" );
            this.miViewVisibilityAccessPrivate.Text = this.GetString( "miViewVisibilityAccessPrivate.Text" );
            this.miViewVisibilityAccessProperties.Text = this.GetString( "miViewVisibilityAccessProperties.Text" );
            this.miViewVisibilityAccessProtected.Text = this.GetString( "miViewVisibilityAccessProtected.Text" );
            this.miViewVisibilityAccessPublic.Text = this.GetString( "miViewVisibilityAccessPublic.Text" );
            this.miViewVisibilityAccessTypeConstructors.Text = this.GetString( "miViewVisibilityAccessTypeConstructors.Text" );
            this.miViewVisibilityByMemberTypes.Text = this.GetString( "miViewVisibilityByMemberTypes.Text" );
            this.miViewVisibilityByTypes.Text = this.GetString( "miViewVisibilityByTypes.Text" );
            this.miViewVisibilityByTypesClasses.Text = this.GetString( "miViewVisibilityByTypesClasses.Text" );
            this.miViewVisibilityByTypesStructs.Text = this.GetString( "miViewVisibilityByTypesStructs.Text" );
            this.miViewVisibilityByTypesDelegates.Text = this.GetString( "miViewVisibilityByTypesDelegates.Text" );
            this.miViewVisibilityByTypesEnums.Text = this.GetString( "miViewVisibilityByTypesEnums.Text" );
            this.miViewVisibilityByTypesInterfaces.Text = this.GetString( "miViewVisibilityByTypesInterfaces.Text" );
            this.miViewVisibilityShowAdvancedMembers.Text = this.GetString( "miViewVisibilityShowAdvancedMembers.Text" );
            this.miViewVisibilityShowHiddenMembers.Text = this.GetString( "miViewVisibilityShowHiddenMembers.Text" );
            // Mnemonics are generated last, after all captions are final, so the access keys are
            // chosen against the new texts.
            MnemonicGenerator.GenerateMnemonic( this.mainMenu );
        }
        #endregion

        #region OnClosing(object sender, CancelEventArgs e)
        /// <summary>
        /// Skips everything if another handler already cancelled the close. If HideOnClose is off
        /// or the form is modal, the close proceeds. Otherwise state is saved now, because the
        /// close is cancelled, then the form hides and raises HideByUser.
        /// </summary>
        protected void OnClosing( object sender, CancelEventArgs e )
        {
            if( !e.Cancel )
            {
                if( !HideOnClose || this.Modal )
                {
                    e.Cancel = false;
                    return;
                }
                this.OnSaveState( XUserSettings.OpenKey( this.SettingsKey ) );
                e.Cancel = true;
                this.Hide();
                FireHideByUserEvent();
            }
        }
        #endregion

        #region InitializeComponent()
        /// <summary>
        /// Builds the toolbar (Open, separator, Back, Next), the File, View, Help and DEBUG menus
        /// with their nested Visibility submenus, rootPanel, and a multi-select open dialog
        /// filtered to .dll and .exe files. It wires every click and popup handler used below,
        /// including a form-level Click that opens the options dialog.
        /// </summary>
        protected void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( ObjectBrowserForm ) );
            this.toolBar = new System.Windows.Forms.ToolStrip();
            this.tbbOpen = new System.Windows.Forms.ToolStripButton();
            System.Windows.Forms.ToolStripSeparator tbbSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tbbBack = new System.Windows.Forms.ToolStripButton();
            this.tbbNext = new System.Windows.Forms.ToolStripButton();
            this.mainMenu = new System.Windows.Forms.MainMenu( this.components );
            this.miFile = new System.Windows.Forms.MenuItem();
            this.miFileLoad = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.miFileCache = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.miFileExit = new System.Windows.Forms.MenuItem();
            this.miView = new System.Windows.Forms.MenuItem();
            this.miViewBack = new System.Windows.Forms.MenuItem();
            this.miViewNext = new System.Windows.Forms.MenuItem();
            this.miViewSeparator = new System.Windows.Forms.MenuItem();
            this.miViewSearch = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.miViewNavigator = new System.Windows.Forms.MenuItem();
            this.miViewSearchResults = new System.Windows.Forms.MenuItem();
            this.miViewPreSearch = new System.Windows.Forms.MenuItem();
            this.miViewOptions = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.miViewVisibility = new System.Windows.Forms.MenuItem();
            this.miViewVisibilityByTypes = new System.Windows.Forms.MenuItem();
            this.miViewVisibilityByTypesClasses = new System.Windows.Forms.MenuItem();
            this.miViewVisibilityByTypesDelegates = new System.Windows.Forms.MenuItem();
            this.miViewVisibilityByTypesEnums = new System.Windows.Forms.MenuItem();
            this.miViewVisibilityByTypesInterfaces = new System.Windows.Forms.MenuItem();
            this.miViewVisibilityByTypesStructs = new System.Windows.Forms.MenuItem();
            this.miViewVisibilityAccess = new System.Windows.Forms.MenuItem();
            this.miViewVisibilityAccessPublic = new System.Windows.Forms.MenuItem();
            this.miViewVisibilityAccessProtected = new System.Windows.Forms.MenuItem();
            this.miViewVisibilityAccessPrivate = new System.Windows.Forms.MenuItem();
            this.miViewVisibilityAccessInternal = new System.Windows.Forms.MenuItem();
            this.miViewVisibilityByMemberTypes = new System.Windows.Forms.MenuItem();
            this.miViewVisibilityAccessFields = new System.Windows.Forms.MenuItem();
            this.miViewVisibilityAccessMethods = new System.Windows.Forms.MenuItem();
            this.miViewVisibilityAccessProperties = new System.Windows.Forms.MenuItem();
            this.miViewVisibilityAccessIndexers = new System.Windows.Forms.MenuItem();
            this.miViewVisibilityAccessEvents = new System.Windows.Forms.MenuItem();
            this.miViewVisibilityAccessConstructors = new System.Windows.Forms.MenuItem();
            this.miViewVisibilityAccessTypeConstructors = new System.Windows.Forms.MenuItem();
            this.miViewVisibilityAccessDestructors = new System.Windows.Forms.MenuItem();
            this.miViewVisibilityAccessOperators = new System.Windows.Forms.MenuItem();
            this.miViewVisibilityShowAdvancedMembers = new System.Windows.Forms.MenuItem();
            this.miViewVisibilityShowHiddenMembers = new System.Windows.Forms.MenuItem();
            this.miHelp = new System.Windows.Forms.MenuItem();
            this.miHelpHelp = new System.Windows.Forms.MenuItem();
            this.miHelpPreAbout = new System.Windows.Forms.MenuItem();
            this.miHelpAbout = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuExtender = new MELMEREN.Windows.Forms.MenuExtender( this.components );
            this.rootPanel = new System.Windows.Forms.UserControl();
            this.ofdOpenAssembly = new System.Windows.Forms.OpenFileDialog();
            this.toolBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbbSeparator1
            // 
            tbbSeparator1.Name = "toolStripSeparator1";
            tbbSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolBar
            // 
            this.toolBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolBar.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.tbbOpen,
            tbbSeparator1,
            this.tbbBack,
            this.tbbNext} );
            this.toolBar.Location = new System.Drawing.Point( 0, 0 );
            this.toolBar.Name = "toolBar";
            this.toolBar.Padding = new System.Windows.Forms.Padding( 2, 0, 2, 0 );
            this.toolBar.Size = new System.Drawing.Size( 632, 25 );
            this.toolBar.TabIndex = 8;
            // 
            // tbbOpen
            // 
            this.tbbOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbbOpen.Image = ( (System.Drawing.Image)( resources.GetObject( "tbbOpen.Image" ) ) );
            this.tbbOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbbOpen.Name = "tbbOpen";
            this.tbbOpen.Size = new System.Drawing.Size(23, 22);
            this.tbbOpen.Text = "toolStripButton1";
            this.tbbOpen.Click += new System.EventHandler(this.tbbOpen_Click);
            // 
            // tbbBack
            // 
            this.tbbBack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbbBack.Image = ( (System.Drawing.Image)( resources.GetObject( "tbbBack.Image" ) ) );
            this.tbbBack.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbbBack.Name = "tbbBack";
            this.tbbBack.Size = new System.Drawing.Size(23, 22);
            this.tbbBack.Text = "toolStripButton2";
            this.tbbBack.Click += new System.EventHandler(this.tbbBack_Click);
            // 
            // tbbNext
            // 
            this.tbbNext.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbbNext.Image = ( (System.Drawing.Image)( resources.GetObject( "tbbNext.Image" ) ) );
            this.tbbNext.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbbNext.Name = "tbbNext";
            this.tbbNext.Size = new System.Drawing.Size(23, 22);
            this.tbbNext.Text = "toolStripButton3";
            this.tbbNext.Click += new System.EventHandler(this.tbbNext_Click);
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
            this.miFile,
            this.miView,
            this.miHelp,
            this.menuItem2} );
            // 
            // miFile
            // 
            this.miFile.Index = 0;
            this.miFile.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
            this.miFileLoad,
            this.menuItem4,
            this.miFileCache,
            this.menuItem1,
            this.miFileExit} );
            this.miFile.Text = "File";
            // 
            // miFileLoad
            // 
            this.menuExtender.SetExtEnable( this.miFileLoad, true );
            this.menuExtender.SetImageIndex( this.miFileLoad, -1 );
            this.miFileLoad.Index = 0;
            this.miFileLoad.OwnerDraw = true;
            this.miFileLoad.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
            this.miFileLoad.Text = "Load...";
            this.miFileLoad.Click += new System.EventHandler( this.miFileLoad_Click );
            // 
            // menuItem4
            // 
            this.menuExtender.SetImageIndex( this.menuItem4, -1 );
            this.menuItem4.Index = 1;
            this.menuItem4.Text = "-";
            // 
            // miFileCache
            // 
            this.menuExtender.SetExtEnable( this.miFileCache, true );
            this.menuExtender.SetImageIndex( this.miFileCache, -1 );
            this.miFileCache.Index = 2;
            this.miFileCache.OwnerDraw = true;
            this.miFileCache.Shortcut = System.Windows.Forms.Shortcut.F2;
            this.miFileCache.Text = "Cache...";
            this.miFileCache.Click += new System.EventHandler( this.miFileCache_Click );
            // 
            // menuItem1
            // 
            this.menuExtender.SetImageIndex( this.menuItem1, -1 );
            this.menuItem1.Index = 3;
            this.menuItem1.Text = "-";
            // 
            // miFileExit
            // 
            this.menuExtender.SetExtEnable( this.miFileExit, true );
            this.menuExtender.SetImageIndex( this.miFileExit, -1 );
            this.miFileExit.Index = 4;
            this.miFileExit.OwnerDraw = true;
            this.miFileExit.Shortcut = System.Windows.Forms.Shortcut.F2;
            this.miFileExit.Text = "Exit";
            this.miFileExit.Click += new System.EventHandler( this.miHide_Click );
            // 
            // miView
            // 
            this.miView.Index = 1;
            this.miView.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
            this.miViewBack,
            this.miViewNext,
            this.miViewSeparator,
            this.miViewSearch,
            this.menuItem5,
            this.miViewNavigator,
            this.miViewSearchResults,
            this.miViewPreSearch,
            this.miViewOptions,
            this.menuItem6,
            this.miViewVisibility} );
            this.miView.Text = "View";
            this.miView.Popup += new System.EventHandler( this.miView_Popup );
            // 
            // miViewBack
            // 
            this.menuExtender.SetExtEnable( this.miViewBack, true );
            this.menuExtender.SetImageIndex( this.miViewBack, -1 );
            this.miViewBack.Index = 0;
            this.miViewBack.OwnerDraw = true;
            this.miViewBack.Shortcut = System.Windows.Forms.Shortcut.CtrlZ;
            this.miViewBack.Text = "Back";
            this.miViewBack.Click += new System.EventHandler( this.miViewBack_Click );
            // 
            // miViewNext
            // 
            this.menuExtender.SetExtEnable( this.miViewNext, true );
            this.menuExtender.SetImageIndex( this.miViewNext, -1 );
            this.miViewNext.Index = 1;
            this.miViewNext.OwnerDraw = true;
            this.miViewNext.Shortcut = System.Windows.Forms.Shortcut.CtrlY;
            this.miViewNext.Text = "Next";
            this.miViewNext.Click += new System.EventHandler( this.miViewNext_Click );
            // 
            // miViewSeparator
            // 
            this.menuExtender.SetImageIndex( this.miViewSeparator, -1 );
            this.miViewSeparator.Index = 2;
            this.miViewSeparator.Text = "-";
            // 
            // miViewSearch
            // 
            this.menuExtender.SetExtEnable( this.miViewSearch, true );
            this.menuExtender.SetImageIndex( this.miViewSearch, -1 );
            this.miViewSearch.Index = 3;
            this.miViewSearch.OwnerDraw = true;
            this.miViewSearch.Shortcut = System.Windows.Forms.Shortcut.F3;
            this.miViewSearch.Text = "Search...";
            this.miViewSearch.Click += new System.EventHandler( this.OnSearchCommand );
            // 
            // menuItem5
            // 
            this.menuExtender.SetImageIndex( this.menuItem5, -1 );
            this.menuItem5.Index = 4;
            this.menuItem5.Text = "-";
            // 
            // miViewNavigator
            // 
            this.menuExtender.SetExtEnable( this.miViewNavigator, true );
            this.menuExtender.SetImageIndex( this.miViewNavigator, -1 );
            this.miViewNavigator.Index = 5;
            this.miViewNavigator.OwnerDraw = true;
            this.miViewNavigator.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftC;
            this.miViewNavigator.Text = "Navigator";
            this.miViewNavigator.Click += new System.EventHandler( this.miViewNavigator_Click );
            // 
            // miViewSearchResults
            // 
            this.menuExtender.SetExtEnable( this.miViewSearchResults, true );
            this.menuExtender.SetImageIndex( this.miViewSearchResults, -1 );
            this.miViewSearchResults.Index = 6;
            this.miViewSearchResults.OwnerDraw = true;
            this.miViewSearchResults.Text = "Search results";
            this.miViewSearchResults.Click += new System.EventHandler( this.miViewSearchResults_Click );
            // 
            // miViewPreSearch
            // 
            this.menuExtender.SetImageIndex( this.miViewPreSearch, -1 );
            this.miViewPreSearch.Index = 7;
            this.miViewPreSearch.Text = "-";
            this.miViewPreSearch.Visible = false;
            // 
            // miViewOptions
            // 
            this.menuExtender.SetExtEnable( this.miViewOptions, true );
            this.menuExtender.SetImageIndex( this.miViewOptions, -1 );
            this.miViewOptions.Index = 8;
            this.miViewOptions.OwnerDraw = true;
            this.miViewOptions.Text = "Options...";
            this.miViewOptions.Visible = false;
            this.miViewOptions.Click += new System.EventHandler( this.OnDisplayOptions );
            // 
            // menuItem6
            // 
            this.menuExtender.SetImageIndex( this.menuItem6, -1 );
            this.menuItem6.Index = 9;
            this.menuItem6.Text = "-";
            // 
            // miViewVisibility
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibility, true );
            this.menuExtender.SetImageIndex( this.miViewVisibility, -1 );
            this.miViewVisibility.Index = 10;
            this.miViewVisibility.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
            this.miViewVisibilityByTypes,
            this.miViewVisibilityAccess,
            this.miViewVisibilityByMemberTypes,
            this.miViewVisibilityShowAdvancedMembers,
            this.miViewVisibilityShowHiddenMembers} );
            this.miViewVisibility.OwnerDraw = true;
            this.miViewVisibility.Text = "Visibility";
            this.miViewVisibility.Popup += new System.EventHandler( this.miViewVisibility_Popup );
            // 
            // miViewVisibilityByTypes
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibilityByTypes, true );
            this.menuExtender.SetImageIndex( this.miViewVisibilityByTypes, -1 );
            this.miViewVisibilityByTypes.Index = 0;
            this.miViewVisibilityByTypes.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
            this.miViewVisibilityByTypesClasses,
            this.miViewVisibilityByTypesDelegates,
            this.miViewVisibilityByTypesEnums,
            this.miViewVisibilityByTypesInterfaces,
            this.miViewVisibilityByTypesStructs} );
            this.miViewVisibilityByTypes.OwnerDraw = true;
            this.miViewVisibilityByTypes.Text = "By Types";
            // 
            // miViewVisibilityByTypesClasses
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibilityByTypesClasses, true );
            this.menuExtender.SetImageIndex( this.miViewVisibilityByTypesClasses, -1 );
            this.miViewVisibilityByTypesClasses.Index = 0;
            this.miViewVisibilityByTypesClasses.OwnerDraw = true;
            this.miViewVisibilityByTypesClasses.Text = "Classes";
            this.miViewVisibilityByTypesClasses.Click += new System.EventHandler( this.miViewVisibilityByTypesClasses_Click );
            // 
            // miViewVisibilityByTypesDelegates
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibilityByTypesDelegates, true );
            this.menuExtender.SetImageIndex( this.miViewVisibilityByTypesDelegates, -1 );
            this.miViewVisibilityByTypesDelegates.Index = 1;
            this.miViewVisibilityByTypesDelegates.OwnerDraw = true;
            this.miViewVisibilityByTypesDelegates.Text = "Delegates";
            this.miViewVisibilityByTypesDelegates.Click += new System.EventHandler( this.miViewVisibilityByTypesDelegates_Click );
            // 
            // miViewVisibilityByTypesEnums
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibilityByTypesEnums, true );
            this.menuExtender.SetImageIndex( this.miViewVisibilityByTypesEnums, -1 );
            this.miViewVisibilityByTypesEnums.Index = 2;
            this.miViewVisibilityByTypesEnums.OwnerDraw = true;
            this.miViewVisibilityByTypesEnums.Text = "Enums";
            this.miViewVisibilityByTypesEnums.Click += new System.EventHandler( this.miViewVisibilityByTypesEnums_Click );
            // 
            // miViewVisibilityByTypesInterfaces
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibilityByTypesInterfaces, true );
            this.menuExtender.SetImageIndex( this.miViewVisibilityByTypesInterfaces, -1 );
            this.miViewVisibilityByTypesInterfaces.Index = 3;
            this.miViewVisibilityByTypesInterfaces.OwnerDraw = true;
            this.miViewVisibilityByTypesInterfaces.Text = "Interfaces";
            this.miViewVisibilityByTypesInterfaces.Click += new System.EventHandler( this.miViewVisibilityByTypesInterfaces_Click );
            // 
            // miViewVisibilityByTypesStructs
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibilityByTypesStructs, true );
            this.menuExtender.SetImageIndex( this.miViewVisibilityByTypesStructs, -1 );
            this.miViewVisibilityByTypesStructs.Index = 4;
            this.miViewVisibilityByTypesStructs.OwnerDraw = true;
            this.miViewVisibilityByTypesStructs.Text = "Structs";
            this.miViewVisibilityByTypesStructs.Click += new System.EventHandler( this.miViewVisibilityByTypesStructs_Click );
            // 
            // miViewVisibilityAccess
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibilityAccess, true );
            this.menuExtender.SetImageIndex( this.miViewVisibilityAccess, -1 );
            this.miViewVisibilityAccess.Index = 1;
            this.miViewVisibilityAccess.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
            this.miViewVisibilityAccessPublic,
            this.miViewVisibilityAccessProtected,
            this.miViewVisibilityAccessPrivate,
            this.miViewVisibilityAccessInternal} );
            this.miViewVisibilityAccess.OwnerDraw = true;
            this.miViewVisibilityAccess.Text = "By Access";
            // 
            // miViewVisibilityAccessPublic
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibilityAccessPublic, true );
            this.menuExtender.SetImageIndex( this.miViewVisibilityAccessPublic, -1 );
            this.miViewVisibilityAccessPublic.Index = 0;
            this.miViewVisibilityAccessPublic.OwnerDraw = true;
            this.miViewVisibilityAccessPublic.Text = "Public";
            this.miViewVisibilityAccessPublic.Click += new System.EventHandler( this.miViewVisibilityAccessPublic_Click );
            // 
            // miViewVisibilityAccessProtected
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibilityAccessProtected, true );
            this.menuExtender.SetImageIndex( this.miViewVisibilityAccessProtected, -1 );
            this.miViewVisibilityAccessProtected.Index = 1;
            this.miViewVisibilityAccessProtected.OwnerDraw = true;
            this.miViewVisibilityAccessProtected.Text = "Protected";
            this.miViewVisibilityAccessProtected.Click += new System.EventHandler( this.miViewVisibilityAccessProtected_Click );
            // 
            // miViewVisibilityAccessPrivate
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibilityAccessPrivate, true );
            this.menuExtender.SetImageIndex( this.miViewVisibilityAccessPrivate, -1 );
            this.miViewVisibilityAccessPrivate.Index = 2;
            this.miViewVisibilityAccessPrivate.OwnerDraw = true;
            this.miViewVisibilityAccessPrivate.Text = "Private";
            this.miViewVisibilityAccessPrivate.Click += new System.EventHandler( this.miViewVisibilityAccessPrivate_Click );
            // 
            // miViewVisibilityAccessInternal
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibilityAccessInternal, true );
            this.menuExtender.SetImageIndex( this.miViewVisibilityAccessInternal, -1 );
            this.miViewVisibilityAccessInternal.Index = 3;
            this.miViewVisibilityAccessInternal.OwnerDraw = true;
            this.miViewVisibilityAccessInternal.Text = "Internal";
            this.miViewVisibilityAccessInternal.Click += new System.EventHandler( this.miViewVisibilityAccessInternal_Click );
            // 
            // miViewVisibilityByMemberTypes
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibilityByMemberTypes, true );
            this.menuExtender.SetImageIndex( this.miViewVisibilityByMemberTypes, -1 );
            this.miViewVisibilityByMemberTypes.Index = 2;
            this.miViewVisibilityByMemberTypes.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
            this.miViewVisibilityAccessFields,
            this.miViewVisibilityAccessMethods,
            this.miViewVisibilityAccessProperties,
            this.miViewVisibilityAccessIndexers,
            this.miViewVisibilityAccessEvents,
            this.miViewVisibilityAccessConstructors,
            this.miViewVisibilityAccessTypeConstructors,
            this.miViewVisibilityAccessDestructors,
            this.miViewVisibilityAccessOperators} );
            this.miViewVisibilityByMemberTypes.OwnerDraw = true;
            this.miViewVisibilityByMemberTypes.Text = "By Member Types";
            // 
            // miViewVisibilityAccessFields
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibilityAccessFields, true );
            this.menuExtender.SetImageIndex( this.miViewVisibilityAccessFields, -1 );
            this.miViewVisibilityAccessFields.Index = 0;
            this.miViewVisibilityAccessFields.OwnerDraw = true;
            this.miViewVisibilityAccessFields.Text = "Fields";
            this.miViewVisibilityAccessFields.Click += new System.EventHandler( this.miViewVisibilityAccessFields_Click );
            // 
            // miViewVisibilityAccessMethods
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibilityAccessMethods, true );
            this.menuExtender.SetImageIndex( this.miViewVisibilityAccessMethods, -1 );
            this.miViewVisibilityAccessMethods.Index = 1;
            this.miViewVisibilityAccessMethods.OwnerDraw = true;
            this.miViewVisibilityAccessMethods.Text = "Methods";
            this.miViewVisibilityAccessMethods.Click += new System.EventHandler( this.miViewVisibilityAccessMethods_Click );
            // 
            // miViewVisibilityAccessProperties
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibilityAccessProperties, true );
            this.menuExtender.SetImageIndex( this.miViewVisibilityAccessProperties, -1 );
            this.miViewVisibilityAccessProperties.Index = 2;
            this.miViewVisibilityAccessProperties.OwnerDraw = true;
            this.miViewVisibilityAccessProperties.Text = "Properties";
            this.miViewVisibilityAccessProperties.Click += new System.EventHandler( this.miViewVisibilityAccessProperties_Click );
            // 
            // miViewVisibilityAccessIndexers
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibilityAccessIndexers, true );
            this.menuExtender.SetImageIndex( this.miViewVisibilityAccessIndexers, -1 );
            this.miViewVisibilityAccessIndexers.Index = 3;
            this.miViewVisibilityAccessIndexers.OwnerDraw = true;
            this.miViewVisibilityAccessIndexers.Text = "Indexers";
            this.miViewVisibilityAccessIndexers.Click += new System.EventHandler( this.miViewVisibilityAccessIndexers_Click );
            // 
            // miViewVisibilityAccessEvents
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibilityAccessEvents, true );
            this.menuExtender.SetImageIndex( this.miViewVisibilityAccessEvents, -1 );
            this.miViewVisibilityAccessEvents.Index = 4;
            this.miViewVisibilityAccessEvents.OwnerDraw = true;
            this.miViewVisibilityAccessEvents.Text = "Events";
            this.miViewVisibilityAccessEvents.Click += new System.EventHandler( this.miViewVisibilityAccessEvents_Click );
            // 
            // miViewVisibilityAccessConstructors
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibilityAccessConstructors, true );
            this.menuExtender.SetImageIndex( this.miViewVisibilityAccessConstructors, -1 );
            this.miViewVisibilityAccessConstructors.Index = 5;
            this.miViewVisibilityAccessConstructors.OwnerDraw = true;
            this.miViewVisibilityAccessConstructors.Text = "Constructors";
            this.miViewVisibilityAccessConstructors.Click += new System.EventHandler( this.miViewVisibilityAccessConstructors_Click );
            // 
            // miViewVisibilityAccessTypeConstructors
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibilityAccessTypeConstructors, true );
            this.menuExtender.SetImageIndex( this.miViewVisibilityAccessTypeConstructors, -1 );
            this.miViewVisibilityAccessTypeConstructors.Index = 6;
            this.miViewVisibilityAccessTypeConstructors.OwnerDraw = true;
            this.miViewVisibilityAccessTypeConstructors.Text = "Type Constructors";
            this.miViewVisibilityAccessTypeConstructors.Click += new System.EventHandler( this.miViewVisibilityAccessTypeConstructors_Click );
            // 
            // miViewVisibilityAccessDestructors
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibilityAccessDestructors, true );
            this.menuExtender.SetImageIndex( this.miViewVisibilityAccessDestructors, -1 );
            this.miViewVisibilityAccessDestructors.Index = 7;
            this.miViewVisibilityAccessDestructors.OwnerDraw = true;
            this.miViewVisibilityAccessDestructors.Text = "Destructors";
            this.miViewVisibilityAccessDestructors.Click += new System.EventHandler( this.miViewVisibilityAccessDestructors_Click );
            // 
            // miViewVisibilityAccessOperators
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibilityAccessOperators, true );
            this.menuExtender.SetImageIndex( this.miViewVisibilityAccessOperators, -1 );
            this.miViewVisibilityAccessOperators.Index = 8;
            this.miViewVisibilityAccessOperators.OwnerDraw = true;
            this.miViewVisibilityAccessOperators.Text = "Operators";
            this.miViewVisibilityAccessOperators.Click += new System.EventHandler( this.miViewVisibilityAccessOperators_Click );
            // 
            // miViewVisibilityShowAdvancedMembers
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibilityShowAdvancedMembers, true );
            this.menuExtender.SetImageIndex( this.miViewVisibilityShowAdvancedMembers, -1 );
            this.miViewVisibilityShowAdvancedMembers.Index = 3;
            this.miViewVisibilityShowAdvancedMembers.OwnerDraw = true;
            this.miViewVisibilityShowAdvancedMembers.Text = "Show Advanced Members";
            this.miViewVisibilityShowAdvancedMembers.Click += new System.EventHandler( this.miViewVisibilityShowAdvancedMembers_Click );
            // 
            // miViewVisibilityShowHiddenMembers
            // 
            this.menuExtender.SetExtEnable( this.miViewVisibilityShowHiddenMembers, true );
            this.menuExtender.SetImageIndex( this.miViewVisibilityShowHiddenMembers, -1 );
            this.miViewVisibilityShowHiddenMembers.Index = 4;
            this.miViewVisibilityShowHiddenMembers.OwnerDraw = true;
            this.miViewVisibilityShowHiddenMembers.Text = "Show Hidden Members";
            this.miViewVisibilityShowHiddenMembers.Click += new System.EventHandler( this.miViewVisibilityShowHiddenMembers_Click );
            // 
            // miHelp
            // 
            this.miHelp.Index = 2;
            this.miHelp.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
            this.miHelpHelp,
            this.miHelpPreAbout,
            this.miHelpAbout} );
            this.miHelp.Text = "Help";
            // 
            // miHelpHelp
            // 
            this.menuExtender.SetExtEnable( this.miHelpHelp, true );
            this.menuExtender.SetImageIndex( this.miHelpHelp, -1 );
            this.miHelpHelp.Index = 0;
            this.miHelpHelp.OwnerDraw = true;
            this.miHelpHelp.Shortcut = System.Windows.Forms.Shortcut.F1;
            this.miHelpHelp.Text = "Help";
            this.miHelpHelp.Click += new System.EventHandler( this.miHelpHelp_Click );
            // 
            // miHelpPreAbout
            // 
            this.menuExtender.SetImageIndex( this.miHelpPreAbout, -1 );
            this.miHelpPreAbout.Index = 1;
            this.miHelpPreAbout.Text = "-";
            this.miHelpPreAbout.Visible = false;
            // 
            // miHelpAbout
            // 
            this.menuExtender.SetExtEnable( this.miHelpAbout, true );
            this.menuExtender.SetImageIndex( this.miHelpAbout, -1 );
            this.miHelpAbout.Index = 2;
            this.miHelpAbout.OwnerDraw = true;
            this.miHelpAbout.Text = "About Object Browser";
            this.miHelpAbout.Visible = false;
            this.miHelpAbout.Click += new System.EventHandler( this.miHelpAbout_Click );
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 3;
            this.menuItem2.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
            this.menuItem3} );
            this.menuItem2.Text = "DEBUG";
            this.menuItem2.Popup += new System.EventHandler( this.menuItem2_Popup );
            // 
            // menuItem3
            // 
            this.menuExtender.SetImageIndex( this.menuItem3, -1 );
            this.menuItem3.Index = 0;
            this.menuItem3.Text = "Navigate Permission";
            this.menuItem3.Click += new System.EventHandler( this.menuItem3_Click );
            // 
            // menuExtender
            // 
            this.menuExtender.Font = null;
            this.menuExtender.SystemFont = true;
            // 
            // rootPanel
            // 
            this.rootPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rootPanel.Location = new System.Drawing.Point(0, 25);
            this.rootPanel.Name = "rootPanel";
            this.rootPanel.Size = new System.Drawing.Size(632, 408);
            this.rootPanel.TabIndex = 7;
            // 
            // ofdOpenAssembly
            // 
            this.ofdOpenAssembly.DefaultExt = "dll";
            this.ofdOpenAssembly.Filter = "Assemblies (*.dll, *.exe)|*.dll;*.exe|All files|*.*";
            this.ofdOpenAssembly.Multiselect = true;
            // 
            // ObjectBrowserForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size( 5, 13 );
            this.ClientSize = new System.Drawing.Size( 632, 433 );
            this.Controls.Add( this.rootPanel );
            this.Controls.Add( this.toolBar );
            this.Menu = this.mainMenu;
            this.MinimumSize = new System.Drawing.Size( 600, 400 );
            this.Name = "ObjectBrowserForm";
            this.Text = "MELMEREN Object Browser";
            this.Load += new System.EventHandler( this.OnObjectBrowserFormLoad );
            this.Click += new System.EventHandler( this.OnDisplayOptions );
            this.toolBar.ResumeLayout(false);
            this.toolBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Fields
        protected MenuItem miFile;
        protected MenuItem miViewSearch;
        protected MenuItem miViewOptions;
        #region private
        /// <summary>
        /// Host for the info control and the docking manager. It fills the form below the toolbar.
        /// </summary>
        private System.Windows.Forms.UserControl rootPanel;
        private System.Windows.Forms.MenuItem miFileExit;
        private System.Windows.Forms.MenuItem miViewNavigator;
        private MenuItem miViewSearchResults;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem miView;
        private System.Windows.Forms.MenuItem miViewPreSearch;
        private System.Windows.Forms.MenuItem miHelp;
        private System.Windows.Forms.MenuItem miHelpAbout;
        private MenuItem miHelpHelp;
        private MenuItem miHelpPreAbout;
        private MenuItem menuItem1;
        private MenuItem miFileLoad;
        private MenuItem miFileCache;
        private MenuItem menuItem4;
        /// <summary>
        /// Multi-select, so miFileLoad_Click passes every chosen file to one loader thread.
        /// </summary>
        private System.Windows.Forms.OpenFileDialog ofdOpenAssembly;
        #endregion
        #endregion



        #region Methods

        #region Dispose(bool disposing)
        /// <summary>
        /// Docked controls are disposed through their Content entries before the docking manager
        /// itself. The navigator and search controls are then disposed directly as well.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                foreach( Content content in this.dockingManager.Contents )
                {
                    content.Control.Dispose();
                }
                this.dockingManager.Dispose();

                if( components != null )
                {
                    components.Dispose();
                }
                if( this.navigatorControl != null )
                {
                    this.navigatorControl.Dispose();
                }
                if( this.searchResultsControl != null )
                {
                    this.searchResultsControl.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #endregion

        #region miFileLoad_Click(object sender, System.EventArgs e)
        /// <summary>
        /// The chosen file names are cloned into the LoadInfo so the worker thread has its own
        /// list. Navigation is enabled, so the last loaded assembly gets focus.
        /// </summary>
        private void miFileLoad_Click( object sender, System.EventArgs e )
        {
            if( ofdOpenAssembly.ShowDialog() == DialogResult.OK )
            {
                LoadInfo info = new LoadInfo( (IList)ofdOpenAssembly.FileNames.Clone(), true );
                XThread thread = new XThread( new XThreadStart( LoadAssemblies ), info );
                thread.Name = "Load assemblies";
                thread.Start();
            }
        }
        #endregion

        #region miFileCache_Click(object sender, System.EventArgs e)
        /// <summary>
        /// The reference picker runs in multi-selection mode. Its selection is cloned into the
        /// LoadInfo and loaded on a separate thread with navigation enabled.
        /// </summary>
        private void miFileCache_Click( object sender, System.EventArgs e )
        {
            using( MELMEREN.IDE.Controls.AddReferenceForm addReferenceForm = new MELMEREN.IDE.Controls.AddReferenceForm() )
            {
                addReferenceForm.SelectionMode = IDE.Controls.AddReferenceSelectionMode.Multiselection;
                if( addReferenceForm.ShowDialog( this ) == DialogResult.OK )
                {
                    LoadInfo info = new LoadInfo( (IReference[])( addReferenceForm.SelectedReferences.Clone() ), true );
                    XThread thread = new XThread( new XThreadStart( LoadReferences ), info );
                    thread.Name = "Load referencies";
                    thread.Start();
                }
            }
        }
        #endregion

        #region miHelpHelp_Click(object sender, System.EventArgs e)
        private void miHelpHelp_Click( object sender, System.EventArgs e )
        {
            // Help is delegated to the shared UICommandManager instead of being handled in this
            // form.
            UICommandManager.GetCommand( 3001 ).Execute();
        }
        #endregion

        #region miHelpAbout_Click(object sender, System.EventArgs e)
        private void miHelpAbout_Click( object sender, System.EventArgs e )
        {
        }
        #endregion

        #region EnsureVisibleSearchResults()
        /// <summary>
        /// Shows the search results pane and brings it to the front even if it is hidden or tabbed
        /// behind another pane.
        /// </summary>
        public void EnsureVisibleSearchResults()
        {
            this.dockingManager.ShowContent( contentSearchResultsControl );
            contentSearchResultsControl.BringToFront();
        }
        #endregion

        #region miViewNavigator_Click(object sender, System.EventArgs e)
        /// <summary>
        /// Toggles the navigator pane. Showing it also brings it to the front so it is not left
        /// behind another tab.
        /// </summary>
        private void miViewNavigator_Click( object sender, System.EventArgs e )
        {
            if( contentNavigatorControl.Visible )
            {
                this.dockingManager.HideContent( contentNavigatorControl );
            }
            else
            {
                this.dockingManager.ShowContent( contentNavigatorControl );
                contentNavigatorControl.BringToFront();
            }
        }
        #endregion

        #region miViewSearchResults_Click(object sender, System.EventArgs e)
        /// <summary>
        /// Same toggle as the navigator item, applied to the search results pane.
        /// </summary>
        private void miViewSearchResults_Click( object sender, System.EventArgs e )
        {
            if( contentSearchResultsControl.Visible )
            {
                this.dockingManager.HideContent( contentSearchResultsControl );
            }
            else
            {
                this.dockingManager.ShowContent( contentSearchResultsControl );
                contentSearchResultsControl.BringToFront();
            }
        }
        #endregion

        #region commandManager_CommandChanged(object sender, System.EventArgs e)
        /// <summary>
        /// Keeps the toolbar buttons in step with the history. The menu items are refreshed
        /// separately when the View menu opens.
        /// </summary>
        private void commandManager_CommandChanged( object sender, System.EventArgs e )
        {
            tbbBack.Enabled = ( commandManager.UndoCommand != null );
            tbbNext.Enabled = ( commandManager.RedoCommand != null );
        }
        #endregion

        #region miView_Popup(object sender, System.EventArgs e)
        /// <summary>
        /// The Back and Next menu items are enabled when the View menu opens, using the same undo
        /// and redo checks as the toolbar.
        /// </summary>
        private void miView_Popup( object sender, System.EventArgs e )
        {
            miViewBack.Enabled = ( commandManager.UndoCommand != null );
            miViewNext.Enabled = ( commandManager.RedoCommand != null );
        }
        #endregion

        #region miViewBack_Click(object sender, System.EventArgs e)
        /// <summary>
        /// Guarded, so the Ctrl+Z shortcut does nothing while there is no history to step back
        /// through.
        /// </summary>
        private void miViewBack_Click( object sender, System.EventArgs e )
        {
            if( commandManager.UndoCommand != null )
            {
                commandManager.Undo();
            }
        }
        #endregion

        #region miViewNext_Click(object sender, System.EventArgs e)
        /// <summary>
        /// Guarded the same way for Ctrl+Y when there is nothing to redo.
        /// </summary>
        private void miViewNext_Click( object sender, System.EventArgs e )
        {
            if( commandManager.RedoCommand != null )
            {
                commandManager.Redo();
            }
        }
        #endregion

        #region menuItem3_Click(object sender, System.EventArgs e)
        /// <summary>
        /// Flips the info control's NavigatePermission from the hidden DEBUG menu.
        /// </summary>
        private void menuItem3_Click( object sender, System.EventArgs e )
        {
            infoControl.NavigatePermission = !infoControl.NavigatePermission;
        }
        #endregion
        #region menuItem2_Popup(object sender, System.EventArgs e)
        /// <summary>
        /// Syncs the check mark with the current value each time the DEBUG menu opens.
        /// </summary>
        private void menuItem2_Popup( object sender, System.EventArgs e )
        {
            menuItem3.Checked = infoControl.NavigatePermission;
        }
        #endregion

        #region NavigateCommand
        /// <summary>
        /// One history step. Perform focuses the target in the tree, and Reverse focuses the object
        /// shown before it. A null side is skipped, so undoing the first navigation leaves the tree
        /// as it is.
        /// </summary>
        public class NavigateCommand : CommandManager.Command
        {
            private ICodeCompletionObject navigateTo;
            private ICodeCompletionObject prevItem;
            private NavigatorControl tree;

            #region NavigateCommand(...)
            public NavigateCommand( CommandManager commandManager, ICodeCompletionObject prevItem, ICodeCompletionObject navigateTo, NavigatorControl tree )
                : base( commandManager )
            {
                this.navigateTo = navigateTo;
                this.tree = tree;
                this.prevItem = prevItem;
            }
            #endregion

            public override string Name
            {
                // Steps are shown nowhere by name, so an empty string is returned.
                get { return ""; }
            }

            protected internal override void Perform()
            {
                if( navigateTo != null )
                {
                    tree.FocusItem( navigateTo, false );
                }
            }
            protected internal override void Reverse()
            {
                if( prevItem != null )
                {
                    tree.FocusItem( prevItem, false );
                }
            }
        }
        #endregion


        /// <summary>
        /// All the visibility handlers follow one rule: the menu item's Checked state, set from the
        /// flags by miViewVisibility_Popup, decides the change. A checked item clears its bit and
        /// an unchecked item sets it. With Fields|Indexers and Indexers checked, a click leaves
        /// Fields.
        /// </summary>
        private void miViewVisibilityAccessIndexers_Click( object sender, System.EventArgs e )
        {
            if( this.miViewVisibilityAccessIndexers.Checked )
            {
                this.VisibilityFlags &= ~ItemVisibilityFlags.Indexers;
            }
            else
            {
                this.VisibilityFlags |= ItemVisibilityFlags.Indexers;
            }
        }

        /// <summary>
        /// Flips the Fields bit in the tree's flags, following the same checked-clears,
        /// unchecked-sets rule.
        /// </summary>
        private void miViewVisibilityAccessFields_Click( object sender, System.EventArgs e )
        {
            if( this.miViewVisibilityAccessFields.Checked )
            {
                this.VisibilityFlags &= ~ItemVisibilityFlags.Fields;
            }
            else
            {
                this.VisibilityFlags |= ItemVisibilityFlags.Fields;
            }
        }

        /// <summary>
        /// Flips the Methods bit.
        /// </summary>
        private void miViewVisibilityAccessMethods_Click( object sender, System.EventArgs e )
        {
            if( this.miViewVisibilityAccessMethods.Checked )
            {
                this.VisibilityFlags &= ~ItemVisibilityFlags.Methods;
            }
            else
            {
                this.VisibilityFlags |= ItemVisibilityFlags.Methods;
            }
        }

        /// <summary>
        /// Flips the Properties bit.
        /// </summary>
        private void miViewVisibilityAccessProperties_Click( object sender, System.EventArgs e )
        {
            if( this.miViewVisibilityAccessProperties.Checked )
            {
                this.VisibilityFlags &= ~ItemVisibilityFlags.Properties;
            }
            else
            {
                this.VisibilityFlags |= ItemVisibilityFlags.Properties;
            }
        }

        /// <summary>
        /// Flips the Events bit.
        /// </summary>
        private void miViewVisibilityAccessEvents_Click( object sender, System.EventArgs e )
        {
            if( this.miViewVisibilityAccessEvents.Checked )
            {
                this.VisibilityFlags &= ~ItemVisibilityFlags.Events;
            }
            else
            {
                this.VisibilityFlags |= ItemVisibilityFlags.Events;
            }
        }

        /// <summary>
        /// Flips the Constructors bit.
        /// </summary>
        private void miViewVisibilityAccessConstructors_Click( object sender, System.EventArgs e )
        {
            if( this.miViewVisibilityAccessConstructors.Checked )
            {
                this.VisibilityFlags &= ~ItemVisibilityFlags.Constructors;
            }
            else
            {
                this.VisibilityFlags |= ItemVisibilityFlags.Constructors;
            }
        }

        /// <summary>
        /// Flips the TypeConstructors bit.
        /// </summary>
        private void miViewVisibilityAccessTypeConstructors_Click( object sender, System.EventArgs e )
        {
            if( this.miViewVisibilityAccessTypeConstructors.Checked )
            {
                this.VisibilityFlags &= ~ItemVisibilityFlags.TypeConstructors;
            }
            else
            {
                this.VisibilityFlags |= ItemVisibilityFlags.TypeConstructors;
            }
        }

        /// <summary>
        /// Flips the Destructors bit.
        /// </summary>
        private void miViewVisibilityAccessDestructors_Click( object sender, System.EventArgs e )
        {
            if( this.miViewVisibilityAccessDestructors.Checked )
            {
                this.VisibilityFlags &= ~ItemVisibilityFlags.Destructors;
            }
            else
            {
                this.VisibilityFlags |= ItemVisibilityFlags.Destructors;
            }
        }

        /// <summary>
        /// Flips the Public bit under the By Access submenu.
        /// </summary>
        private void miViewVisibilityAccessPublic_Click( object sender, System.EventArgs e )
        {
            if( this.miViewVisibilityAccessPublic.Checked )
            {
                this.VisibilityFlags &= ~ItemVisibilityFlags.Public;
            }
            else
            {
                this.VisibilityFlags |= ItemVisibilityFlags.Public;
            }
        }

        /// <summary>
        /// Flips the Protected bit.
        /// </summary>
        private void miViewVisibilityAccessProtected_Click( object sender, System.EventArgs e )
        {
            if( this.miViewVisibilityAccessProtected.Checked )
            {
                this.VisibilityFlags &= ~ItemVisibilityFlags.Protected;
            }
            else
            {
                this.VisibilityFlags |= ItemVisibilityFlags.Protected;
            }
        }

        /// <summary>
        /// Flips the Private bit.
        /// </summary>
        private void miViewVisibilityAccessPrivate_Click( object sender, System.EventArgs e )
        {
            if( this.miViewVisibilityAccessPrivate.Checked )
            {
                this.VisibilityFlags &= ~ItemVisibilityFlags.Private;
            }
            else
            {
                this.VisibilityFlags |= ItemVisibilityFlags.Private;
            }
        }

        /// <summary>
        /// Flips the Internal bit.
        /// </summary>
        private void miViewVisibilityAccessInternal_Click( object sender, System.EventArgs e )
        {
            if( this.miViewVisibilityAccessInternal.Checked )
            {
                this.VisibilityFlags &= ~ItemVisibilityFlags.Internal;
            }
            else
            {
                this.VisibilityFlags |= ItemVisibilityFlags.Internal;
            }
        }

        /// <summary>
        /// Flips the AdvancedMembers bit behind "Show Advanced Members".
        /// </summary>
        private void miViewVisibilityShowAdvancedMembers_Click( object sender, System.EventArgs e )
        {
            if( this.miViewVisibilityShowAdvancedMembers.Checked )
            {
                this.VisibilityFlags &= ~ItemVisibilityFlags.AdvancedMembers;
            }
            else
            {
                this.VisibilityFlags |= ItemVisibilityFlags.AdvancedMembers;
            }
        }

        /// <summary>
        /// The "Show Hidden Members" item controls the NeverMembers bit.
        /// </summary>
        private void miViewVisibilityShowHiddenMembers_Click( object sender, System.EventArgs e )
        {
            if( this.miViewVisibilityShowHiddenMembers.Checked )
            {
                this.VisibilityFlags &= ~ItemVisibilityFlags.NeverMembers;
            }
            else
            {
                this.VisibilityFlags |= ItemVisibilityFlags.NeverMembers;
            }
        }

        /// <summary>
        /// Flips the Classes bit under the By Types submenu.
        /// </summary>
        private void miViewVisibilityByTypesClasses_Click( object sender, System.EventArgs e )
        {
            if( this.miViewVisibilityByTypesClasses.Checked )
            {
                this.VisibilityFlags &= ~ItemVisibilityFlags.Classes;
            }
            else
            {
                this.VisibilityFlags |= ItemVisibilityFlags.Classes;
            }
        }

        /// <summary>
        /// Flips the Delegates bit.
        /// </summary>
        private void miViewVisibilityByTypesDelegates_Click( object sender, System.EventArgs e )
        {
            if( this.miViewVisibilityByTypesDelegates.Checked )
            {
                this.VisibilityFlags &= ~ItemVisibilityFlags.Delegates;
            }
            else
            {
                this.VisibilityFlags |= ItemVisibilityFlags.Delegates;
            }
        }

        /// <summary>
        /// Flips the Enums bit.
        /// </summary>
        private void miViewVisibilityByTypesEnums_Click( object sender, System.EventArgs e )
        {
            if( this.miViewVisibilityByTypesEnums.Checked )
            {
                this.VisibilityFlags &= ~ItemVisibilityFlags.Enums;
            }
            else
            {
                this.VisibilityFlags |= ItemVisibilityFlags.Enums;
            }
        }

        /// <summary>
        /// Flips the Interfaces bit.
        /// </summary>
        private void miViewVisibilityByTypesInterfaces_Click( object sender, System.EventArgs e )
        {
            if( this.miViewVisibilityByTypesInterfaces.Checked )
            {
                this.VisibilityFlags &= ~ItemVisibilityFlags.Interfaces;
            }
            else
            {
                this.VisibilityFlags |= ItemVisibilityFlags.Interfaces;
            }
        }

        /// <summary>
        /// Runs when the Visibility submenu opens, before any nested item can be clicked. It sets
        /// every check mark from the current flags, which is what the click handlers read to decide
        /// whether to set or clear a bit.
        /// </summary>
        private void miViewVisibility_Popup( object sender, System.EventArgs e )
        {
            this.miViewVisibilityShowAdvancedMembers.Checked = ( this.VisibilityFlags & ItemVisibilityFlags.AdvancedMembers ) != 0;
            this.miViewVisibilityShowHiddenMembers.Checked = ( this.VisibilityFlags & ItemVisibilityFlags.NeverMembers ) != 0;
            this.miViewVisibilityAccessFields.Checked = ( this.VisibilityFlags & ItemVisibilityFlags.Fields ) != 0;
            this.miViewVisibilityAccessMethods.Checked = ( this.VisibilityFlags & ItemVisibilityFlags.Methods ) != 0;
            this.miViewVisibilityByTypesClasses.Checked = ( this.VisibilityFlags & ItemVisibilityFlags.Classes ) != 0;
            this.miViewVisibilityAccessConstructors.Checked = ( this.VisibilityFlags & ItemVisibilityFlags.Constructors ) != 0;
            this.miViewVisibilityAccessDestructors.Checked = ( this.VisibilityFlags & ItemVisibilityFlags.Destructors ) != 0;
            this.miViewVisibilityByTypesDelegates.Checked = ( this.VisibilityFlags & ItemVisibilityFlags.Delegates ) != 0;
            this.miViewVisibilityByTypesEnums.Checked = ( this.VisibilityFlags & ItemVisibilityFlags.Enums ) != 0;
            this.miViewVisibilityAccessEvents.Checked = ( this.VisibilityFlags & ItemVisibilityFlags.Events ) != 0;
            this.miViewVisibilityAccessIndexers.Checked = ( this.VisibilityFlags & ItemVisibilityFlags.Indexers ) != 0;
            this.miViewVisibilityByTypesInterfaces.Checked = ( this.VisibilityFlags & ItemVisibilityFlags.Interfaces ) != 0;
            this.miViewVisibilityAccessInternal.Checked = ( this.VisibilityFlags & ItemVisibilityFlags.Internal ) != 0;
            this.miViewVisibilityAccessMethods.Checked = ( this.VisibilityFlags & ItemVisibilityFlags.Methods ) != 0;
            this.miViewVisibilityAccessOperators.Checked = ( this.VisibilityFlags & ItemVisibilityFlags.Operators ) != 0;
            this.miViewVisibilityAccessPrivate.Checked = ( this.VisibilityFlags & ItemVisibilityFlags.Private ) != 0;
            this.miViewVisibilityAccessProperties.Checked = ( this.VisibilityFlags & ItemVisibilityFlags.Properties ) != 0;
            this.miViewVisibilityAccessProtected.Checked = ( this.VisibilityFlags & ItemVisibilityFlags.Protected ) != 0;
            this.miViewVisibilityAccessPublic.Checked = ( this.VisibilityFlags & ItemVisibilityFlags.Public ) != 0;
            this.miViewVisibilityByTypesStructs.Checked = ( this.VisibilityFlags & ItemVisibilityFlags.Structs ) != 0;
            this.miViewVisibilityAccessTypeConstructors.Checked = ( this.VisibilityFlags & ItemVisibilityFlags.TypeConstructors ) != 0;
        }

        /// <summary>
        /// Flips the Operators bit.
        /// </summary>
        private void miViewVisibilityAccessOperators_Click( object sender, System.EventArgs e )
        {
            if( this.miViewVisibilityAccessOperators.Checked )
            {
                this.VisibilityFlags &= ~ItemVisibilityFlags.Operators;
            }
            else
            {
                this.VisibilityFlags |= ItemVisibilityFlags.Operators;
            }
        }

        /// <summary>
        /// Flips the Structs bit.
        /// </summary>
        private void miViewVisibilityByTypesStructs_Click( object sender, System.EventArgs e )
        {
            if( this.miViewVisibilityByTypesStructs.Checked )
            {
                this.VisibilityFlags &= ~ItemVisibilityFlags.Structs;
            }
            else
            {
                this.VisibilityFlags |= ItemVisibilityFlags.Structs;
            }
        }

        /// <summary>
        /// Passes reads and writes straight through to the navigator tree's settings, so the menus,
        /// OnLoadState and OnSaveState all work on the same stored value.
        /// </summary>
        private ItemVisibilityFlags VisibilityFlags
        {
            get { return this.NavigatorControl.TreeView.Settings.VisibilityFlags; }
            set { this.NavigatorControl.TreeView.Settings.VisibilityFlags = value; }
        }

        private CommandManager commandManager;

        /// <summary>
        /// Redraws the documentation page so it reflects the new visibility filter.
        /// </summary>
        private void Settings_VisibilityChanged( object sender, EventArgs e )
        {
            this.infoControl.RefreshPage();
        }

        /// <summary>
        /// The Open toolbar button reuses the File &gt; Load handler, so both paths start the same
        /// loader thread.
        /// </summary>
        private void tbbOpen_Click(object sender, EventArgs e)
        {
            this.miFileLoad_Click( sender, e );
        }

        private ToolStripButton tbbOpen;
        private ToolStripButton tbbBack;
        private ToolStripButton tbbNext;
        private MenuItem miViewSeparator;
        private MenuItem miViewBack;
        private MenuItem miViewNext;
        private MenuItem menuItem2;
        private MenuItem menuItem3;
        private MenuItem menuItem6;
        private MenuItem miViewVisibility;
        private MenuItem miViewVisibilityByTypes;
        private MenuItem miViewVisibilityAccess;
        private MenuItem miViewVisibilityByTypesClasses;
        private MenuItem miViewVisibilityByTypesEnums;
        private MenuItem miViewVisibilityByTypesDelegates;
        private MenuItem miViewVisibilityByTypesInterfaces;
        private MenuItem miViewVisibilityAccessPublic;
        private MenuItem miViewVisibilityAccessProtected;
        private MenuItem miViewVisibilityAccessPrivate;
        private MenuItem miViewVisibilityAccessInternal;
        private MenuItem miViewVisibilityByMemberTypes;
        private MenuItem miViewVisibilityAccessFields;
        private MenuItem miViewVisibilityAccessMethods;
        private MenuItem miViewVisibilityAccessProperties;
        private MenuItem miViewVisibilityAccessIndexers;
        private MenuItem miViewVisibilityAccessEvents;
        private MenuItem miViewVisibilityAccessConstructors;
        private MenuItem miViewVisibilityAccessTypeConstructors;
        private MenuItem miViewVisibilityAccessDestructors;
        private MenuItem miViewVisibilityShowAdvancedMembers;
        private MenuItem miViewVisibilityShowHiddenMembers;
        private MenuItem miViewVisibilityByTypesStructs;
        private MenuItem miViewVisibilityAccessOperators;

        /// <summary>
        /// Toolbar Back uses the same guarded Undo as the menu item.
        /// </summary>
        private void tbbBack_Click( object sender, EventArgs e )
        {
            if( commandManager.UndoCommand != null )
            {
                commandManager.Undo();
            }
        }

        /// <summary>
        /// Toolbar Next uses the same guarded Redo as the menu item.
        /// </summary>
        private void tbbNext_Click( object sender, EventArgs e )
        {
            if( commandManager.RedoCommand != null )
            {
                commandManager.Redo();
            }
        }
        #endregion

        /// <summary>
        /// Read-only package handed to a loader thread as XThread Info. CompilationUnits holds path
        /// strings for LoadAssemblies or IReference items for LoadReferences. NavigatePermission is
        /// true for user-started loads and false for the restore in OnLoadState.
        /// </summary>
        private class LoadInfo
        {
            public readonly IList CompilationUnits;
            public readonly bool NavigatePermission;

            public LoadInfo( IList compilationUnits, bool navigatePermission )
            {
                this.CompilationUnits = compilationUnits;
                this.NavigatePermission = navigatePermission;
            }
        }

        /// <summary>
        /// The last Navigate arguments seen. It stays null until the first navigation, which
        /// OnNavigate treats as having no previous object.
        /// </summary>
        private NavigateEventArgs prevObject;
        /// <summary>
        /// Written by a loader thread just before BeginInvoke, then read and cleared on the UI
        /// thread by NagivateToLoadedAssembly.
        /// </summary>
        private ICodeCompletionObject navigateTo;

        private ToolStrip toolBar;

        #region docking
        private MenuExtender menuExtender;
        /// <summary>
        /// Docked wrapper for the search results list. It is shown and hidden through
        /// dockingManager, never through the control itself.
        /// </summary>
        private Content contentSearchResultsControl;
        /// <summary>
        /// Created in the constructor on rootPanel. LoadProfile and SaveProfile serialise its
        /// layout, and Dispose releases it after its contents' controls.
        /// </summary>
        private DockingManager dockingManager;
        /// <summary>
        /// Docked wrapper for the navigator tree, toggled by View &gt; Navigator.
        /// </summary>
        private Content contentNavigatorControl;
        #endregion
    }

    #endregion
}
