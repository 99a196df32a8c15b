/*
 * Shows the IDE options as a settings tree holding the pages from the shared environment group. OK
 * commits every page's values, and the button's DialogResult then closes the dialog. Because the
 * pages are shared, the dialog detaches them in Dispose rather than letting them be disposed with
 * its own controls.
 */
namespace MELMEREN.IDE.Controls
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using MELMEREN.Localization;
	using MELMEREN.Windows.Forms;

	/// <summary>
	/// The IDE's options: the pages the editors put into
	/// <see cref="SettingsPageGroups.EnvironmentSettingsPageGroup"/>, in a settings tree. OK commits
	/// the changed pages. The pages belong to the group and outlive the dialog.
	/// </summary>
	[PersistFormKey("MELMEREN.IDE.Controls.EnvironmentOptionsForm")]
	public class EnvironmentOptionsForm : PersistForm
	{
		private SettingsControl settingsControl;
		private Button btnOK;
		private Button btnCancel;

		public EnvironmentOptionsForm()
		{
			InitializeComponent();
			// The same page instances are reused on every open, so edits left uncommitted by
			// Cancel may still be shown in them next time.
			foreach (SettingsPageControl page in SettingsPageGroups.EnvironmentSettingsPageGroup)
			{
				settingsControl.SettingsPageCollection.Add(page);
			}
		}

		private void InitializeComponent()
		{
			this.settingsControl = new SettingsControl();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();
			// 
			// settingsControl
			// 
			this.settingsControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.settingsControl.Location = new Point(8, 8);
			this.settingsControl.Size = new Size(616, 392);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.FlatStyle = FlatStyle.System;
			this.btnOK.Location = new Point(456, 408);
			this.btnOK.Size = new Size(80, 23);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new EventHandler(btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.FlatStyle = FlatStyle.System;
			this.btnCancel.Location = new Point(544, 408);
			this.btnCancel.Size = new Size(80, 23);
			this.btnCancel.Text = "Cancel";
			// 
			// EnvironmentOptionsForm
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(632, 440);
			this.Controls.Add(this.settingsControl);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.MinimizeBox = false;
			this.Name = "EnvironmentOptionsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Options";
			this.ResumeLayout(false);
		}

		private string GetString(string name)
		{
			return LocalizationManager.GetString("MELMEREN.IDE.Controls.EnvironmentOptionsForm." + name);
		}

		protected override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged(e);
			this.Text = GetString("Text");
			btnOK.Text = GetString("btnOK.Text");
			btnCancel.Text = GetString("btnCancel.Text");
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// Runs before the form closes with the OK result set on the button.
			settingsControl.CommitValues();
		}

		/// <summary>
		/// The pages leave the dialog's tree before it is disposed, so they stay usable.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Cleared before emptying the collection, so no page is still shown when the pages
				// leave it.
				settingsControl.CurrentPage = null;
				settingsControl.SettingsPageCollection.Clear();
			}
			base.Dispose(disposing);
		}
	}
}
