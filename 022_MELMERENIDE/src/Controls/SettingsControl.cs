/*
 * Shows settings pages as a tree on the left and the selected page in a panel on the right, under
 * a title built from the names of the page and its parents. A private top-level page owns the root
 * SettingsPageCollection and passes its InsertPage and RemovePage calls on to the control, which
 * adds or removes matching PageTreeNode entries, each tying a tree node to its page. Selecting a
 * node sets CurrentPage, which swaps the hosted control. OnLoad resets every page and opens the
 * first navigatable one, and CommitValues walks the whole tree to commit dirty pages.
 * SettingsPageGroups keeps a static table of named page collections and disposes their pages on
 * request.
 */
namespace MELMEREN.IDE.Controls
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using MELMEREN.IDE.Services;
	using MELMEREN.XUtility;

	public class SettingsControl : MELMEREN.Windows.Forms.UserControl
	{
		/// <summary>
		/// Tree node that remembers the page it stands for, so selection, lookup and relabeling can
		/// get from a node back to its page.
		/// </summary>
		private class PageTreeNode : TreeNode
		{
			private SettingsPageControl containerPage;

			public SettingsPageControl ContainerPage
			{
				get
				{
					return containerPage;
				}
			}

			public PageTreeNode(SettingsPageControl containerPage, string text, int imageIndex, int selectedImageIndex)
				: base(text, imageIndex, selectedImageIndex)
			{
				this.containerPage = containerPage;
			}
		}

		/// <summary>
		/// Root page that owns the control's SettingsPageCollection. It passes insert and remove
		/// calls on to the control so the tree follows changes, and it reports itself as not
		/// navigatable, so it is never hosted in the page panel.
		/// </summary>
		private class TopLevelSettingsPageControl : SettingsPageControl
		{
			private SettingsControl control;

			public override bool Navigatable
			{
				get
				{
					return false;
				}
			}

			public TopLevelSettingsPageControl(SettingsControl control) : base()
			{
				this.control = control;
			}

			internal override void InsertPage(int index,
			                                  SettingsPageCollection collection,
			                                  SettingsPageControl containerPage)
			{
				control.InsertPage(index, collection, containerPage);
			}

			internal override void RemovePage(int index, SettingsPageControl controlPage, SettingsPageControl containerPage)
			{
				control.RemovePage(index, controlPage, containerPage);
			}

			public bool IsTopLevelPage
			{
				get
				{
					return true;
				}
			}
		}

		private Panel pnlSettingsPage;
		private Label lblCurrentPageName;
		private Panel pnlPageName;
		private TopLevelSettingsPageControl topLevelPage;

		[Browsable(false)]
		public SettingsPageCollection SettingsPageCollection
		{
			get
			{
				return topLevelPage.SettingsPageCollection;
			}
		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private TreeView treeView1;
		private Panel panel1;
		private Panel pnlSettingsPageContainer;
		private SettingsPageControl currentPage;
		private IClassBrowserIconService classBrowserIconService;

		[Browsable(false)]
		public SettingsPageControl CurrentPage
		{
			get
			{
				return currentPage;
			}
			set
			{
				// Assigning the same page again does nothing, so the hosted control is not cleared
				// and added back.
				if (currentPage != value) {
					if (currentPage != null) {
						// Unsubscribe from the outgoing page so its later text changes no longer
						// rewrite the title.
						currentPage.TextChanged -= new EventHandler(currentPage_TextChanged);
					}
					currentPage = value;
					pnlSettingsPageContainer.SuspendLayout();
					try {
						// The container holds at most the current page. Clearing it first means a
						// null or non-navigatable page leaves the panel empty.
						pnlSettingsPageContainer.Controls.Clear();
						if (currentPage != null) {
							string pagename = string.Empty;
							// Builds the title from the page up through its parents, putting each
							// non-empty name in front. For a page Fonts under Editor, the title is
							// "Fonts" after the first step, and Editor then makes it "Editor -
							// Fonts". The walk stops at a null parent or at a page reporting
							// IsTopLevelPage, and pages with empty names add nothing.
							for(SettingsPageControl act = currentPage; act != null && !act.IsTopLevelPage; act = act.ParentPage) {
								if (act.PageName != null && act.PageName.Length > 0) {
									if (pagename.Length > 0)
										pagename = " - " + pagename;
									pagename = act.PageName + pagename;
								}
							}
							lblCurrentPageName.Text = pagename;
							// Only navigatable pages are hosted and tracked for text changes;
							// other pages still set the title but show no content.
							if (currentPage.Navigatable) {
								currentPage.TextChanged += new EventHandler(currentPage_TextChanged);
								pnlSettingsPageContainer.Controls.Add(value);
								value.Visible = true;
								value.Dock = DockStyle.Fill;
							}
						} else {
							lblCurrentPageName.Text = string.Empty;
						}
					} finally {
						pnlSettingsPageContainer.ResumeLayout();
					}
				}
			}
		}

		/// <summary>
		/// Works depth first: each dirty page commits and is marked clean, and its children are
		/// visited whether or not the parent was dirty.
		/// </summary>
		private void CommitValues(SettingsPageCollection pages)
		{
			foreach (SettingsPageControl page in pages) {
				if (page.IsDirty) {
					page.OnCommit();
					page.IsDirty = false;
				}
				CommitValues(page.SettingsPageCollection);
			}
		}

		public void CommitValues()
		{
			CommitValues(topLevelPage.SettingsPageCollection);
		}

		protected internal override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged(e);
			// The control adds tree nodes only in InsertPage, and always as PageTreeNode, so the
			// cast in this loop holds.
			foreach (PageTreeNode pageNode in treeView1.Nodes) {
				_UpdatePageName(e ,pageNode);
			}
		}

		private void _UpdatePageName(EventArgs e, PageTreeNode nodes)
		{
			// The page is told first, so its PageName is in the new language before the node's
			// text is read from it; the children are then relabeled recursively.
			nodes.ContainerPage.FireOnLocalizationChanged(e);
			nodes.Text = nodes.ContainerPage.PageName;
			foreach (PageTreeNode pageNode in nodes.Nodes) {
				_UpdatePageName(e ,pageNode);
			}
		}
		
		public SettingsControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// The icon indexes used by InsertPage, RemovePage and the expand handlers all refer to
			// this service's ImageList.
			classBrowserIconService = (IClassBrowserIconService)XServiceManager.Services[typeof(IClassBrowserIconService)];
			topLevelPage = new TopLevelSettingsPageControl(this);
			treeView1.ImageList = classBrowserIconService.ImageList;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Setting CurrentPage to null unsubscribes the text handler and empties the page
				// panel before the pages are disposed.
				CurrentPage = null;
				classBrowserIconService = null;
				
				if (topLevelPage != null) {
					topLevelPage.Dispose();
				}
				
				if(components != null)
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
			pnlSettingsPage = new Panel();
			pnlSettingsPageContainer = new Panel();
			pnlPageName = new Panel();
			lblCurrentPageName = new Label();
			panel1 = new Panel();
			treeView1 = new TreeView();
			pnlSettingsPage.SuspendLayout();
			pnlPageName.SuspendLayout();
			panel1.SuspendLayout();
			SuspendLayout();
			//
			// pnlSettingsPage
			//
			pnlSettingsPage.Controls.Add(pnlSettingsPageContainer);
			pnlSettingsPage.Controls.Add(pnlPageName);
			pnlSettingsPage.Controls.Add(panel1);
			pnlSettingsPage.Dock = DockStyle.Fill;
			pnlSettingsPage.Location = new Point(0, 0);
			pnlSettingsPage.Name = "pnlSettingsPage";
			pnlSettingsPage.Size = new Size(960, 632);
			pnlSettingsPage.TabIndex = 2;
			//
			// pnlSettingsPageContainer
			//
			pnlSettingsPageContainer.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;
			pnlSettingsPageContainer.Location = new Point(208, 48);
			pnlSettingsPageContainer.Name = "pnlSettingsPageContainer";
			pnlSettingsPageContainer.Size = new Size(744, 576);
			pnlSettingsPageContainer.TabIndex = 2;
			//
			// pnlPageName
			//
			pnlPageName.Controls.Add(lblCurrentPageName);
			pnlPageName.Dock = DockStyle.Top;
			pnlPageName.Location = new Point(200, 0);
			pnlPageName.Name = "pnlPageName";
			pnlPageName.Size = new Size(760, 40);
			pnlPageName.TabIndex = 1;
			pnlPageName.Paint += new PaintEventHandler(pnlPageName_Paint);
			//
			// lblCurrentPageName
			//
			lblCurrentPageName.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;
			lblCurrentPageName.Font = XFontUtility.CreateFont("Arial", 14.25f, FontStyle.Bold, GraphicsUnit.Point, 238);
			lblCurrentPageName.Location = new Point(16, 8);
			lblCurrentPageName.Name = "lblCurrentPageName";
			lblCurrentPageName.Size = new Size(744, 24);
			lblCurrentPageName.TabIndex = 0;
			lblCurrentPageName.TextAlign = ContentAlignment.MiddleLeft;
			//
			// panel1
			//
			panel1.Controls.Add(treeView1);
			panel1.Dock = DockStyle.Left;
			panel1.Location = new Point(0, 0);
			panel1.Name = "panel1";
			panel1.Size = new Size(200, 632);
			panel1.TabIndex = 3;
			//
			// treeView1
			//
			treeView1.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
			treeView1.HideSelection = false;
			treeView1.ImageIndex = -1;
			treeView1.Location = new Point(8, 8);
			treeView1.Name = "treeView1";
			treeView1.Scrollable = false;
			treeView1.SelectedImageIndex = -1;
			treeView1.ShowLines = false;
			treeView1.ShowPlusMinus = false;
			treeView1.ShowRootLines = false;
			treeView1.Size = new Size(184, 616);
			treeView1.TabIndex = 0;
			treeView1.AfterExpand += new TreeViewEventHandler(treeView1_AfterExpand);
			treeView1.AfterCollapse += new TreeViewEventHandler(treeView1_AfterCollapse);
			treeView1.AfterSelect += new TreeViewEventHandler(treeView1_AfterSelect);
			//
			// SettingsControl
			//
			Controls.Add(pnlSettingsPage);
			Name = "SettingsControl";
			Size = new Size(960, 632);
			pnlSettingsPage.ResumeLayout(false);
			pnlPageName.ResumeLayout(false);
			panel1.ResumeLayout(false);
			ResumeLayout(false);
		}
		#endregion
		
		void currentPage_TextChanged(object sender, EventArgs e)
		{
			// Keeps the title in step with the hosted page's Text, replacing the parent-path title
			// built by the CurrentPage setter.
			lblCurrentPageName.Text = currentPage.Text;
		}

		void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Nodes that are not PageTreeNode leave the current page unchanged.
			if (treeView1.SelectedNode is PageTreeNode) {
				PageTreeNode node = treeView1.SelectedNode as PageTreeNode;
				CurrentPage = node.ContainerPage;
			}
		}

		/// <summary>
		/// Depth-first search for the node bound to containerPage. Null means there is no such
		/// node, which is the case for the top-level page and for hidden pages.
		/// </summary>
		private PageTreeNode GetPageTreeNode(TreeNodeCollection nodes, SettingsPageControl containerPage)
		{
			foreach (PageTreeNode node in nodes) {
				if (node.ContainerPage == containerPage) {
					return node;
				}
				PageTreeNode n = GetPageTreeNode(node.Nodes, containerPage);
				if (n != null) {
					return n;
				}
			}
			return null;
		}

		/// <summary>
		/// Selects the first navigatable page in pre-order and expands each node on the way to it,
		/// including the chosen one. Returns false when no page is navigatable, leaving CurrentPage
		/// untouched.
		/// </summary>
		private bool LoadFirstPage(TreeNodeCollection nodes)
		{
			foreach (PageTreeNode node in nodes) {
				if (node.ContainerPage.Navigatable) {
					node.Expand();
					CurrentPage = node.ContainerPage;
					return true;
				}
				if (node.Nodes.Count > 0 && LoadFirstPage(node.Nodes)) {
					node.Expand();
					return true;
				}
			}
			return false;
		}

		protected override void OnLoad(EventArgs e)
		{
			// Every page is reset before base.OnLoad raises the Load event, so Load handlers and
			// the first page shown start from reset values.
			Reset(this.SettingsPageCollection);
			
			base.OnLoad(e);
			// ExpandAll runs the expand handler, which switches expanded nodes to the open-folder
			// icon.
			treeView1.ExpandAll();
			if (treeView1.Nodes.Count > 0) {
				LoadFirstPage(treeView1.Nodes);
			}
		}


		/// <summary>
		/// Resets pages depth first, each parent before its children.
		/// </summary>
		private void Reset(SettingsPageCollection col)
		{
			foreach (SettingsPageControl control in col) {
				control.Reset();
				Reset(control.SettingsPageCollection);
			}
		}
		
		/// <summary>
		/// The icon is chosen from the container's page count at the time of the call. The index is
		/// a position among the container node's children, or among the root nodes when the
		/// container has no node, and an out-of-range index removes nothing.
		/// </summary>
		private void RemovePage(int index, SettingsPageControl page, SettingsPageControl containerPage)
		{
			PageTreeNode treeNode = GetPageTreeNode(treeView1.Nodes, containerPage);
			if (treeNode != null) {
				// set image index
				int imageIndex = containerPage.SettingsPageCollection.Count == 0 ? classBrowserIconService.EmptyIndex : treeNode.IsExpanded ? classBrowserIconService.OpenFolderIndex : classBrowserIconService.FolderIndex;
				treeNode.ImageIndex         = imageIndex;
				treeNode.SelectedImageIndex = imageIndex;
			}
			if (treeNode != null) {
				if (index >= 0 && treeNode.Nodes.Count > index) {
					treeNode.Nodes.RemoveAt(index);
				}
			} else if (index >= 0 && treeView1.Nodes.Count > index) {
				treeView1.Nodes.RemoveAt(index);
			}
		}

		/// <summary>
		/// Adds the node for collection[index] under its container's node, then recursively adds
		/// nodes for the page's visible subpages. A hidden page returns at once, so neither it nor
		/// any of its subpages gets a node.
		/// </summary>
		private void InsertPage(int index,
		                         SettingsPageCollection collection,
		                         SettingsPageControl containerPage)
		{
			SettingsPageControl page = collection[index];
			if(!page.PageVisible){
				return;
			}
			PageTreeNode containerNode = GetPageTreeNode(treeView1.Nodes, containerPage);
			if (containerNode != null) {
				// set image index
				int imageIndex = containerPage.SettingsPageCollection.Count == 0 ? classBrowserIconService.EmptyIndex : containerNode.IsExpanded ? classBrowserIconService.OpenFolderIndex : classBrowserIconService.FolderIndex;
				containerNode.ImageIndex         = imageIndex;
				containerNode.SelectedImageIndex = imageIndex;
			}

			// A new node starts with the empty icon. It changes when a child is inserted under it
			// or when it is expanded or collapsed.
			PageTreeNode node = new PageTreeNode(page, page.PageName, classBrowserIconService.EmptyIndex, classBrowserIconService.EmptyIndex);
			
			// A container with no node is the top-level page, so the new node goes to the tree
			// root. Hidden pages before it have no node, so the index is capped at the node count.
			if (containerNode != null) {
				containerNode.Nodes.Insert(Math.Min(index, containerNode.Nodes.Count), node);
			} else {
				treeView1.Nodes.Insert(Math.Min(index, treeView1.Nodes.Count), node);
			}

			int subIndex = 0;
			
			foreach (SettingsPageControl subpage in page.SettingsPageCollection) {
				if(subpage.PageVisible){
					// Children are numbered by their position in the collection. Note that each
					// call reads collection[subIndex] itself rather than the subpage in hand.
					InsertPage(subIndex, page.SettingsPageCollection, page);
				}
				// subIndex also counts hidden subpages, so it stays equal to the subpage's
				// position in the collection.
				subIndex++;
			}
		}

		void treeView1_AfterExpand(object sender, TreeViewEventArgs e)
		{
			// Any node that expands shows the open-folder icon, and any node that collapses shows
			// the closed-folder icon.
			e.Node.ImageIndex         = classBrowserIconService.OpenFolderIndex;
			e.Node.SelectedImageIndex = classBrowserIconService.OpenFolderIndex;
		}
		
		void treeView1_AfterCollapse(object sender, TreeViewEventArgs e)
		{
			e.Node.ImageIndex         = classBrowserIconService.FolderIndex;
			e.Node.SelectedImageIndex = classBrowserIconService.FolderIndex;
		}

		private void pnlPageName_Paint(object sender, PaintEventArgs e)
		{
	
		}
	}
	
	
	/// <summary>
	/// Static registry of named page collections. The two built-in groups are created once, in the
	/// static constructor.
	/// </summary>
	public class SettingsPageGroups
	{
		static private Hashtable groups;
		
		static string _CurrentProjectSettingsPageGroupName = "CurrentProject";
		static string _EnvironmentSettingsPageGroupName = "Environment";
		
		static SettingsPageGroups()
		{
			groups = new Hashtable();
			groups[_CurrentProjectSettingsPageGroupName] = new SettingsPageCollection(null);
			groups[_EnvironmentSettingsPageGroupName]    = new SettingsPageCollection(null);
		}
		
		
		/// <summary>
		/// Disposes each page in every group, children before their parent, and then drops the
		/// table. After this, every member below throws ObjectDisposedException, and a second call
		/// does nothing.
		/// </summary>
		public static void Dispose()
		{
			if (groups != null) {
				foreach (SettingsPageCollection collection in groups.Values) {
					DisposeCollection(collection);
				}
				
				groups.Clear();
				groups = null;
			}
		}
		
		static void DisposeCollection(SettingsPageCollection cols)
		{
			if (cols == null) {
				return;
			}
			foreach (SettingsPageControl page in cols) {
				DisposeCollection(page.SettingsPageCollection);
				page.Dispose();
			}
		}
		
		/// <summary>
		/// Both built-in groups are looked up by name through SettingsPageGroupFromName, so they
		/// share its checks.
		/// </summary>
		static public SettingsPageCollection CurrentProjectSettingsPageGroup {
			get {
				if (groups == null) {
					throw new ObjectDisposedException(typeof(SettingsPageGroups).FullName);
				}
				return SettingsPageGroupFromName(_CurrentProjectSettingsPageGroupName);
			}
		}
		
		static public SettingsPageCollection EnvironmentSettingsPageGroup {
			get {
				if (groups == null) {
					throw new ObjectDisposedException(typeof(SettingsPageGroups).FullName);
				}
				return SettingsPageGroupFromName(_EnvironmentSettingsPageGroupName);
			}
		}
		
		static public void AddSettingsPageGroup(string name, SettingsPageCollection group)
		{
			if (groups == null) {
				throw new ObjectDisposedException(typeof(SettingsPageGroups).FullName);
			}
			
			// An empty name is reported as ArgumentNullException, the same as a null one.
			if (name == null || name.Length == 0) {
				throw new ArgumentNullException("name");
			}
			
			if (group == null) {
				throw new ArgumentNullException("group");
			}
			
			// Names are unique: an existing name, including a built-in one, throws
			// ArgumentOutOfRangeException rather than replacing the group.
			if (groups.Contains(name)) {
				throw new ArgumentOutOfRangeException("name");
			}
			
			groups.Add(name, group);
		}
		
		static public SettingsPageCollection SettingsPageGroupFromName(string name)
		{
			if (groups == null) {
				throw new ObjectDisposedException(typeof(SettingsPageGroups).FullName);
			}
			
			if (name == null || name.Length == 0) {
				throw new ArgumentNullException("name");
			}
			
			// The Hashtable indexer yields null for an unknown name, which is turned into
			// ArgumentOutOfRangeException.
			SettingsPageCollection settingsPageCollection = (SettingsPageCollection)groups[name];
			if (settingsPageCollection == null) {
				throw new ArgumentOutOfRangeException("name");
			}
			
			return settingsPageCollection;
		}
	}
}
