/*
 * Shows the modules the debugged process loads, one row each, in a sorted list view. The
 * constructor resolves the icon, debugger and project services. On the first Starting event it
 * also subscribes to the underlying debugger's module load and unload events. Those events are
 * marshalled to the UI thread with BeginInvoke when the handle exists; otherwise modules are
 * buffered in list until OnHandleCreated adds them. Session start, session end and project changes
 * clear the rows and restart the Order numbering. Ctrl+C copies the selected rows as text.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using SWF = System.Windows.Forms;
using System.IO;
using MELMEREN.IDE;
using MELMEREN.Debugging;
using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;
using MELMEREN.Localization;
using MELMEREN.IDE.Debugger;
using MELMEREN.Parser;
namespace MELMEREN.IDE.Controls {
	/// <summary>
	/// Lists the modules loaded into the debugged process.
	/// </summary>
	public class DebuggerModulesControl : LocalizationUserControl {
		/// <summary>
		/// Signature BeginInvoke uses to run OnLoadModule or OnUnloadModule on the UI thread.
		/// </summary>
		delegate void Module(DebugModule args);

		private System.ComponentModel.Container components;

		/// <summary>
		/// Static, so every instance shares it. The first constructor call outside design mode
		/// resolves it, and ModuleListViewItem reads its ModuleIndex for each row's icon.
		/// </summary>
		static MELMEREN.IDE.Services.IClassBrowserIconService menuIconService;

		private MELMEREN.IDE.Debugger.IDebugger debugger;

		private SortedListView lvModules;
		private SWF.ColumnHeader chName;
		private SWF.ColumnHeader chAddress;
		private SWF.ColumnHeader chPath;
		private SWF.ColumnHeader chVersion;
		private SWF.ColumnHeader chTimestamp;
		private SWF.ColumnHeader chProgram;
		private SWF.ColumnHeader chInformation;
		/// <summary>
		/// Next value for the Order column. It is reset to 1 and incremented by each new
		/// ModuleListViewItem.
		/// </summary>
		private int order;
		private System.Windows.Forms.ColumnHeader chOrder;
		MELMEREN.IDE.Services.IProjectService projectService;
		/// <summary>
		/// Makes the load and unload handlers attach once, although debugger_Starting runs on every
		/// Starting and Terminated event.
		/// </summary>
		bool debuggerAttached = false;

		protected override void OnLocalizationChanged(EventArgs e) {
			base.OnLocalizationChanged (e);
			this.chAddress.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerModulesControl.chAddress.Text");
			this.chInformation.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerModulesControl.chInformation.Text");
			this.chName.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerModulesControl.chName.Text");
			this.chPath.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerModulesControl.chPath.Text");
			this.chProgram.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerModulesControl.chProgram.Text");
			this.chTimestamp.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerModulesControl.chTimestamp.Text");
			this.chVersion.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerModulesControl.chVersion.Text");
			this.chOrder.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerModulesControl.chOrder.Text");
		}

		/// <summary>
		/// Holds modules reported before the window handle existed. OnHandleCreated drains it, and
		/// Dispose sets it to null.
		/// </summary>
		ArrayList list =new ArrayList();
		public DebuggerModulesControl() {
			InitializeComponent();
			
			this.lvModules.KeyDown+=new KeyEventHandler(lvModules_KeyDown);

			if (!DesignMode) {
				if (menuIconService == null) {
                    menuIconService = (MELMEREN.IDE.Services.IClassBrowserIconService)MELMEREN.XUtility.XServiceManager.Services.GetService(typeof(MELMEREN.IDE.Services.IClassBrowserIconService));
				}
				lvModules.SmallImageList = menuIconService.ImageList;

				debugger = (MELMEREN.IDE.Debugger.IDebugger)MELMEREN.XUtility.XServiceManager.Services.GetService(typeof(MELMEREN.IDE.Debugger.IDebugger));
				if (debugger!=null)
				{
					debugger.Starting +=new EventHandler(debugger_Starting);
					// Terminated goes to the same handler, so ending a session also clears the
					// rows and restarts numbering at 1.
					debugger.Terminated +=new EventHandler(debugger_Starting);
				}
				projectService = (MELMEREN.IDE.Services.IProjectService)MELMEREN.XUtility.XServiceManager.Services[typeof(MELMEREN.IDE.Services.IProjectService)];
				if (projectService != null) {
					projectService.ProjectChanged += new EventHandler(service_ProjectChanged);
				}
			}
			
			this.BackColor=Color.White;
		}

		void service_ProjectChanged(object sender, EventArgs e) {
			order = 1;
			this.lvModules.Items.Clear();
			if (list != null) {
				list.Clear();
			}

		}

		void debugger_Starting(object sender, EventArgs e)
		{
            if (debugger != null && !debuggerAttached)
            {
                debuggerAttached = true;
                // Module events come from the implementation object reached through the
                // CorDebugger cast.
                if (((CorDebugger)debugger).CorDebuggerImpl != null)
                {
                    MELMEREN.Debugging.Debugger dbgr = ((CorDebugger)debugger).CorDebuggerImpl;
                    dbgr.LoadModule += new ModuleEventHandler(dbgr_LoadModule);
                    dbgr.UnloadModule += new ModuleEventHandler(dbgr_UnloadModule);
                }
            }
            order = 1;
            this.lvModules.Items.Clear();
            if (list != null)
            {
                list.Clear();
            }
		}

		[Category("Appearance"), DefaultValue(typeof(Color), "White")]
		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				base.BackColor = value;
			}
		}

		protected override void Dispose( bool disposing ) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}

				if (debugger!=null) {
					// Removing a newly created delegate works because delegates compare equal by
					// target and method.
					debugger.Starting -= new EventHandler(debugger_Starting);
					debugger.Terminated -= new EventHandler(debugger_Starting);

                    if (((CorDebugger)debugger).CorDebuggerImpl != null)
					{
                        MELMEREN.Debugging.Debugger dbgr = ((CorDebugger)debugger).CorDebuggerImpl;
						dbgr.LoadModule -= new ModuleEventHandler(dbgr_LoadModule);
						dbgr.UnloadModule -= new ModuleEventHandler(dbgr_UnloadModule);
					}
					debugger = null;
				}
				// The unload handler checks list for null before using it, so late events after
				// disposal skip the buffer.
				if (list!=null) {
					list.Clear();
					list = null;
				}
				if (projectService != null) {
					projectService.ProjectChanged -= new EventHandler(service_ProjectChanged);
					projectService = null;
				}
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
			this.lvModules = new SortedListView();
			this.chName = new System.Windows.Forms.ColumnHeader();
			this.chAddress = new System.Windows.Forms.ColumnHeader();
			this.chPath = new System.Windows.Forms.ColumnHeader();
			this.chVersion = new System.Windows.Forms.ColumnHeader();
			this.chProgram = new System.Windows.Forms.ColumnHeader();
			this.chTimestamp = new System.Windows.Forms.ColumnHeader();
			this.chInformation = new System.Windows.Forms.ColumnHeader();
			this.chOrder = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// lvModules
			// 
			this.lvModules.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.chName,
																						this.chAddress,
																						this.chPath,
																						this.chOrder,
																						this.chVersion,
																						this.chProgram,
																						this.chTimestamp,
																						this.chInformation});
			this.lvModules.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvModules.FullRowSelect = true;
			this.lvModules.Location = new System.Drawing.Point(0, 0);
			this.lvModules.Name = "lvModules";
			this.lvModules.Size = new System.Drawing.Size(464, 224);
			this.lvModules.TabIndex = 0;
			this.lvModules.View = System.Windows.Forms.View.Details;
			// 
			// chName
			// 
			this.chName.Text = "Name";
			this.chName.Width = 120;
			// 
			// chAddress
			// 
			this.chAddress.Text = "Address";
			this.chAddress.Width = 120;
			// 
			// chPath
			// 
			this.chPath.Text = "Path";
			this.chPath.Width = 120;
			// 
			// chVersion
			// 
			this.chVersion.Text = "Version";
			this.chVersion.Width = 120;
			// 
			// chProgram
			// 
			this.chProgram.Text = "Program";
			this.chProgram.Width = 120;
			// 
			// chTimestamp
			// 
			this.chTimestamp.Text = "Timestamp";
			this.chTimestamp.Width = 120;
			// 
			// chInformation
			// 
			this.chInformation.Text = "Information";
			this.chInformation.Width = 120;
			// 
			// chOrder
			// 
			this.chOrder.Text = "Order";
			this.chOrder.Width = 120;
			// 
			// DebuggerModulesControl
			// 
			this.Controls.Add(this.lvModules);
			this.Name = "DebuggerModulesControl";
			this.Size = new System.Drawing.Size(464, 224);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The module may be disposed between the event and this queued call, so it is checked
		/// again here.
		/// </summary>
		void OnLoadModule(DebugModule args) {
			if (args.IsDisposed) {
				return;
			}
			lvModules.Items.Add(new ModuleListViewItem(this, args));
		}
		protected override void OnHandleCreated(EventArgs e) {
			base.OnHandleCreated (e);
			// Replays buffered modules in arrival order, skipping disposed ones. It then empties
			// the buffer so no module is added twice.
			if (list!=null) {
				if (list.Count>0) {
					foreach (DebugModule module in list) {
						if (module.IsDisposed)
						{
							continue;
						}

						OnLoadModule(module);
					}
					list.Clear();
				}
			}
		}
		/// <summary>
		/// Removes the first row whose Module equals args. The loop stops right after removal, so
		/// it never keeps enumerating a collection it has changed.
		/// </summary>
		void OnUnloadModule(DebugModule args)
		{
			foreach (ModuleListViewItem item in lvModules.Items) 
			{
				if (item.Module == args) 
				{
					lvModules.Items.Remove(item);
					break;
				}
			}
		}
		
		private void dbgr_LoadModule(object sender, ModuleEventArgs args)
		{
			if (args.Module.IsDisposed)
			{
				return ;
			}

			// The event can be raised on the debugger's thread, and list view items may only be
			// changed on the UI thread.
			if (this.InvokeRequired) 
			{
				// BeginInvoke queues the call without blocking the debugger thread, but it needs a
				// created, undisposed handle. Without one, the module is buffered instead.
				if (this.IsHandleCreated && !this.IsDisposed) 
				{
					this.BeginInvoke(new Module(OnLoadModule), new object[] {args.Module});
				}
				else 
				{
					list.Add(args.Module);
				}
			} 
			else 
			{
				this.OnLoadModule(args.Module);
			}
		}
		private void dbgr_UnloadModule(object sender, ModuleEventArgs args)
		{
			if (this.InvokeRequired) 
			{
				if (this.IsHandleCreated && !this.IsDisposed) 
				{
					this.BeginInvoke(new Module(OnUnloadModule), new object[] {args.Module});
				}
				else if (list != null) 
				{
					// A module unloaded before the handle exists is dropped from the buffer, so it
					// is never shown.
					list.Remove(args.Module);
				}
			} 
			else 
			{
				this.OnUnloadModule(args.Module);
			}
		}
		/// <summary>
		/// Sub-items are added in column order: Name, Address, Path, Order, Version, Program,
		/// Timestamp, Information.
		/// </summary>
		class ModuleListViewItem : ListViewItem {
			DebugModule module;
			DebuggerModulesControl debuggerModulesControl;
			public DebugModule Module {
				get {
					return module;
				}
			}

			public DebuggerModulesControl DebuggerModulesControl {
				get {
					return debuggerModulesControl;
				}
			}
			public ModuleListViewItem(DebuggerModulesControl control, DebugModule module) {
				if (module == null) {
					throw new ArgumentNullException("module");
				}

				if (control == null) {
					throw new ArgumentNullException("control");
				}
				debuggerModulesControl = control;
				this.module = module;
				ImageIndex = menuIconService.ModuleIndex;
				Text = Path.GetFileName(module.Name);
				// Shows the start as the low 32 bits in 8 hex digits, then BaseAddress + Size. For
				// example, base 0x10000000 with size 0x2000 gives "10000000-10002000".
				uint baseAddress = (uint)(module.BaseAddress & 0xFFFFFFFF);
				SubItems.Add(
					baseAddress.ToString("X8", LocalizationManager.CurrentUICulture) + 
					"-" + 
					(module.BaseAddress + module.Size).ToString("X8", LocalizationManager.CurrentUICulture));
					
				SubItems.Add(module.Name);
				// Takes the current counter and then increments it, so the first row after a reset
				// shows 1.
				SubItems.Add(control.order.ToString(CultureInfo.CurrentUICulture));
				control.order++;
				// Version column is left empty.
				SubItems.Add("");
				// Program column reads "[process id] process name".
				SubItems.Add("[" + module.Debugger.ProcessId.ToString(CultureInfo.CurrentUICulture) + "] " + module.Debugger.ProcessName);
				// Timestamp column is left empty.
				SubItems.Add("");
				if (module.HasDebugInfo) 
					SubItems.Add(LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerModulesControl.SymbolsLoaded"));
				else 
					SubItems.Add(LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerModulesControl.NoSymbolsLoaded"));
			}
		}
		private void lvModules_KeyDown(object sender, KeyEventArgs e) {
			// Modifiers must equal Control exactly, so Ctrl+Shift+C does not copy.
			if (e.Modifiers == Keys.Control) {
				if (e.KeyCode == Keys.C) {
					SWF.ListView.SelectedListViewItemCollection c = lvModules.SelectedItems;
					if (c!=null) {
						if (c.Count>0) {
							StringBuilder sb = new StringBuilder();
							// Each selected row becomes one line of its sub-item texts, each
							// followed by a space. Rows are separated by newlines, with none after
							// the last row.
							foreach (ListViewItem lvi in c) {
								if (sb.Length>0) {
									sb.Append(Environment.NewLine);
								}
								foreach (ListViewItem.ListViewSubItem lvsi in lvi.SubItems) {
									sb.Append(lvsi.Text);
									sb.Append(" ");
								}
							}
							// Clipboard failures are shown in the handled-exception form, while
							// thread abort and interrupt exceptions are rethrown untouched.
							try 
							{
								Clipboard.SetDataObject( new DataObject( DataFormats.Text, sb.ToString() ));
							} 
							catch (System.Threading.ThreadAbortException) 
							{
								throw;
							} 
							catch (System.Threading.ThreadInterruptedException) 
							{
								throw;
							} 
							catch (XThreadAbortException) 
							{
								throw;
							} 
							catch (Exception exc) 
							{
                                MELMEREN.IDE.Controls.HandledExceptionForm.ShowHandledException(exc);
							}
						}
					}
				}
			}
		}
	}
}
