/*
 * Shows the threads of a stopped debug session in a list view and lets the user make one of them
 * the debugger's current thread, hide or reveal threads without debug info, and copy thread
 * details to the clipboard. The constructor fetches the debugger and project services and
 * subscribes to their events. A debugger stop marks the table dirty through rebuildTable, and
 * RebuildInternal repopulates it only while that flag is set and the debugger is stopped and not
 * disposed. Start, terminate and current-thread changes only adjust row icons rather than
 * rebuilding. The ShowNonUserThreads filter is read from user settings on load and saved whenever
 * the control becomes hidden.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using MELMEREN.IDE.Debugger;

using MELMEREN.IDE.Services;
using MELMEREN.Localization;
using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;

namespace MELMEREN.IDE.Controls
{
	public class DebuggerThreadViewControl : MELMEREN.Windows.Forms.UserControl
	{
		private MELMEREN.Windows.Forms.SortedListView lvThreads;
		private System.Windows.Forms.ColumnHeader chThreadID;
		private System.Windows.Forms.ColumnHeader chThreadName;
		private System.Windows.Forms.ColumnHeader chThreadCurrentFrameName;
		private System.Windows.Forms.ColumnHeader chThreadPriority;
		private System.ComponentModel.Container components = null;
		
		private System.Windows.Forms.ColumnHeader chIcon;
		
		/// <summary>
		/// Shared by every instance and fetched only once, together with the three image indexes
		/// below, so those indexes always refer to this one service's icon list.
		/// </summary>
		static MELMEREN.IDE.Services.IMenuIconService menuIconService = null;
		
		static int indexCurrentFrame;
		static int indexExecutionPoint;
		/// <summary>
		/// Index looked up under an empty key; assigning it to a row clears that row's
		/// current-thread marker.
		/// </summary>
		static int indexEmpty;
		
		private MELMEREN.IDE.Debugger.IDebugger debugger;
		private MELMEREN.IDE.Services.IProjectService projectService;
		
		public DebuggerThreadViewControl()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
			this.lvThreads.KeyDown += new KeyEventHandler(lvThreads_KeyDown);
			if (!DesignMode)
			{
				// Icon lookups happen only for the first instance created; later instances reuse
				// the static service and indexes.
				if (menuIconService == null) {
					menuIconService = (MELMEREN.IDE.Services.IMenuIconService)XServiceManager.Services.GetService(typeof(MELMEREN.IDE.Services.IMenuIconService));
					indexCurrentFrame      = menuIconService.Icons.GetImageIndex("Debugger.CurrentFrame");
					indexExecutionPoint    = menuIconService.Icons.GetImageIndex("Debugger.ExecutionPoint");
					indexEmpty = menuIconService.Icons.GetImageIndex("");
				}
				this.lvThreads.SmallImageList = menuIconService.Icons.ImageList;
				
				this.debugger = (MELMEREN.IDE.Debugger.IDebugger)XServiceManager.Services.GetService(typeof(MELMEREN.IDE.Debugger.IDebugger));
				if (debugger != null)
				{
					this.debugger.Stopped                += new EventHandler(this.debugger_Stopped);
					this.debugger.Started                  += new EventHandler(this.debugger_Started);
					// Terminated shares the Started handler, so when the session ends every row's
					// icon is cleared in the same way as on a resume.
					this.debugger.Terminated             += new EventHandler(this.debugger_Started);
					this.debugger.CurrentThreadChanged     += new EventHandler(this.debugger_CurrentThreadChanged);
					
					// Brings the view in line with a session that is already stopped or running
					// when the control is created, since no event will report that earlier state.
					if (debugger.IsStopped) {
						this.debugger_Stopped(this, EventArgs.Empty);
					} else {
						this.debugger_Started(this, EventArgs.Empty);
					}
				}
				
				this.projectService = (MELMEREN.IDE.Services.IProjectService)XServiceManager.Services[typeof(MELMEREN.IDE.Services.IProjectService)];
				if (this.projectService != null)
				{
					this.projectService.ProjectChanged += new EventHandler(service_ProjectChanged);
				}
			}
			this.BackColor = Color.White;
		}
		
		protected internal override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged(e);
			
			this.chThreadCurrentFrameName.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerThreadViewControl.CurrentFrameName");
			this.chThreadID.Text               = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerThreadViewControl.ID");
			this.chThreadName.Text             = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerThreadViewControl.ThreadName");
			this.chThreadPriority.Text         = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerThreadViewControl.Priority");
		}
		
		[DefaultValue(typeof(System.Drawing.Color), "White")]
		[Category("Appearance")]
		public override System.Drawing.Color BackColor {
			get {
				return base.BackColor;
			}
			set {
				base.BackColor = value;
			}
		}
		
		/// <summary>
		/// Dirty flag: set by a debugger stop or a change to ShowNonUserThreads, and cleared only
		/// inside RebuildInternal when it actually repopulates; every other call to RebuildInternal
		/// returns at once while it is false.
		/// </summary>
		private bool rebuildTable = false;
		private bool showNonUserThreads = false;
		
		[DefaultValue(false), Category("Appearance")]
		public bool ShowNonUserThreads {
			get {
				return showNonUserThreads;
			}
			set {
				// Only a real change marks the table dirty and rebuilds; assigning the current
				// value does nothing.
				if (value != showNonUserThreads) {
					showNonUserThreads = value;
					this.rebuildTable = true;
					this.RebuildInternal();
				}
			}
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				if (debugger != null)
				{
					// Removing a freshly created delegate works because delegate equality compares
					// target and method, so these lines detach the handlers added in the
					// constructor.
					this.debugger.Stopped                -= new EventHandler(this.debugger_Stopped);
					this.debugger.Terminated             -= new EventHandler(this.debugger_Started);
					this.debugger.Started                -= new EventHandler(this.debugger_Started);
					this.debugger.CurrentThreadChanged     -= new EventHandler(this.debugger_CurrentThreadChanged);
					debugger = null;
				}
				if (this.projectService != null) {
					this.projectService.ProjectChanged -= new EventHandler(this.service_ProjectChanged);
					this.projectService = null;
				}
			}
			base.Dispose( disposing );
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lvThreads = new MELMEREN.Windows.Forms.SortedListView();
			this.chIcon = new System.Windows.Forms.ColumnHeader();
			this.chThreadID = new System.Windows.Forms.ColumnHeader();
			this.chThreadName = new System.Windows.Forms.ColumnHeader();
			this.chThreadCurrentFrameName = new System.Windows.Forms.ColumnHeader();
			this.chThreadPriority = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// lvThreads
			// 
			this.lvThreads.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lvThreads.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.chIcon,
																						this.chThreadID,
																						this.chThreadName,
																						this.chThreadCurrentFrameName,
																						this.chThreadPriority});
			this.lvThreads.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvThreads.FullRowSelect = true;
			this.lvThreads.Location = new System.Drawing.Point(0, 0);
			this.lvThreads.Name = "lvThreads";
			this.lvThreads.Size = new System.Drawing.Size(800, 304);
			this.lvThreads.TabIndex = 0;
			this.lvThreads.View = System.Windows.Forms.View.Details;
			this.lvThreads.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lvThreads_MouseUp);
			this.lvThreads.DoubleClick += new System.EventHandler(this.lvThreads_DoubleClick);
			this.chIcon.Text = "";
			this.chIcon.Width = 26;
			this.chThreadID.Text = "ID";
			this.chThreadName.Text = "Name";
			this.chThreadName.Width = 112;
			this.chThreadCurrentFrameName.Text = "Current Frame";
			this.chThreadCurrentFrameName.Width = 235;
			this.chThreadPriority.Text = "Priority";
			// 
			// DebuggerThreadViewControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lvThreads});
			this.Name = "DebuggerThreadViewControl";
			this.Size = new System.Drawing.Size(800, 304);
			this.ResumeLayout(false);
			
		}
		#endregion
		
		void lvThreads_DoubleClick(object sender, EventArgs e)
		{
			// Acts only while the debugger is stopped: a thread row makes its thread the
			// debugger's current thread, and the placeholder row turns on ShowNonUserThreads,
			// which rebuilds the list with every thread.
			if (this.lvThreads.SelectedItems.Count > 0 && this.debugger.IsStopped)
			{
				if (this.lvThreads.SelectedItems[0] is ThreadListViewItem) {
					MELMEREN.IDE.Debugger.IThread thread = ((ThreadListViewItem)this.lvThreads.SelectedItems[0]).Thread;
					this.debugger.CurrentThread = thread;
				} else if (this.lvThreads.SelectedItems[0] is NonUserThreadListViewItem) {
					this.ShowNonUserThreads = true;
				}
			}
		}
		
		protected override void OnLoad(EventArgs e)
		{
			
			// The saved value goes into the field rather than the property, so loading it triggers
			// no rebuild by itself; the rebuild below runs only if a stop has already left the
			// table dirty.
			MELMEREN.XUtility.XUserSettings.Key key = MELMEREN.XUtility.XUserSettings.OpenKey("MELMEREN.IDE.Controls.DebuggerThreadViewControl");
			this.showNonUserThreads      = key.GetBooleanValue("ShowNonUserThreads", false);
			
			base.OnLoad (e);
			if (rebuildTable && !DesignMode) {
				this.RebuildInternal();
			}
		}
		
		void debugger_Stopped(object sender, EventArgs e)
		{
			this.rebuildTable = true;
			// While the control is hidden the table stays dirty, and the work is deferred until
			// OnVisibleChanged or OnPaint calls RebuildInternal.
			if (base.IsVisibleExtended) {
				this.RebuildInternal();
			}
		}
		
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (!Visible)
			{
				// Persists the filter each time the control is hidden; OnLoad reads it back under
				// the same key and value name.
				XUserSettings.Key key = XUserSettings.OpenKey("MELMEREN.IDE.Controls.DebuggerThreadViewControl");
				key.SetBooleanValue("ShowNonUserThreads", showNonUserThreads);
			}
			
			if (base.IsVisibleExtended) {
				this.RebuildInternal();
			}
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			// Runs on every repaint, but costs little on a clean table because the dirty-flag
			// check returns straight away.
			this.RebuildInternal();
			base.OnPaint (e);
		}
		
		private void service_ProjectChanged(object sender, EventArgs e)
		{
			// Clears the rows without setting rebuildTable, so the list stays empty until the next
			// debugger stop.
			this.lvThreads.Items.Clear();
		}
		
		private void RebuildInternal()
		{
			// Serializes rebuilds that lock on this control, so the check and clearing of
			// rebuildTable and the refill happen as one step.
			lock (this) {
				if (!rebuildTable || debugger == null || !debugger.IsStopped || debugger.IsDisposed) {
					return;
				}
				if (debugger == null)
					return;
				// Cleared before the refill so that later calls see a clean table until another
				// stop or filter change dirties it.
				rebuildTable = false;
				bool hideNonUserThreads = false;
				
				this.lvThreads.SuspendLayout();
				this.lvThreads.Items.Clear();
				foreach (MELMEREN.IDE.Debugger.IThread thread in debugger.CurrentThreads) {
					// Example: three threads, one without debug info, filter off: two thread rows
					// are added, then a single gray placeholder row after the loop.
					if (!showNonUserThreads && !IsUserThread(thread)) {
						hideNonUserThreads = true;
						continue;
					}
					ListViewItem item = CreateThreadListViewItem(thread);
					// The current thread gets the execution-point icon; other rows keep the
					// default image index of -1 and show no icon.
					if (thread == debugger.CurrentThread) {
						item.ImageIndex = indexExecutionPoint;
					}
					this.lvThreads.Items.Add(item);
				}
				if (hideNonUserThreads) {
					this.lvThreads.Items.Add(new NonUserThreadListViewItem());
				}
				this.lvThreads.ResumeLayout();
			}
		}
		
		
		bool IsUserThread(MELMEREN.IDE.Debugger.IThread testThread)
		{
			// A thread counts as a user thread when its stack frames have debug info;
			// ThreadListViewItem uses the same test to gray out rows.
			return testThread.StackFramesHasDebugInfo;
		}
		
		/// <summary>
		/// Virtual factory so a derived control can supply its own row type; RebuildInternal calls
		/// it once for each thread that passes the filter.
		/// </summary>
		protected virtual ThreadListViewItem CreateThreadListViewItem(IThread thread)
		{
			return new ThreadListViewItem(this, thread);
		}
		
		void debugger_CurrentThreadChanged(object sender, EventArgs e)
		{
			// Walks the existing rows instead of rebuilding, so a thread switch only moves the
			// execution-point icon; the placeholder row fails the cast and is skipped.
			for (int i = 0; i < this.lvThreads.Items.Count; i++) {
				ThreadListViewItem item = this.lvThreads.Items[i] as ThreadListViewItem;
				if (item != null) {
					if (item.Thread == debugger.CurrentThread) {
						item.ImageIndex = indexExecutionPoint;
					} else {
						item.ImageIndex = indexEmpty;
					}
				}
			}
		}
		
		void debugger_Started(object sender, EventArgs e)
		{
			// Every row, placeholder included, loses its marker; the rows themselves remain until
			// the next stop rebuilds them.
			for (int i = 0; i < this.lvThreads.Items.Count; i++) {
				ListViewItem item = this.lvThreads.Items[i];
				item.ImageIndex = indexEmpty;
			}
		}
		
		void miCopyAll_Click(object sender, System.EventArgs e)
		{
			try {
				StringBuilder text = new StringBuilder();
				
				// Copies every thread the debugger reports, regardless of filter or selection,
				// each as a line with its ID and name followed by its formatted stack trace.
				foreach (MELMEREN.IDE.Debugger.IThread threadrThread in this.debugger.CurrentThreads) {
					text.Append(Environment.NewLine + LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerExceptionForm.Report.ThreadID",
					                                                       threadrThread.ThreadID, threadrThread.Name) + Environment.NewLine);
					text.Append(threadrThread.FormatStackTrace());
				}
				Clipboard.SetDataObject(new DataObject(DataFormats.Text, text.ToString()));
			}  catch (System.Threading.ThreadAbortException) {
				throw;
			}  catch (System.Threading.ThreadInterruptedException) {
				throw;
			}  catch (MELMEREN.XUtility.XThreadAbortException) {
				throw;
			} catch (Exception ex) {
				HandledExceptionForm.ShowHandledException(ex);
			}
		}
		
		void miCopyName_Click(object sender, System.EventArgs e)
		{
			ListView.SelectedListViewItemCollection items = this.lvThreads.SelectedItems;
			
			if (items == null || items.Count == 0) {
				return;
			}
			
			StringBuilder text = new StringBuilder();
			foreach (ListViewItem item in items) {
				if (text.Length > 0) {
					text.Append(Environment.NewLine);
				}
				// Each selected row becomes one line of its cell texts, each followed by a space;
				// cells "", "12", "Main", "App.Run", "Normal" give " 12 Main App.Run Normal ".
				foreach (ListViewItem.ListViewSubItem subItem in item.SubItems) {
					text.Append(subItem.Text);
					text.Append(" ");
				}
			}
			
			try {
				Clipboard.SetDataObject(new DataObject(DataFormats.Text, text.ToString()));
			}  catch (System.Threading.ThreadAbortException) {
				throw;
			}  catch (System.Threading.ThreadInterruptedException) {
				throw;
			}  catch (MELMEREN.XUtility.XThreadAbortException) {
				throw;
			} catch (Exception ex) {
				HandledExceptionForm.ShowHandledException(ex);
			}
		}
		
		void lvThreads_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Ctrl+C copies the selected rows and Enter behaves like a double-click; the modifier
			// check is an exact match, so Ctrl+Shift+C does not copy.
			if (e.Modifiers == Keys.Control && e.KeyCode == Keys.C) {
				miCopyName_Click(sender, e);
				return;
			}
			if (e.KeyCode == Keys.Return) {
				this.lvThreads_DoubleClick(sender, e);
				return;
			}

		}
		
		void btnShowNonUserThreads_Click(object sender, System.EventArgs e)
		{
			this.ShowNonUserThreads = !this.ShowNonUserThreads;
		}
		
		void lvThreads_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right){
				ContextMenu contextMenu = new ContextMenu();
				using (MELMEREN.Windows.Forms.MenuExtender extender = new MELMEREN.Windows.Forms.MenuExtender())
				{
					extender.ImageList = ((MELMEREN.IDE.Services.IMenuIconService)(MELMEREN.XUtility.XServiceManager.Services[typeof(IMenuIconService)])).Icons.ImageList;
				
					// The switch and copy items are enabled only while a session is running and
					// stopped.
					bool debugStop = debugger.IsDebugging && debugger.IsStopped;
				
					MenuItem mi = new MenuItem(LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerThreadControlPanel.miSwitchToThread.ToolTip"), this.lvThreads_DoubleClick);
					extender.SetExtEnable(mi, true);
					// Switching is offered only when exactly one real thread row is selected and
					// its thread is not already current.
					mi.Enabled = debugStop &&
											  this.lvThreads.SelectedItems.Count == 1 &&
											  this.lvThreads.SelectedItems[0] is ThreadListViewItem &&
											  ((ThreadListViewItem)this.lvThreads.SelectedItems[0]).Thread != debugger.CurrentThread;
					contextMenu.MenuItems.Add(mi);
					contextMenu.MenuItems.Add("-");
					mi = new MenuItem(LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerThreadControlPanel.btnShowNonUserThreads.ToolTip"), this.btnShowNonUserThreads_Click);
					extender.SetExtEnable(mi, true);
					mi.Checked = this.ShowNonUserThreads;
					contextMenu.MenuItems.Add(mi);
					contextMenu.MenuItems.Add("-");
				
					mi = new MenuItem(LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerThreadControlPanel.miCopyName.ToolTip"), this.miCopyName_Click);
					mi.Enabled = debugStop && this.lvThreads.SelectedItems.Count > 0;
					extender.SetExtEnable(mi, true);
					extender.SetImageIndex(mi, ((MELMEREN.IDE.Services.IMenuIconService)(MELMEREN.XUtility.XServiceManager.Services[typeof(IMenuIconService)])).Icons.GetImageIndex("Edit.Copy"));
					contextMenu.MenuItems.Add(mi);
					mi = new MenuItem(LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerThreadControlPanel.miCopyAll.ToolTip"), this.miCopyAll_Click);
					mi.Enabled = debugStop && this.lvThreads.Items.Count > 0;
					extender.SetExtEnable(mi, true);
					contextMenu.MenuItems.Add(mi);
				
					contextMenu.Show(lvThreads, new Point(e.X, e.Y));
				}
			}
		}
		
		
		/// <summary>
		/// Placeholder row standing in for the hidden threads: the item text and the ID cell stay
		/// empty, the localized label sits in the name column, and the text is gray.
		/// </summary>
		public class NonUserThreadListViewItem : ListViewItem
		{
			static string nonUserThread;
			static NonUserThreadListViewItem()
			{
				nonUserThread = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerThreadViewControl.NonUserThreads");
			}
			public NonUserThreadListViewItem()
			{
				this.ForeColor = SystemColors.GrayText;
				this.SubItems.Add(string.Empty);
				this.SubItems.Add(nonUserThread);
			}
		}
		
		/// <summary>
		/// Row for one thread, holding the thread so handlers can map a selected row back to it;
		/// its cells follow the column order icon, ID, name, current frame, priority.
		/// </summary>
		public class ThreadListViewItem : ListViewItem
		{
			MELMEREN.IDE.Debugger.IThread thread;
			DebuggerThreadViewControl debuggerThreadViewControl;
			
			static string threadNoName;
			
			public MELMEREN.IDE.Debugger.IThread Thread {
				get {
					return thread;
				}
			}
			
			public DebuggerThreadViewControl DebuggerThreadViewControl {
				get {
					return debuggerThreadViewControl;
				}
			}
			
			static ThreadListViewItem()
			{
				threadNoName = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerThreadViewControl.ThreadNoName");
			}
			
			public ThreadListViewItem(DebuggerThreadViewControl control, MELMEREN.IDE.Debugger.IThread thread)
			{
				if (thread == null)
					throw new ArgumentNullException("thread");
				if (control == null)
					throw new ArgumentNullException("control");
				this.debuggerThreadViewControl = control;
				this.thread = thread;
				// Threads without debug info are grayed, so they stay distinguishable when the
				// filter shows them.
				if (!thread.StackFramesHasDebugInfo) {
					this.ForeColor = SystemColors.GrayText;
				}
				// The item's own text is never set and sits under the icon column, so the
				// sub-items added here start at the ID column.
				this.SubItems.Add(thread.ThreadID.ToString(System.Globalization.CultureInfo.CurrentUICulture));
				if (thread.Name != null) {
					this.SubItems.Add(thread.Name);
				} else {
					this.SubItems.Add(threadNoName);
				}
				// A thread with no current frame gets an empty cell, which keeps the priority text
				// in its own column.
				if (thread.CurrentStackFrame != null) {
					this.SubItems.Add(thread.CurrentStackFrame.MethodFullName);
				} else {
					this.SubItems.Add(string.Empty);
				}
				this.SubItems.Add(GetPriorityName(thread.Priority));
			}
			
			/// <summary>
			/// Maps each ThreadPriority member to its localized name; any other value throws
			/// ArgumentOutOfRangeException out of the constructor, so that row is never added.
			/// </summary>
			string GetPriorityName(System.Threading.ThreadPriority priority)
			{
				switch (priority) {
					case System.Threading.ThreadPriority.AboveNormal:
						return LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerThreadViewControl.AboveNormal");
					case System.Threading.ThreadPriority.BelowNormal:
						return LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerThreadViewControl.BelowNormal");
					case System.Threading.ThreadPriority.Highest:
						return LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerThreadViewControl.Highest");
					case System.Threading.ThreadPriority.Lowest:
						return LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerThreadViewControl.Lowest");
					case System.Threading.ThreadPriority.Normal:
						return LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerThreadViewControl.Normal");
					default:
						throw new ArgumentOutOfRangeException("priority");
				}
			}
		}
	}
}
