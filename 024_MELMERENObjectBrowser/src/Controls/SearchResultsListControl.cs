/*
 * Shows search hits in a details-mode list view and turns clicks on them into navigation requests.
 * Callers bracket a batch with BeginUpdate and EndUpdate and feed objects to AddResult. AddResult
 * skips objects that the browser tree's settings hide and gives each item an icon from the class
 * browser icon service. ObjectBrowser must be set before AddResult runs. A single click raises
 * Navigate, a double click asks the navigator to focus the object in its tree, and a column click
 * sorts the list once by that column.
 */
using System;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;
using MELMEREN.Localization;
using MELMEREN.CodeCompletion;
using MELMEREN.IDE.Services;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.ObjectBrowser.Controls
{
	public class SearchResultsListControl : MELMEREN.Windows.Forms.UserControl
	{
		public const string PanelGuid = "DE39B5D8-8FF6-4C40-9066-F3B397CBF1B7";

		protected ListView lvResults;
		protected System.ComponentModel.Container components;
		protected ColumnHeader colName;
		protected ColumnHeader colFullname;
		protected ColumnHeader colAssembly;

		protected ILanguage language;

		#region Events

		/// <summary>
		/// Backing delegate for Navigate; add and remove lock on the control instance so that
		/// concurrent subscriptions do not overwrite each other's combined delegate.
		/// </summary>
		private NavigateEventHandler navigateHandler;

		public event NavigateEventHandler Navigate
		{
			add
			{
				lock(this)
				{
					navigateHandler += value;
				}
			} 
			
			remove
			{
				lock(this)
				{
					navigateHandler -= value;
				}
			} 
		} /// Navigate

		/// <summary>
		/// Calls subscribers synchronously with this control as sender, and does nothing while no
		/// handler is attached.
		/// </summary>
		protected void FireNavigateEvent(NavigateEventArgs e)
		{
			if (navigateHandler != null)
				navigateHandler(this, e);
		} /// FireNavigateEvent

		#endregion

		private ObjectBrowserForm form;

		internal ObjectBrowserForm ObjectBrowser
		{
			get
			{
				return form;
			} /// get
			set
			{
				form = value;
			} /// set
		} /// ObjectBrowser

		private IClassBrowserIconService iconService;

		public SearchResultsListControl()
		{
			// Read once here, so every item added later is built with this language, even if the
			// current language changes afterwards.
			language = MELMEREN.SourceCode.Languages.LanguageManager.CurrentLanguage;
			
			InitializeComponent();
			iconService = (IClassBrowserIconService)XServiceManager.Services[typeof (IClassBrowserIconService)];
			// Item ImageIndex values come from the same service's GetIcon, so they index into this
			// list; lvResults exists only after InitializeComponent.
			lvResults.SmallImageList = iconService.ImageList;
		} /// ctor

		public void AddResult(ICodeCompletionObject result)
		{
			// Objects rejected by the navigator tree's visibility settings are dropped without
			// notice, so the list can hold fewer items than AddResult calls.
			if (ObjectBrowser.NavigatorControl.TreeView.Settings.IsVisible (result))
			{
				SearchResultListItem item = new SearchResultListItem(result, language);
				item.ImageIndex = iconService.GetIcon(result);
				lvResults.Items.Add(item);
			}
		} /// AddResult

		public void ClearResults()
		{
			lvResults.Items.Clear();
		} /// ClearResults

		public void BeginUpdate()
		{
			lvResults.BeginUpdate();
			// The wait cursor stays until EndUpdate restores the default one and lets the list
			// repaint, so the two calls must be paired.
			Cursor = Cursors.WaitCursor;
		} /// BeginUpdate

		public void EndUpdate()
		{
			Cursor = Cursors.Default;
			lvResults.EndUpdate();
		} /// EndUpdate

		private void OnResultClick(object sender, EventArgs e)
		{
			ICodeCompletionObject result = (ICodeCompletionObject)lvResults.SelectedItems[0].Tag;
			// A null object counts as a non-namespace, so it gets Document mode; namespaces open
			// in Explore mode.
			DisplayModes dm = (result != null) && Utility.IsNamespace(result.Classification) ? 
				DisplayModes.Explore : DisplayModes.Document;
			FireNavigateEvent(new NavigateEventArgs(result, dm));
		} /// OnResultClick

		private void OnResultDoubleClick(object sender, EventArgs e)
		{
			ICodeCompletionObject result = (ICodeCompletionObject)lvResults.SelectedItems[0].Tag;
			// Outside an object browser a double click does nothing.
			if (ObjectBrowser != null)
				ObjectBrowser.NavigatorControl.FocusItem(result);
		} /// OnResultDoubleClick

		protected void OnColumnClick(object sender, ColumnClickEventArgs e)
		{
			switch(e.Column)
			{
				// Column indexes match the order of the headers added in InitializeComponent: 0
				// name, 1 full name, 2 assembly.
				case 0:
					lvResults.ListViewItemSorter = new NameSearchResultItemComparer();
					break;
				case 1:
					lvResults.ListViewItemSorter = new FullNameSearchResultItemComparer();
					break;
				case 2:
					lvResults.ListViewItemSorter = new AssemblySearchResultItemComparer();
					break;
			} /// switch
			lvResults.Sort();
			// Clearing the sorter makes the sort a one-off, so items added later are appended in
			// arrival order instead of being kept sorted.
			lvResults.ListViewItemSorter = null;
		} /// OnColumnClick

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		protected void InitializeComponent()
		{
			this.lvResults = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colFullname = new System.Windows.Forms.ColumnHeader();
			this.colAssembly = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// lvResults
			// 
			this.lvResults.AllowDrop = true;
			this.lvResults.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lvResults.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.colName,
																						this.colFullname,
																						this.colAssembly});
			this.lvResults.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvResults.FullRowSelect = true;
			this.lvResults.HideSelection = false;
			this.lvResults.LabelWrap = false;
			this.lvResults.Location = new System.Drawing.Point(0, 0);
			this.lvResults.MultiSelect = false;
			this.lvResults.Name = "lvResults";
			this.lvResults.Size = new System.Drawing.Size(432, 176);
			this.lvResults.TabIndex = 1;
			this.lvResults.View = System.Windows.Forms.View.Details;
			this.lvResults.Click += new System.EventHandler(this.OnResultClick);
			this.lvResults.DoubleClick += new System.EventHandler(this.OnResultDoubleClick);
			this.lvResults.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.OnColumnClick);
			// 
			// colName
			// 
			this.colName.Width = 200;
			// 
			// colFullname
			// 
			this.colFullname.Width = 250;
			// 
			// colAssembly
			// 
			this.colAssembly.Width = 200;
			// 
			// SearchResultsListControl
			// 
			this.Controls.Add(this.lvResults);
			this.Name = "SearchResultsListControl";
			this.Size = new System.Drawing.Size(432, 176);
			this.ResumeLayout(false);

		} /// InitializeComponent
		#endregion

		#region Localization

		private string GetString(string value)
		{
			// For example "Text" becomes the key
			// "MELMEREN.ObjectBrowser.SearchResultsListControl.Text".
			return LocalizationManager.GetString("MELMEREN.ObjectBrowser.SearchResultsListControl."+value);
		} /// GetString

		/// <summary>
		/// Localize the form's strings.
		/// </summary>
		protected internal override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged (e);
			
			// Refreshes the caption and every column header each time the localization changes.
			Text = GetString("Text");
			colName.Text = GetString("colName.Text");
			colFullname.Text = GetString("colFullname.Text");
			colAssembly.Text = GetString("colAssembly.Text");
		} /// OnLocalizationChanged

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		} /// Dispose
	} /// SearchResultsListControl
} /// MELMEREN.ObjectBrowser.Controls
