/*
 * Hosts one thread view control that fills the panel and stretches with it on resize, and sets the
 * panel's caption from the localization manager whenever localization changes.
 */
using System;
using MELMEREN.Localization;
using MELMEREN.Windows.Forms;

namespace MELMEREN.IDE.Controls
{
	/// <summary>
	/// Den <code>DebuggerThreadControlPanel</code> er en user control
	/// </summary>
	public class DebuggerThreadControlPanel : UserControl
	{
		#region Control Fields

		private DebuggerThreadViewControl debuggerThreadViewControl1;

		#endregion

		#region Constructor

		public DebuggerThreadControlPanel()
		{
			InitializeComponent();
		}

		#endregion

		#region Protected Methods

		protected internal override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged(e);

			// Replaces the fixed caption set in InitializeComponent with the string looked up by
			// this key.
			this.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerThreadControlPanel.Text");
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#endregion

		#region Private Methodss

		/// <summary>
		/// Initialiserer komponenten
		/// </summary>
		private void InitializeComponent()
		{
			this.debuggerThreadViewControl1 = new MELMEREN.IDE.Controls.DebuggerThreadViewControl();
			this.SuspendLayout();
			// 
			// debuggerThreadViewControl1
			// 
			this.debuggerThreadViewControl1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right);
			this.debuggerThreadViewControl1.AutoScrollMargin = new System.Drawing.Size(0, 0);
			this.debuggerThreadViewControl1.Location = new System.Drawing.Point(0, 0);
			this.debuggerThreadViewControl1.Name = "debuggerThreadViewControl1";
			this.debuggerThreadViewControl1.Size = new System.Drawing.Size(592, 280);
			this.debuggerThreadViewControl1.TabIndex = 1;
			// 
			// ThreadForm
			// 
			this.ClientSize = new System.Drawing.Size(592, 280);
			this.Controls.Add(this.debuggerThreadViewControl1);
			this.Name = "ThreadForm";
			this.Text = "Threads";
			this.ResumeLayout(false);
		}

		#endregion
	}
}
