/*
 * Shows assembly references in a sortable details view with name, version and path columns, backed
 * by a list of AssemblyName objects that is used to reject duplicates. Each list item carries its
 * AssemblyName in Tag, so the Items and SelectedItems properties read the names straight from the
 * view. The class browser icon service is fetched once in the constructor and supplies the image
 * list and reference icon when it is registered. Selection changes and double clicks on the inner
 * view are passed on through SelectedChanged and ListDoubleClick.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using MELMEREN.GAC;
using MELMEREN.Localization;
using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;
using MELMEREN.IDE.Services;

namespace MELMEREN.IDE.Controls
{
	public class AssemblyReferenceView : MELMEREN.Windows.Forms.UserControl
	{
		SortedListView      assemblyView;
		ColumnHeader nameColumn;
		ColumnHeader versionColumn;
		ColumnHeader pathColumn;
		
		IClassBrowserIconService classBrowserIconService;
		
		/// <summary>
		/// Kept in step with the view's items: AddAssemblyName checks it for duplicates, and
		/// ClearAll and RemoveSelected remove entries from both.
		/// </summary>
		List<AssemblyName> asmNames;
		
		public AssemblyReferenceView()
		{
			InitializeComponent();
			classBrowserIconService = (IClassBrowserIconService)XServiceManager.Services[typeof(IClassBrowserIconService)];
			
			asmNames = new List<AssemblyName>();
			// set image list
			if (classBrowserIconService != null) {
				this.assemblyView.SmallImageList = classBrowserIconService.ImageList;
			}
		}
		
		/// <summary>
		/// Replaces the English header texts set in InitializeComponent with localized ones.
		/// </summary>
		protected internal override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged(e);
			nameColumn.Text    = LocalizationManager.GetString("MELMEREN.IDE.Controls.AssemblyReferenceView.nameColumn");
			versionColumn.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.AssemblyReferenceView.versionColumn");
			pathColumn.Text    = LocalizationManager.GetString("MELMEREN.IDE.Controls.AssemblyReferenceView.pathColumn");
		}
		
		/// <summary>
		/// Callers adding many names can bracket the calls with this pair to hold back redraws of
		/// the inner view until the end.
		/// </summary>
		public void BeginUpdate()
		{
			assemblyView.BeginUpdate();
		}
		
		public void EndUpdate()
		{
			assemblyView.EndUpdate();
		}
		
		public void AddAssemblyName(AssemblyName name)
		{
			// Duplicates are skipped; AssemblyName does not override Equals, so names are
			// compared by FullName rather than by instance.
			if (asmNames.Exists(delegate(AssemblyName n) { return n.FullName == name.FullName; }))
				return;
			assemblyView.BeginUpdate();
			asmNames.Add(name);
			
			ListViewItem item = new ListViewItem(name.Name);
			// Tag holds the same instance that was added to asmNames, so RemoveSelected can remove
			// it from that list by reference.
			item.Tag = name;
			
			if (classBrowserIconService != null) {
				item.ImageIndex = classBrowserIconService.ReferenceIndex;
			}
			
			item.SubItems.Add(name.Version.ToString());
			
			item.SubItems.Add(XAssemblyUtility.GetAssemblyPath(name));
			
			this.assemblyView.Items.Add(item);
			assemblyView.EndUpdate();
		}
		
		public void ClearAll()
		{
			asmNames.Clear();
			assemblyView.Items.Clear();
		}
		
		public void RemoveSelected()
		{
			assemblyView.BeginUpdate();
			// The selected items are copied first because removing entries from Items changes
			// SelectedItems while the loop is still enumerating it.
			ListViewItem[] toDelete = new ListViewItem[this.assemblyView.SelectedItems.Count];
			this.assemblyView.SelectedItems.CopyTo(toDelete, 0);
			foreach (ListViewItem item in toDelete)
				this.assemblyView.Items.Remove(item);
			foreach (ListViewItem item in toDelete)
				asmNames.Remove((AssemblyName)item.Tag);
			assemblyView.EndUpdate();
		}

		#region  Properties
		
		public int SelectedItemsCount {
			get {
				return this.assemblyView.SelectedItems.Count;
			}
		}
		
		public AssemblyName[] SelectedItems {
			get {
				AssemblyName[] names = new AssemblyName[this.assemblyView.SelectedItems.Count];
				int i = 0;
				foreach (ListViewItem item in this.assemblyView.SelectedItems)
					names[i++] = (AssemblyName)item.Tag;
				return names;
			}
		}
		
		/// <summary>
		/// Names come back in the view's display order, which is ascending by name because Sorting
		/// is Ascending, not in insertion order.
		/// </summary>
		public AssemblyName[] Items {
			get {
				AssemblyName[] names = new AssemblyName[this.assemblyView.Items.Count];
				int i = 0;
				foreach (ListViewItem item in this.assemblyView.Items)
					names[i++] = (AssemblyName)item.Tag;
				return names;
			}
		}
		
		public int ItemsCount {
			get {
				return this.assemblyView.Items.Count;
			}
		}
		#endregion
		
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
				if (asmNames != null) {
					asmNames.Clear();
					asmNames = null;
				}
			}
			base.Dispose(disposing);
		}
		
		#region Designer generated code
		System.ComponentModel.Container components = null;
		private void InitializeComponent()
		{
			this.assemblyView = new SortedListView();
			this.nameColumn = new ColumnHeader();
			this.versionColumn = new ColumnHeader();
			this.pathColumn = new ColumnHeader();

			this.SuspendLayout();
			//
			// assemblyView
			//
			this.assemblyView.AllowColumnReorder = true;
			this.assemblyView.Columns.AddRange(new ColumnHeader[] {
			                                   	this.nameColumn,
			                                   	this.versionColumn,
			                                   	this.pathColumn});
			this.assemblyView.Dock = DockStyle.Fill;
			this.assemblyView.FullRowSelect = true;
			this.assemblyView.HideSelection = false;
			this.assemblyView.Location = new System.Drawing.Point(0, 0);
			this.assemblyView.Name = "assemblyView";
			this.assemblyView.Size = new System.Drawing.Size(432, 304);
			this.assemblyView.Sorting = SortOrder.Ascending;
			this.assemblyView.TabIndex = 1;
			this.assemblyView.View = System.Windows.Forms.View.Details;
			this.assemblyView.DoubleClick += new EventHandler(this.assemblyView_DoubleClick);
			this.assemblyView.SelectedIndexChanged += new EventHandler(this.assemblyView_SelectedIndexChanged);
			//
			// nameColumn
			//
			this.nameColumn.Text = "Component Name";
			this.nameColumn.Width = 138;
			//
			// versionColumn
			//
			this.versionColumn.Text = "Version";
			this.versionColumn.Width = 75;
			//
			// pathColumn
			//
			this.pathColumn.Text = "Path";
			this.pathColumn.Width = 504;

			//
			// this
			//
			this.Controls.Add(this.assemblyView);
			this.Name = "AssemblyReferenceView";
			this.Size = new Size(432, 304);
			this.ResumeLayout(false);
		}
		#endregion
		
		public event EventHandler SelectedChanged;
		/// <summary>
		/// Forwards the event with the inner list view as sender, not this control.
		/// </summary>
		void assemblyView_SelectedIndexChanged(object sender, EventArgs e)
		{
            if (SelectedChanged != null)
            {
                SelectedChanged(sender, e);
            }
		}
		
		public event EventHandler ListDoubleClick;
		void assemblyView_DoubleClick(object sender, EventArgs e)
		{
            if (ListDoubleClick != null)
            {
                ListDoubleClick(sender, e);
            }
		}
	}
}
