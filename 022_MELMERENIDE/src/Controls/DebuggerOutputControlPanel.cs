/*
 * Shows debugger output in a read-only text editor and lets the user choose which debugger events
 * are logged. Text arrives through the nested writer exposed as OutputWriter. Each write takes the
 * controller and document writer locks, lifts read-only for a moment and appends at the document
 * end. Context-menu toggle actions flip flags in one OutputListenerSettings object, and every
 * change goes through RefreshStates, which saves all flags and updates the check marks. Hard-coded
 * defaults are set first and then replaced by stored values when the property service supplies a
 * settings key.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using MELMEREN.IDE.Debugger;
using MELMEREN.IDE.Services;
using MELMEREN.Localization;
using MELMEREN.TextDocument;
using MELMEREN.XUtility;
using static MELMEREN.XUtility.XUserSettings;
using MELMEREN.Windows.Forms;
using MELMEREN.Windows.Forms.Editor;
using MELMEREN.Windows.Forms.MenuManagement;
using MELMEREN.Windows.Forms.UICommandManagement;

namespace MELMEREN.IDE.Controls
{
	public class DebuggerOutputControlPanel : MELMEREN.Windows.Forms.UserControl, IOutputListener
	{
		private OutputTextWriter textWriter = null;
		
		/// <summary>
		/// Overrides only the string and char writes, so any other base TextWriter overload that
		/// ends in Write(char) appends one character at a time, taking the locks for each one.
		/// </summary>
		private class OutputTextWriter : TextWriter
		{
			/// <summary>
			/// Dispose clears this reference, so a caller still holding OutputWriter afterwards has
			/// its text silently dropped instead of reaching a disposed editor.
			/// </summary>
			internal DebuggerOutputControlPanel windowPanel = null;
			
			public OutputTextWriter(DebuggerOutputControlPanel windowForm)
				: base()
			{
				this.windowPanel = windowForm;
			}
			
			public override Encoding Encoding
			{
				get
				{
					// Text is inserted into the editor as strings, so this encoding is only
					// reported and never used to produce bytes here.
					return Encoding.UTF8;
				}
			}
			
			public override void Write(string value)
			{
				this.Append(value);
			}
			
			public override void Write(char value)
			{
				this.Append(value.ToString(CultureInfo.CurrentUICulture));
			}
			
			public override void WriteLine(string value)
			{
				// The line break is joined to the text before Append, so both go in as one locked
				// edit rather than two.
				this.Append(value + Environment.NewLine);
			}
			
			private void Append(string text)
			{
				// Returns without error once the panel or its editor is disposed, so output sent
				// during or after shutdown is discarded.
				if (windowPanel == null || windowPanel.IsDisposed || windowPanel.tbOutput.IsDisposed)
					return;
				
				// Locks are taken controller first, then document; Clear and FormatOutput use the
				// same order.
				using (windowPanel.tbOutput.Controller.SyncLock.AcquireWriter())
				{
					using (windowPanel.tbOutput.Document.SyncLock.AcquireWriter())
					{
						try
						{
							// The editor is read-only for the user, so the flag is lifted only
							// around the insert, and the finally block restores it even if
							// ProcessText throws.
							windowPanel.tbOutput.ReadOnly = false;
			
							// The caret follows new output only when it already sits at the end.
							// If the user has moved it elsewhere to read or select text, it stays
							// there while output keeps growing below.
							bool isEndOfDocument = windowPanel.tbOutput.Controller.TextCursor.Coordinates == windowPanel.tbOutput.Document.EndCoordinates;
							ProcessTextOptions options = ProcessTextOptions.None;
							if (isEndOfDocument)
								options = ProcessTextOptions.MoveTextCursor;
							// Start and end are the same end position, an empty range, so the text
							// is appended and nothing is replaced.
							windowPanel.tbOutput.Controller.ProcessText(windowPanel.tbOutput.Document.EndCoordinates, windowPanel.tbOutput.Document.EndCoordinates, text, options);
						}
						finally
						{
							windowPanel.tbOutput.ReadOnly = true;
						}
					}
				}
			}
		}
		
		private MELMEREN.Windows.Forms.Editor.TextEditor tbOutput;
		private System.ComponentModel.IContainer components;
		
		/// <summary>
		/// Stays null when no property service is registered; the settings are then neither loaded
		/// nor saved, and only the defaults apply.
		/// </summary>
		private Key rootKey = null;
		
		protected Key RootKey
		{
			get
			{
				return this.rootKey;
			}
		}
		
		private ManualStateAction settingsLogLoadAssemblyAction;
		private ManualStateAction settingsLogLoadDebugDocumentAction;
		private ManualStateAction settingsLogThreadCreatedAction;
		private ManualStateAction settingsLogUnloadAssemblyAction;
		private ManualStateAction settingsLogUnloadModuleAction;
		private ManualStateAction settingsLogThreadExitedAction;
		private ManualStateAction settingsLogMessageAction;
		private ManualStateAction settingsLogLoadModuleAction;
		private ManualStateAction settingsLogExitProcessAction;
		private ManualStateAction settingsLogExceptionUnhandledAction;
		
		private OutputListenerSettings settings = null;
		
		public DebuggerOutputControlPanel()
		{
			InitializeComponent();
			// The actions must exist before the menu templates below, which wrap these same
			// instances; their check state is later set by RefreshStates.
			this.settingsLogLoadAssemblyAction = new ManualStateAction(ActionState.Toggable, this.OnLogLoadAssembly);
			this.settingsLogThreadCreatedAction = new ManualStateAction(ActionState.Toggable, this.OnLogThreadCreated);
			this.settingsLogUnloadAssemblyAction = new ManualStateAction(ActionState.Toggable, this.OnLogUnloadAssembly);
			this.settingsLogUnloadModuleAction = new ManualStateAction(ActionState.Toggable, this.OnLogUnloadModule);
			this.settingsLogThreadExitedAction = new ManualStateAction(ActionState.Toggable, this.OnLogThreadExited);
			this.settingsLogMessageAction = new ManualStateAction(ActionState.Toggable, this.OnLogMessage);
			this.settingsLogLoadModuleAction = new ManualStateAction(ActionState.Toggable, this.OnLogLoadModule);
			this.settingsLogExitProcessAction = new ManualStateAction(ActionState.Toggable, this.OnLogExitProcess);
			this.settingsLogExceptionUnhandledAction = new ManualStateAction(ActionState.Toggable, this.OnLogExceptionUnhandled);
			
			this.tbOutput.CustomContextMenuItems.Add(new MenuTemplateItem[] {
				new MenuTemplateCommand(new LocalizedDefaultUICommand(new MELMEREN.Windows.Forms.LocalizedString("MELMEREN.IDE.Controls.DebuggerOutputControlPanel.LogLoadModule"), this.settingsLogLoadModuleAction)),
				new MenuTemplateCommand(new LocalizedDefaultUICommand(new MELMEREN.Windows.Forms.LocalizedString("MELMEREN.IDE.Controls.DebuggerOutputControlPanel.LogLoadAssembly"), this.settingsLogLoadAssemblyAction)),
				new MenuTemplateCommand(new LocalizedDefaultUICommand(new MELMEREN.Windows.Forms.LocalizedString("MELMEREN.IDE.Controls.DebuggerOutputControlPanel.LogUnloadModule"), this.settingsLogUnloadModuleAction)),
				new MenuTemplateCommand(new LocalizedDefaultUICommand(new MELMEREN.Windows.Forms.LocalizedString("MELMEREN.IDE.Controls.DebuggerOutputControlPanel.LogUnloadAssembly"), this.settingsLogUnloadAssemblyAction)),
				new MenuTemplateCommand(new LocalizedDefaultUICommand(new MELMEREN.Windows.Forms.LocalizedString("MELMEREN.IDE.Controls.DebuggerOutputControlPanel.LogThreadCreated"), this.settingsLogThreadCreatedAction)),
				new MenuTemplateCommand(new LocalizedDefaultUICommand(new MELMEREN.Windows.Forms.LocalizedString("MELMEREN.IDE.Controls.DebuggerOutputControlPanel.LogThreadExited"), this.settingsLogThreadExitedAction)),
				new MenuTemplateCommand(new LocalizedDefaultUICommand(new MELMEREN.Windows.Forms.LocalizedString("MELMEREN.IDE.Controls.DebuggerOutputControlPanel.LogMessage"), this.settingsLogMessageAction)),
				new MenuTemplateCommand(new LocalizedDefaultUICommand(new MELMEREN.Windows.Forms.LocalizedString("MELMEREN.IDE.Controls.DebuggerOutputControlPanel.LogExitProcess"), this.settingsLogExitProcessAction)),
				new MenuTemplateCommand(new LocalizedDefaultUICommand(new MELMEREN.Windows.Forms.LocalizedString("MELMEREN.IDE.Controls.DebuggerOutputControlPanel.LogExceptionUnhandled"), this.settingsLogExceptionUnhandledAction))
			});
			
			// Loading an empty string gives the writer a valid end position to append to before
			// any output arrives.
			this.tbOutput.Document = new Document();
			this.tbOutput.Document.Load(string.Empty);
			this.textWriter = new OutputTextWriter(this);
			this.settings = new OutputListenerSettings();
			
			IPropertyService propertyService = (IPropertyService)XServiceManager.Services.GetService(typeof(IPropertyService));
			if (propertyService != null)
			{
				this.rootKey = propertyService.RootKey.OpenSubKey("Debugger.OutputControlPanel");
			}
			
			// These values are the fallbacks used when loading. Thread exit, messages, process
			// exit and unhandled exceptions start on; the rest start off.
			this.settings.LogLoadAssembly = false;
			this.settings.LogLoadDebugDocument = false;
			this.settings.LogThreadCreated = false;
			this.settings.LogUnloadAssembly = false;
			this.settings.LogUnloadModule = false;
			this.settings.LogThreadExited = true;
			this.settings.LogMessage = true;
			this.settings.LogLoadModule = false;
			this.settings.LogExitProcess = true;
			this.settings.LogExceptionUnhandled = true;
			
			// Must run after the defaults above, because each stored lookup falls back to the
			// current flag. It ends in RefreshStates, which writes every flag back, so the first
			// run stores the defaults.
			this.OnLoadDefaultSettings();
			this.OnLocalizationChanged(EventArgs.Empty);
		}
		
		/// <summary>
		/// Each toggle handler inverts one flag and calls RefreshStates, which saves all flags and
		/// re-checks every menu item, not only the one clicked.
		/// </summary>
		private void OnLogLoadAssembly()
		{
			this.settings.LogLoadAssembly = !this.settings.LogLoadAssembly;
			this.RefreshStates();
		}
		
		private void OnLogThreadCreated()
		{
			this.settings.LogThreadCreated = !this.settings.LogThreadCreated;
			this.RefreshStates();
		}
		
		private void OnLogUnloadAssembly()
		{
			this.settings.LogUnloadAssembly = !this.settings.LogUnloadAssembly;
			this.RefreshStates();
		}
		
		private void OnLogUnloadModule()
		{
			this.settings.LogUnloadModule = !this.settings.LogUnloadModule;
			this.RefreshStates();
		}
		
		private void OnLogThreadExited()
		{
			this.settings.LogThreadExited = !this.settings.LogThreadExited;
			this.RefreshStates();
		}
		
		private void OnLogMessage()
		{
			this.settings.LogMessage = !this.settings.LogMessage;
			this.RefreshStates();
		}
		
		private void OnLogExitProcess()
		{
			this.settings.LogExitProcess = !this.settings.LogExitProcess;
			this.RefreshStates();
		}
		
		private void OnLogLoadModule()
		{
			this.settings.LogLoadModule = !this.settings.LogLoadModule;
			this.RefreshStates();
		}
		
		private void OnLogExceptionUnhandled()
		{
			this.settings.LogExceptionUnhandled = !this.settings.LogExceptionUnhandled;
			this.RefreshStates();
		}
		
		/// <summary>
		/// Only stored keys change a flag. For example, with no "LogMessage" entry the flag keeps
		/// its default of true. The method then refreshes even when the key is null, so the menu
		/// check marks always match the flags.
		/// </summary>
		protected virtual void OnLoadDefaultSettings()
		{
			if (this.rootKey != null)
			{
				this.settings.LogLoadAssembly = this.rootKey.GetBooleanValue("LogLoadAssembly", this.settings.LogLoadAssembly);
				this.settings.LogThreadCreated = this.rootKey.GetBooleanValue("LogThreadCreated", this.settings.LogThreadCreated);
				this.settings.LogUnloadAssembly = this.rootKey.GetBooleanValue("LogUnloadAssembly", this.settings.LogUnloadAssembly);
				this.settings.LogUnloadModule = this.rootKey.GetBooleanValue("LogUnloadModule", this.settings.LogUnloadModule);
				this.settings.LogThreadExited = this.rootKey.GetBooleanValue("LogThreadExited", this.settings.LogThreadExited);
				this.settings.LogMessage = this.rootKey.GetBooleanValue("LogMessage", this.settings.LogMessage);
				this.settings.LogLoadModule = this.rootKey.GetBooleanValue("LogLoadModule", this.settings.LogLoadModule);
				this.settings.LogExitProcess = this.rootKey.GetBooleanValue("LogExitProcess", this.settings.LogExitProcess);
				this.settings.LogExceptionUnhandled = this.rootKey.GetBooleanValue("LogExceptionUnhandled", this.settings.LogExceptionUnhandled);
			}
			this.RefreshStates();
		}
		
		/// <summary>
		/// Saving comes first, then each action is set to Toggable and Enabled, with Checked added
		/// only when its flag is true.
		/// </summary>
		private void RefreshStates()
		{
			this.OnSaveDefaultSettings();
			
			(this.settingsLogLoadAssemblyAction).State = ActionState.Toggable | ActionState.Enabled | (this.settings.LogLoadAssembly ? ActionState.Checked : ActionState.None);
			(this.settingsLogThreadCreatedAction).State = ActionState.Toggable | ActionState.Enabled | (this.settings.LogThreadCreated ? ActionState.Checked : ActionState.None);
			(this.settingsLogUnloadAssemblyAction).State = ActionState.Toggable | ActionState.Enabled | (this.settings.LogUnloadAssembly ? ActionState.Checked : ActionState.None);
			(this.settingsLogUnloadModuleAction).State = ActionState.Toggable | ActionState.Enabled | (this.settings.LogUnloadModule ? ActionState.Checked : ActionState.None);
			(this.settingsLogThreadExitedAction).State = ActionState.Toggable | ActionState.Enabled | (this.settings.LogThreadExited ? ActionState.Checked : ActionState.None);
			(this.settingsLogMessageAction).State = ActionState.Toggable | ActionState.Enabled | (this.settings.LogMessage ? ActionState.Checked : ActionState.None);
			(this.settingsLogLoadModuleAction).State = ActionState.Toggable | ActionState.Enabled | (this.settings.LogLoadModule ? ActionState.Checked : ActionState.None);
			(this.settingsLogExitProcessAction).State = ActionState.Toggable | ActionState.Enabled | (this.settings.LogExitProcess ? ActionState.Checked : ActionState.None);
			(this.settingsLogExceptionUnhandledAction).State = ActionState.Toggable | ActionState.Enabled | (this.settings.LogExceptionUnhandled ? ActionState.Checked : ActionState.None);
		}
		
		/// <summary>
		/// Writes all nine flags on every call, including unchanged ones; the virtual hook lets a
		/// subclass store them elsewhere.
		/// </summary>
		protected virtual void OnSaveDefaultSettings()
		{
			if (this.rootKey != null)
			{
				this.rootKey.SetBooleanValue("LogLoadAssembly", this.settings.LogLoadAssembly);
				this.rootKey.SetBooleanValue("LogThreadCreated", this.settings.LogThreadCreated);
				this.rootKey.SetBooleanValue("LogUnloadAssembly", this.settings.LogUnloadAssembly);
				this.rootKey.SetBooleanValue("LogUnloadModule", this.settings.LogUnloadModule);
				this.rootKey.SetBooleanValue("LogThreadExited", this.settings.LogThreadExited);
				this.rootKey.SetBooleanValue("LogMessage", this.settings.LogMessage);
				this.rootKey.SetBooleanValue("LogLoadModule", this.settings.LogLoadModule);
				this.rootKey.SetBooleanValue("LogExitProcess", this.settings.LogExitProcess);
				this.rootKey.SetBooleanValue("LogExceptionUnhandled", this.settings.LogExceptionUnhandled);
			}
		}
		
		/// <summary>
		/// Returns the raw document text without any formatting. It holds reader locks on the
		/// controller, the document and the text, in that order, so a concurrent Append cannot
		/// change the contents mid-read.
		/// </summary>
		public string FormatOutput()
		{
			using (tbOutput.Controller.SyncLock.AcquireReader())
			{
				using (this.tbOutput.Document.SyncLock.AcquireReader())
				{
					using (this.tbOutput.Document.Text.SyncLock.AcquireReader())
					{
						return this.tbOutput.Document.Text.Contents;
					}
				}
			}
		}
		
		/// <summary>
		/// Replaces the document contents with an empty string under the same writer locks, in the
		/// same order, as Append.
		/// </summary>
		public void Clear()
		{
			using (this.tbOutput.Controller.SyncLock.AcquireWriter())
			{
				using (this.tbOutput.Document.SyncLock.AcquireWriter())
				{
					this.tbOutput.Document.Load(string.Empty);
				}
			}
		}
		
		/// <summary>
		/// Also called from the constructor, so the panel title is set before the panel is first
		/// shown and updated on each language change.
		/// </summary>
		protected internal override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged(e);
			this.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerOutputControlPanel.Text");
		}
		
		protected override void Dispose(bool disposing)
		{
			// The writer is detached before the editor is disposed, so any write reaching Append
			// from now on hits the null check and returns.
			if (disposing)
			{
				this.settings = null;
				
				if (this.textWriter != null)
				{
					this.textWriter.windowPanel = null;
					this.textWriter = null;
				}
				
				if (this.tbOutput != null)
				{
					this.tbOutput.Dispose();
					this.tbOutput = null;
				}
				if (this.components != null)
				{
					this.components.Dispose();
				}
				// After disposal the key is dropped, so the settings can no longer be saved.
				this.rootKey = null;
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// The editor fills the panel, uses a fixed-width font and starts read-only; the writer and
		/// Clear are the paths that change its text.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tbOutput = new MELMEREN.Windows.Forms.Editor.TextEditor();
			this.SuspendLayout();
			this.tbOutput.AutoHideScrollBars = true;
			this.tbOutput.AutoScroll = true;
			this.tbOutput.BackColor = System.Drawing.Color.White;
			this.tbOutput.BorderStyle = MELMEREN.Windows.Forms.BorderStyle.None;
			this.tbOutput.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbOutput.Font = MELMEREN.XUtility.XFontUtility.CreateFont("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 238);
			this.tbOutput.GutterSeparatorSpace = 10;
			this.tbOutput.Location = new System.Drawing.Point(0, 0);
			this.tbOutput.Name = "tbOutput";
			this.tbOutput.ReadOnly = true;
			this.tbOutput.ShowCaret = true;
			this.tbOutput.Size = new System.Drawing.Size(536, 278);
			this.tbOutput.TabIndex = 2;
			this.Controls.Add(this.tbOutput);
			this.Name = "DebuggerOutputControlPanel";
			this.Size = new System.Drawing.Size(536, 278);
			this.ResumeLayout(false);
		}
		
		/// <summary>
		/// Returns the live settings object that the menu toggles change, so readers see toggles at
		/// once. It is null after disposal.
		/// </summary>
		public OutputListenerSettings Settings
		{
			get { return this.settings; }
		}
		
		/// <summary>
		/// Exposes the nested writer; it returns null after Dispose, while copies taken earlier
		/// only discard text.
		/// </summary>
		public TextWriter OutputWriter
		{
			get { return this.textWriter; }
		}
	}
}
