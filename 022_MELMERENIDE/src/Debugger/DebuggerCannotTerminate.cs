/*
 * Builds a fixed-size modal prompt in code: a message label above OK and Cancel, whose
 * DialogResult values report the user's choice to the caller. Layout runs between SuspendLayout
 * and ResumeLayout. Unlike the other dialogs, all texts are set once through GetString at the end
 * of the constructor, not in a localization handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.Windows.Forms;

namespace MELMEREN.IDE.Debugger
{
	/// <summary>
	/// Tells the user that the debugger cannot stop the debuggee and asks whether to kill its
	/// process: OK kills it, Cancel leaves it running.
	/// </summary>
	public class DebuggerCannotTerminate : PersistForm
	{
		private Label lblMessage;
		private Button btnOK;
		private Button btnCancel;

		public DebuggerCannotTerminate()
		{
			lblMessage = new Label();
			btnOK = new Button();
			btnCancel = new Button();
			SuspendLayout();

			lblMessage.Location = new Point(12, 12);
			lblMessage.Size = new Size(320, 40);
			// Anchored to both sides, so the label would widen with the form if the fixed border
			// allowed resizing.
			lblMessage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

			btnOK.DialogResult = DialogResult.OK;
			btnOK.Location = new Point(176, 60);
			btnOK.Size = new Size(75, 23);
			btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(257, 60);
			btnCancel.Size = new Size(75, 23);
			btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			AcceptButton = btnOK;
			CancelButton = btnCancel;
			ClientSize = new Size(344, 95);
			Controls.Add(lblMessage);
			Controls.Add(btnOK);
			Controls.Add(btnCancel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);

			// Set after layout resumes; these texts are not refreshed if the language changes
			// while the dialog is open.
			Text = GetString("Text");
			lblMessage.Text = GetString("lblMessage.Text");
			btnOK.Text = GetString("btnOK.Text");
			btnCancel.Text = GetString("btnCancel.Text");
		}
	}
}
