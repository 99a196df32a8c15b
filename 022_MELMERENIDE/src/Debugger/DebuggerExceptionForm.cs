using System;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.Windows.Forms;

namespace MELMEREN.IDE.Debugger
{
	/// <summary>
	/// Tells the user that the debuggee threw an exception it does not handle, with its name,
	/// message and details (the value and stack trace), and asks how to go on: Continue answers
	/// Retry, Break answers Ignore and Stop answers Abort.
	/// </summary>
	public class DebuggerExceptionForm : PersistForm
	{
		private Label lblExceptionName;
		private Label lblMessage;
		private TextBox txtDetails;
		private Button btnContinue;
		private Button btnBreak;
		private Button btnStop;

		public DebuggerExceptionForm()
		{
			lblExceptionName = new Label();
			lblMessage = new Label();
			txtDetails = new TextBox();
			btnContinue = new Button();
			btnBreak = new Button();
			btnStop = new Button();
			SuspendLayout();

			lblExceptionName.Location = new Point(12, 12);
			lblExceptionName.Size = new Size(456, 20);
			lblExceptionName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			lblExceptionName.Font = new Font(Font, FontStyle.Bold);

			lblMessage.Location = new Point(12, 36);
			lblMessage.Size = new Size(456, 40);
			lblMessage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

			txtDetails.Location = new Point(12, 80);
			txtDetails.Size = new Size(456, 150);
			txtDetails.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			txtDetails.Multiline = true;
			txtDetails.ReadOnly = true;
			txtDetails.ScrollBars = ScrollBars.Both;
			txtDetails.WordWrap = false;

			btnContinue.DialogResult = DialogResult.Retry;
			btnContinue.Location = new Point(231, 240);
			btnContinue.Size = new Size(75, 23);
			btnContinue.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			btnBreak.DialogResult = DialogResult.Ignore;
			btnBreak.Location = new Point(312, 240);
			btnBreak.Size = new Size(75, 23);
			btnBreak.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			btnStop.DialogResult = DialogResult.Abort;
			btnStop.Location = new Point(393, 240);
			btnStop.Size = new Size(75, 23);
			btnStop.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			AcceptButton = btnBreak;
			ClientSize = new Size(480, 275);
			Controls.Add(lblExceptionName);
			Controls.Add(lblMessage);
			Controls.Add(txtDetails);
			Controls.Add(btnContinue);
			Controls.Add(btnBreak);
			Controls.Add(btnStop);
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);

			Text = GetString("Text");
			btnContinue.Text = GetString("btnContinue.Text");
			btnBreak.Text = GetString("btnBreak.Text");
			btnStop.Text = GetString("btnStop.Text");
		}

		/// <summary>
		/// The full name of the exception's type.
		/// </summary>
		public string ExceptionName
		{
			get { return lblExceptionName.Text; }
			set { lblExceptionName.Text = value; }
		}

		public string Message
		{
			get { return lblMessage.Text; }
			set { lblMessage.Text = value; }
		}

		/// <summary>
		/// The exception's text and the stack trace of the thread that threw it.
		/// </summary>
		public string Details
		{
			get { return txtDetails.Text; }
			set { txtDetails.Text = value; }
		}
	}
}
