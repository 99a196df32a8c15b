/*
 * Hosts one call-stack control that fills the panel and resizes with it. It looks up the debugger
 * service from the global service manager after the child controls are built. It refreshes its
 * caption from the localization manager whenever the localization changes.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

using MELMEREN.Localization;
using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;
using MELMEREN.IDE.Debugger;

namespace MELMEREN.IDE.Controls
{
	public class DebuggerStackCallControlPanel : MELMEREN.Windows.Forms.UserControl
	{
		private IDebugger debugger;
		private DebuggerStackCallControl debuggerStackCall1;
		public DebuggerStackCallControlPanel()
		{
			InitializeComponent();

			// Connect with services
			debugger = (IDebugger)XServiceManager.Services.GetService(typeof(IDebugger));
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
		}

		private void InitializeComponent()
		{
			this.debuggerStackCall1 = new DebuggerStackCallControl();
			this.SuspendLayout();

			// debuggerStackCall1
			this.debuggerStackCall1.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;
			this.debuggerStackCall1.AutoScroll = true;
			this.debuggerStackCall1.Location = new Point(0, 0);
			this.debuggerStackCall1.Name = "debuggerStackCall1";
			this.debuggerStackCall1.Size = new Size(536, 288);
			this.debuggerStackCall1.TabIndex = 7;
			this.Controls.Add(this.debuggerStackCall1);
			this.Name = "DebuggerStackCallControlPanel";
			this.Size = new Size(536, 288);
			this.ResumeLayout(false);
		}

		protected internal override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged(e);
			// The caption key is this class's full name plus ".Text", the same prefix that
			// GetString puts in front of its keys.
			Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerStackCallControlPanel.Text");
		}

		private string GetString(string value)
		{
			// All keys share the prefix of this class, so "Caption" becomes
			// "MELMEREN.IDE.Controls.DebuggerStackCallControlPanel.Caption".
			return LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerStackCallControlPanel." + value);
		}
	}
}
