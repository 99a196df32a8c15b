using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace MELMEREN
{
	/// <summary>
	/// The dialog a pupil's program shows when one of its commands fails: the message of the
	/// error and, where <see cref="Options.DetailsEnabled"/> is set, its full details (type and
	/// stack trace) below, at first hidden under a Details button where
	/// <see cref="Options.DetailsCollapsed"/> is set too.
	/// </summary>
	public class XRtlExceptionDialog : Form
	{
		/// <summary>
		/// What the dialog offers besides the message.
		/// </summary>
		[Flags]
		public enum Options
		{
			/// <summary>Only the message.</summary>
			None = 0,
			/// <summary>The details of the error can be shown.</summary>
			DetailsEnabled = 1,
			/// <summary>The details are hidden until the Details button is pressed.</summary>
			DetailsCollapsed = 2
		}

		private static Options defaultOptions = Options.DetailsEnabled | Options.DetailsCollapsed;

		/// <summary>
		/// Options of dialogs created from now on.
		/// </summary>
		public static Options DefaultOptions
		{
			get { return defaultOptions; }
			set { defaultOptions = value; }
		}

		private readonly Options options;
		private readonly Label messageLabel;
		private readonly TextBox detailsBox;
		private readonly Button detailsButton;
		private readonly Button okButton;

		/// <summary>
		/// Creates the dialog with <see cref="DefaultOptions"/>.
		/// </summary>
		public XRtlExceptionDialog()
		{
			options = defaultOptions;

			Text = Application.ProductName;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(440, 130);

			messageLabel = new Label();
			messageLabel.SetBounds(12, 12, 416, 70);
			messageLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

			okButton = new Button();
			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;
			okButton.SetBounds(353, 95, 75, 23);

			detailsButton = new Button();
			detailsButton.Text = "Details";
			detailsButton.SetBounds(12, 95, 75, 23);
			detailsButton.Visible = (options & Options.DetailsEnabled) != 0;
			detailsButton.Click += delegate { SetDetailsVisible(!detailsBox.Visible); };

			detailsBox = new TextBox();
			detailsBox.Multiline = true;
			detailsBox.ReadOnly = true;
			detailsBox.ScrollBars = ScrollBars.Both;
			detailsBox.WordWrap = false;
			detailsBox.SetBounds(12, 130, 416, 160);
			detailsBox.Visible = false;

			Controls.AddRange(new Control[] { messageLabel, okButton, detailsButton, detailsBox });
			AcceptButton = okButton;
			CancelButton = okButton;
		}

		private void SetDetailsVisible(bool visible)
		{
			detailsBox.Visible = visible;
			ClientSize = new Size(ClientSize.Width, visible ? 302 : 130);
		}

		private void SetException(Exception exception)
		{
			if (exception == null) throw new ArgumentNullException("exception");
			messageLabel.Text = exception.Message;
			detailsBox.Text = exception.ToString().Replace("\n", Environment.NewLine).Replace("\r\r", "\r");
			SetDetailsVisible((options & Options.DetailsEnabled) != 0 && (options & Options.DetailsCollapsed) == 0);
		}

		/// <summary>
		/// Shows <paramref name="exception"/> and waits until the dialog is closed.
		/// </summary>
		public DialogResult ShowDialog(Exception exception)
		{
			return ShowDialog(null, exception, true);
		}

		/// <summary>
		/// Shows <paramref name="exception"/>; with <paramref name="wait"/> false the dialog runs on
		/// a thread of its own and the program goes on at once.
		/// </summary>
		public DialogResult ShowDialog(Exception exception, bool wait)
		{
			return ShowDialog(null, exception, wait);
		}

		/// <summary>
		/// Shows <paramref name="exception"/> over <paramref name="owner"/>; with
		/// <paramref name="wait"/> false the dialog runs on a thread of its own, has no owner and
		/// the program goes on at once (the result is then <see cref="DialogResult.None"/>).
		/// </summary>
		public DialogResult ShowDialog(IWin32Window owner, Exception exception, bool wait)
		{
			// A thread stopped on request (its window closed) did not fail: nothing is shown.
			if (exception is ThreadAbortException || exception is MELMEREN.XUtility.XThreadAbortException)
			{
				return DialogResult.None;
			}
			SetException(exception);
			if (!wait) {
				Form mainForm = MELMEREN.Windows.Forms.ApplicationManager.ApplicationMainForm;
				Thread thread = new Thread(delegate() {
					using (this) {
						base.ShowDialog();
					}
					// Under Mono no window has the keyboard when the dialog has closed: the
					// program's window takes it back, so its keys are taken again.
					if (DialogResult == DialogResult.OK && mainForm != null && !mainForm.IsDisposed)
						mainForm.BeginInvoke(new MethodInvoker(delegate { mainForm.Focus(); }));
				});
				thread.IsBackground = true;
				thread.SetApartmentState(ApartmentState.STA);
				thread.Start();
				return DialogResult.None;
			}
			Control ownerControl = owner as Control;
			if (ownerControl != null && ownerControl.InvokeRequired) {
				return (DialogResult)ownerControl.Invoke(new Func<DialogResult>(delegate { return base.ShowDialog(owner); }));
			}
			return owner != null ? base.ShowDialog(owner) : base.ShowDialog();
		}
	}
}
