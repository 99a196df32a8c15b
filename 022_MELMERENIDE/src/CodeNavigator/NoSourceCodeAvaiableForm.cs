using System;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.Windows.Forms;

namespace MELMEREN.IDE.CodeNavigator
{
	/// <summary>
	/// Tells the user that a location has no source code the IDE can show, when navigation finds
	/// no editor for it.
	/// </summary>
	public class NoSourceCodeAvaiableForm : PersistForm
	{
		private Label lblMessage;
		private Button btnOK;

		public NoSourceCodeAvaiableForm()
		{
			lblMessage = new Label();
			btnOK = new Button();
			SuspendLayout();

			lblMessage.Location = new Point(12, 12);
			lblMessage.Size = new Size(320, 40);
			lblMessage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

			btnOK.DialogResult = DialogResult.OK;
			btnOK.Location = new Point(257, 60);
			btnOK.Size = new Size(75, 23);
			btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			AcceptButton = btnOK;
			CancelButton = btnOK;
			ClientSize = new Size(344, 95);
			Controls.Add(lblMessage);
			Controls.Add(btnOK);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);

			Text = GetString("Text");
			lblMessage.Text = GetString("lblMessage.Text");
			btnOK.Text = GetString("btnOK.Text");
		}

		/// <summary>
		/// Shows the message modally over the application's main form.
		/// </summary>
		public static void Inform()
		{
			using (NoSourceCodeAvaiableForm form = new NoSourceCodeAvaiableForm())
			{
				form.ShowDialog(ApplicationManager.ApplicationMainForm);
			}
		}
	}
}
