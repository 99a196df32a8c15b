/*
 * Shows, in a sortable list view, the debug documents the attached debugger reports as loaded, and
 * removes rows when their module unloads. On the first Starting event it hooks the underlying
 * debugger's LoadDebugDocument and UnloadModule events. Events that arrive off the UI thread are
 * marshalled with BeginInvoke once a window handle exists; before that, documents are buffered in
 * list and added in OnHandleCreated. Starting, Terminated and project changes clear both the rows
 * and the buffer. Ctrl+C copies the selected rows as text.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;
using MELMEREN.Debugging;
using MELMEREN.Localization;
using MELMEREN.Tools.Utility;
using MELMEREN.IDE.Debugger;
using MELMEREN.IDE.Services;

namespace MELMEREN.IDE.Controls
{
	/// <summary>
	/// Summary description for DebuggerRunningDocumentsControl.
	/// </summary>
	public class DebuggerRunningDocumentsControl : LocalizationUserControl
	{
		/// <summary>
		/// Column header texts are fetched again from the localization manager on each language
		/// change; the designer strings are only defaults.
		/// </summary>
		protected override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged (e);
			
			chLanguage.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerRunningDocumentsControl.chLanguage.Text");
			chProcess.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerRunningDocumentsControl.chProcess.Text");
			chURL.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerRunningDocumentsControl.chURL.Text");
			chModuleName.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerRunningDocumentsControl.chModuleName.Text");
			chModulePath.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerRunningDocumentsControl.chModulePath.Text");
			chName.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerRunningDocumentsControl.chName.Text");
		}

		/// <summary>
		/// Row for one document. The sub-item order matches the column order set in
		/// InitializeComponent: file name of the URL, URL, module file name, module path, "[pid]
		/// process name", and an empty language cell.
		/// </summary>
		private class RunningDocumentListViewItem : ListViewItem
		{
			private DebugDocument document;

			private DebuggerRunningDocumentsControl debuggerRunningDocumentsControl;
			
			public DebugDocument Document
			{
				get
				{
					return document;
				}
			}

			public DebuggerRunningDocumentsControl DebuggerRunningDocumentsControl
			{
				get
				{
					return debuggerRunningDocumentsControl;
				}
			}

			public RunningDocumentListViewItem 
				(DebuggerRunningDocumentsControl control, DebugDocument document)
			{
				if (document == null)
					throw new ArgumentNullException("document");

				if (control == null)
					throw new ArgumentNullException("control");

				this.debuggerRunningDocumentsControl = control;
				this.document = document;

				// Reads the static icon service, which the control's constructor looks up outside
				// design mode.
				this.ImageIndex = menuIconService.FileIndex;
				this.Text = Path.GetFileName (document.URL);
				this.SubItems.Add (document.URL);
				this.SubItems.Add (Path.GetFileName (document.Module.Name));
				this.SubItems.Add (document.Module.Name);
				this.SubItems.Add ("[" + document.Module.Debugger.ProcessId.ToString
					(System.Globalization.CultureInfo.CurrentUICulture) + "] " + 
					document.Module.Debugger.ProcessName);
				this.SubItems.Add (string.Empty);
			}

			static RunningDocumentListViewItem()
			{
			}
		}
		
		/// <summary>
		/// Delegate types used with BeginInvoke to run OnLoadDebugDocument and OnUnloadModule on
		/// the UI thread.
		/// </summary>
		private delegate void Document (DebugDocument args);
		private delegate void Module (DebugModule args);
		
		private System.ComponentModel.Container components;
		private ColumnHeader chName;
		private ColumnHeader chModuleName;
		private ColumnHeader chModulePath;
		
		/// <summary>
		/// Buffer for documents that arrive before the handle exists; set to null on Dispose, which
		/// is why every user checks for null.
		/// </summary>
		private ArrayList list = new ArrayList();

		/// <summary>
		/// Shared by all instances and looked up only once.
		/// </summary>
		private static IClassBrowserIconService menuIconService;

		private IDebugger debugger;
		private SortedListView lvRunningDocuments;
		private ColumnHeader chProcess;
		private ColumnHeader chLanguage;
		private ColumnHeader chURL;
		
		private IProjectService projectService;

		/// <summary>
		/// Makes sure the inner debugger events are hooked only once per control.
		/// </summary>
		private bool debuggerAttached;

		public DebuggerRunningDocumentsControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			lvRunningDocuments.KeyDown += new KeyEventHandler(lvRunningDocuments_KeyDown);
			if (DesignMode == false)
			{
				if (menuIconService == null)
					menuIconService = (IClassBrowserIconService)
						XServiceManager.Services.GetService(typeof(IClassBrowserIconService));

				// The service result is used without a null check, so the icon service has to be
				// registered.
				lvRunningDocuments.SmallImageList = menuIconService.ImageList;

				this.debugger = (IDebugger)
					XServiceManager.Services.GetService(typeof(IDebugger));

				if (debugger != null)
				{
					debugger.Starting += new EventHandler (debugger_Starting);
					// Terminated goes to the same handler, so both the start and the end of a
					// session clear the view.
					debugger.Terminated += new EventHandler (debugger_Starting);
				}

				projectService = (IProjectService) XServiceManager.Services[typeof(IProjectService)];
				if (projectService != null)
				{
					projectService.ProjectChanged +=
						new EventHandler(service_ProjectChanged);
				}
			}
			
			BackColor = Color.White;
		}
		
		private void service_ProjectChanged (object sender, EventArgs e)
		{
			lvRunningDocuments.Items.Clear();
			if (list != null)
				list.Clear();
		}

		private void debugger_Starting(object sender, EventArgs e)
		{
			if (debugger != null && !debuggerAttached)
			{
				debuggerAttached = true;
				
				// The debugger service is cast to CorDebugger; any other implementation throws
				// InvalidCastException here.
				if (((CorDebugger)debugger).CorDebuggerImpl != null)
				{
					MELMEREN.Debugging.Debugger dbgr = ((CorDebugger)debugger).CorDebuggerImpl;
					dbgr.LoadDebugDocument += new LoadDebugDocumentEventHandler(dbgr_LoadDebugDocument);
					dbgr.UnloadModule += new ModuleEventHandler(dbgr_UnloadModule);
				}
				
			}
			
			// Runs on every Starting and Terminated, not just the first, so each session starts
			// with an empty view.
			lvRunningDocuments.Items.Clear();
			if (list != null)
				list.Clear();
		}

		/// <summary>
		/// DefaultValue matches the White assigned in the constructor, so the designer does not
		/// serialize the colour.
		/// </summary>
		[DefaultValue (typeof (Color), "White")]
		[Category ("Appearance")]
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

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				
				// Both the service events and the inner debugger events are unhooked, so no
				// callback reaches a disposed control.
				if (debugger != null)
				{
					debugger.Starting -= new EventHandler (debugger_Starting);
					debugger.Terminated -= new EventHandler (debugger_Starting);

					if (((CorDebugger)debugger).CorDebuggerImpl != null)
					{
						MELMEREN.Debugging.Debugger dbgr = ((CorDebugger)debugger).CorDebuggerImpl;
						dbgr.LoadDebugDocument -= new LoadDebugDocumentEventHandler(dbgr_LoadDebugDocument);
						dbgr.UnloadModule -= new ModuleEventHandler(dbgr_UnloadModule);
					}
					debugger = null;
				}
				
				if (list != null)
				{
					list.Clear();
					list = null;
				}
				
				if (projectService != null)
				{
					projectService.ProjectChanged -=
						new EventHandler(service_ProjectChanged);
					projectService = null;
				}
			}
			
			base.Dispose (disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lvRunningDocuments = new SortedListView();
			this.chURL = new ColumnHeader();
			this.chProcess = new ColumnHeader();
			this.chLanguage = new ColumnHeader();
			this.chName = new ColumnHeader();
			this.chModuleName = new ColumnHeader();
			this.chModulePath = new ColumnHeader();
			this.SuspendLayout();
			// 
			// lvRunningDocuments
			// 
			this.lvRunningDocuments.Columns.AddRange(new ColumnHeader[]{this.chName, this.chURL, this.chModuleName, this.chModulePath, this.chProcess, this.chLanguage});
			this.lvRunningDocuments.Dock = DockStyle.Fill;
			this.lvRunningDocuments.FullRowSelect = true;
			this.lvRunningDocuments.Location = new Point(0, 0);
			this.lvRunningDocuments.Name = "lvRunningDocuments";
			this.lvRunningDocuments.Size = new System.Drawing.Size(464, 224);
			this.lvRunningDocuments.TabIndex = 0;
			this.lvRunningDocuments.View = View.Details;
			// 
			// chURL
			// 
			this.chURL.Text = "URL";
			this.chURL.Width = 120;
			// 
			// chProcess
			// 
			this.chProcess.Text = "Process";
			this.chProcess.Width = 120;
			// 
			// chLanguage
			// 
			this.chLanguage.Text = "Language";
			this.chLanguage.Width = 120;
			// 
			// chName
			// 
			this.chName.Text = "Name";
			this.chName.Width = 120;
			// 
			// chModuleName
			// 
			this.chModuleName.Text = "Module Name";
			this.chModuleName.Width = 120;
			// 
			// chModulePath
			// 
			this.chModulePath.Text = "Module Path";
			this.chModulePath.Width = 120;
			// 
			// DebuggerRunningDocumentsControl
			// 
			this.Controls.Add(this.lvRunningDocuments);
			this.Name = "DebuggerRunningDocumentsControl";
			this.Size = new System.Drawing.Size(464, 224);
			this.ResumeLayout (false);
		}
		#endregion

		
		/// <summary>
		/// The document may have been disposed between queueing and running, so it is checked again
		/// here.
		/// </summary>
		private void OnLoadDebugDocument (DebugDocument args)
		{
			if (!args.IsDisposed)
				lvRunningDocuments.Items.Add (new RunningDocumentListViewItem (this, args));
		}

		/// <summary>
		/// BeginInvoke needs a handle, so documents buffered until now are added once it exists and
		/// the buffer is then emptied.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated (e);
			
			if (list != null)
			{
				foreach (DebugDocument args in list)
					if (!args.IsDisposed)
						OnLoadDebugDocument (args);
				list.Clear();
			}
		}
		
		private void OnUnloadModule (DebugModule args)
		{
			// n advances only when nothing was removed, because RemoveAt shifts later rows down.
			// Example: rows a(m), b(m), c with module m; a is removed at 0, b moves to 0 and is
			// removed, c is kept.
			for (int n=0; n<lvRunningDocuments.Items.Count; )
			{
				RunningDocumentListViewItem item = lvRunningDocuments.Items [n] as RunningDocumentListViewItem;
					
				if (!item.Document.IsDisposed && item.Document.Module == args)
				{
					lvRunningDocuments.Items.RemoveAt (n);
				}
				else
					n++;
			}			
		}
		
		private void dbgr_LoadDebugDocument(object sender, LoadDebugDocumentEventArgs args)
		{
			// Three paths: marshal to the UI thread, buffer while no handle exists, or handle
			// directly on the UI thread.
			if (this.InvokeRequired)
			{
				if (IsHandleCreated && !IsDisposed)
				{
					Document handler = new Document (OnLoadDebugDocument);
					// BeginInvoke is asynchronous, so the debugger thread does not wait for the
					// list view update.
					BeginInvoke (handler, new object[] {args.Doc});
				}
				else if (list != null)
				{
					list.Add (args.Doc);
				}
			}
			else
			{
				OnLoadDebugDocument (args.Doc);				
			}
		}

		private void dbgr_UnloadModule(object sender, ModuleEventArgs args)
		{
			if (this.InvokeRequired)
			{
				if (IsHandleCreated && !IsDisposed)
				{
					Module handler = new Module (OnUnloadModule);
					BeginInvoke (handler, new object[] {args.Module});
				}
				else if (list != null)
				{
					// Same in-place removal as OnUnloadModule, applied to the buffered documents
					// instead of the rows.
					for (int n=0; n<list.Count; )
					{
						DebugDocument doc = list [n] as DebugDocument;
							
						if (!doc.IsDisposed && doc.Module == args.Module)
						{
							list.RemoveAt (n);
						}
						else
							n++;
					}
				}
			}
			else
			{
				OnUnloadModule (args.Module);
			}
		}

		private void lvRunningDocuments_KeyDown(object sender, KeyEventArgs e)
		{
			// Modifiers must equal Control exactly, so Ctrl+Shift+C is not handled.
			if (e.Modifiers == Keys.Control && e.KeyCode == Keys.C)
			{
				ListView.SelectedListViewItemCollection c = lvRunningDocuments.SelectedItems;

				if (c != null && c.Count > 0)
				{
					StringBuilder stringBuilder = new StringBuilder();
					foreach (ListViewItem item in c)
					{
						// Rows are separated by newlines and every sub-item is followed by a
						// space, so each line ends in a space, e.g. "a.cs C:\a.cs m.dll C:\m.dll
						// [12] p  ".
						if (stringBuilder.Length > 0)
							stringBuilder.Append (Environment.NewLine);

						foreach (ListViewItem.ListViewSubItem subItem in item.SubItems)
						{
							stringBuilder.Append (subItem.Text);
							stringBuilder.Append (" ");
						}
					}

					// Clipboard failures are shown to the user, while the thread abort and
					// interrupt exceptions are rethrown so the general catch does not swallow
					// them.
					try
					{
						Clipboard.SetDataObject(new DataObject(DataFormats.Text, stringBuilder.ToString()));
					}
					catch (ThreadAbortException)
					{
						throw;
					}
					catch (ThreadInterruptedException)
					{
						throw;
					}
					catch (XThreadAbortException)
					{
						throw;
					}
					catch(Exception exception)
					{
						HandledExceptionForm.ShowHandledException(exception);
					}
				}
			}
		}
	}
}
