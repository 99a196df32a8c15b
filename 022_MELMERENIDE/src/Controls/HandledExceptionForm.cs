/*
 * Shows handled errors to the user in a modal dialog. The static ShowHandledException overloads
 * each build a fresh form, set its title and message, choose an owner window, and show it modally;
 * the form is disposed when it closes. Two overloads do the work: one takes explicit title and
 * message text, and the other builds localized text from a HandledExceptionType. Every other
 * overload forwards to one of these two with default arguments. The exception is stored on the
 * instance so the details link can hand it to an error-reporting service later.
 */
namespace MELMEREN.IDE.Controls
{
	using System;
	using System.Text;
	using System.ComponentModel;
	using System.Drawing;
	using System.Reflection;
	using System.Windows.Forms;
	using MELMEREN.Windows.Forms;
	using XServices = MELMEREN.XUtility.XServiceManager;

	/// <summary>
	/// Dialog that shows a handled exception to the user.
	/// </summary>
	[PersistFormKey("MELMEREN.IDE.Controls.HandledExceptionForm")]
	public class HandledExceptionForm : MELMEREN.Windows.Forms.PersistForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private System.Windows.Forms.Button btn_OK;
		private System.Windows.Forms.Label tb_Message;

		/// <summary>
		/// Set before ShowDialog and read only by the details link handler; when it is null the
		/// link is hidden.
		/// </summary>
		private System.Exception exception;

		#region Constructor and Dispose
		internal HandledExceptionForm ()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent ();

			// Keeps the dialog above all other windows, including windows from other applications,
			// while it is open.
			this.TopLevel = true;
			this.TopMost = true;
		}

		protected override void OnDeactivate (EventArgs e)
		{
			// Takes focus back every time the form loses it, so the dialog cannot be left behind
			// another window. Base is not called, so Deactivate event subscribers are never
			// notified.
			Activate();
		}

		protected override void OnLocalizationChanged (EventArgs e)
		{
			// The link text is looked up by key after the base class has relocalized the rest of
			// the form.
			base.OnLocalizationChanged (e);
			// llShowDetails
			llShowDetails.Text = this.GetString ("llShowDetails.Text");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btn_OK = new System.Windows.Forms.Button();
			this.tb_Message = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.llShowDetails = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// btn_OK
			// 
			this.btn_OK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btn_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btn_OK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btn_OK.Location = new System.Drawing.Point(384, 88);
			this.btn_OK.Name = "btn_OK";
			this.btn_OK.Size = new System.Drawing.Size(80, 23);
			this.btn_OK.TabIndex = 0;
			this.btn_OK.Text = "OK";
			// 
			// tb_Message
			// 
			this.tb_Message.Location = new System.Drawing.Point(104, 8);
			this.tb_Message.Name = "tb_Message";
			this.tb_Message.Size = new System.Drawing.Size(360, 72);
			this.tb_Message.TabIndex = 1;
			this.tb_Message.Text = "<Message>";
			this.tb_Message.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tb_Message.UseMnemonic = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(32, 24);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(56, 48);
			this.pictureBox1.TabIndex = 2;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
			// 
			// llShowDetails
			// 
			this.llShowDetails.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.llShowDetails.Location = new System.Drawing.Point(16, 96);
			this.llShowDetails.Name = "llShowDetails";
			this.llShowDetails.Size = new System.Drawing.Size(360, 16);
			this.llShowDetails.TabIndex = 4;
			this.llShowDetails.TabStop = true;
			this.llShowDetails.Text = "Show details";
			this.llShowDetails.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llShowDetails_LinkClicked);
			// 
			// HandledExceptionForm
			// 
			this.AcceptButton = this.btn_OK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btn_OK;
			this.ClientSize = new System.Drawing.Size(480, 126);
			this.Controls.Add(this.llShowDetails);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.tb_Message);
			this.Controls.Add(this.btn_OK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "HandledExceptionForm";
			this.ShowInTaskbar = false;
			this.Text = "<Window Text>";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Passes no exception, so a MiscellaneousError type would reach the throw in the typed
		/// overload.
		/// </summary>
		public static void ShowHandledException (HandledExceptionType type)
		{
			ShowHandledException (null, type, true);
		}

		public static void ShowHandledException (System.Exception exception, string title, string message, bool showExceptionButton)
		{
			// The using block disposes the form only after ShowDialog returns.
			using ( HandledExceptionForm messageBox = new HandledExceptionForm () )
			{
				messageBox.btn_OK.Text = MELMEREN.Localization.LocalizationManager.GetString ("MELMEREN.IDE.Controls.HandledExceptionForm.OK");
				messageBox.tb_Message.Text = message;
				// A null title falls back to the registered application service's name, or to an
				// empty title if no such service is registered.
				if ( title == null )
				{
					MELMEREN.XUtility.IXApplicationService app = (MELMEREN.XUtility.IXApplicationService)MELMEREN.XUtility.XServiceManager.Services[ typeof (MELMEREN.XUtility.IXApplicationService) ];
					if ( app != null )
					{
						title = app.ApplicationName;
					}
					else
					{
						title = String.Empty;
					}
				}
				messageBox.Text = title;
				messageBox.exception = exception;
				// The owner is the active form, or else the application main form. It is dropped
				// if it is disposed, has no handle, or is not visible within its screen's bounds,
				// and the dialog is then centered on screen with no owner.
				Form parent = Form.ActiveForm;
				if ( parent == null || parent.IsDisposed || ! parent.IsHandleCreated )
				{
					parent = ApplicationManager.ApplicationMainForm;
				}
				if ( parent == null || parent.IsDisposed || ! parent.IsHandleCreated || ! MELMEREN.XUtility.XFormUtility.GetVisibleRegion (parent).IsVisible (Screen.GetBounds (parent)) )
				{
					parent = null;
					messageBox.StartPosition = FormStartPosition.CenterScreen;
				}
				else
				{
					messageBox.StartPosition = FormStartPosition.CenterParent;
				}
				// The link appears only when an exception is given and showExceptionButton is
				// true.
				messageBox.llShowDetails.Visible = exception != null ? showExceptionButton : false;
				// Blocks until the user closes the dialog; OK is both the accept and cancel
				// button, so Enter and Esc both close it.
				messageBox.ShowDialog (parent);
			}
		}

		public static void ShowHandledException (string formText, string message)
		{
			ShowHandledException (null, formText, message);
		}

		public static void ShowHandledException (string message)
		{
			ShowHandledException (null, null, message);
		}

		public static void ShowHandledException (System.Exception exception, string message)
		{
			ShowHandledException (exception, null, message, true);
		}

		public static void ShowHandledException (Exception exception, string formText, string message)
		{
			ShowHandledException (exception, formText, message, true);
		}

		public static void ShowHandledException (System.Exception exception, HandledExceptionType type, bool showExceptionButton)
		{
			using ( HandledExceptionForm messageBox = new HandledExceptionForm () )
			{
				// For any other type value, the designer placeholder title and message stay in
				// place.
				switch ( type )
				{
					case HandledExceptionType.BadFileFormat:
						messageBox.Text = MELMEREN.Localization.LocalizationManager.GetString ("MELMEREN.IDE.Controls.HandledExceptionForm.BadFileFormant.Text");
						messageBox.tb_Message.Text = MELMEREN.Localization.LocalizationManager.GetString ("MELMEREN.IDE.Controls.HandledExceptionForm.BadFileFormant.Message");
						if ( exception != null )
						{
							// Two line breaks set the exception text apart from the localized
							// explanation.
							messageBox.tb_Message.Text += Environment.NewLine + Environment.NewLine + exception.Message;
						}
						break;
					case HandledExceptionType.MiscellaneousError:
						{
							if ( exception == null )
							{
								// This case builds its whole message from the exception, so a null
								// exception is rejected.
								throw new System.ApplicationException ();
							}
							StringBuilder sb;
							// A type-load failure adds each loader exception's message, one per
							// line, after the outer message.
							if ( exception is ReflectionTypeLoadException )
							{
								ReflectionTypeLoadException re = (ReflectionTypeLoadException)exception;
								sb = new StringBuilder (exception.Message);
								if ( re.LoaderExceptions != null )
									foreach ( System.Exception ex in re.LoaderExceptions )
									{
										sb.Append (Environment.NewLine);
										sb.Append (ex.Message);
									}
							}
							else
							{
								sb = new StringBuilder (exception.Message);
							}
							// Appends the message of every inner exception in chain order. For
							// example, outer "A" wrapping "B" wrapping "C" yields "A", "B" and "C"
							// on separate lines.
							for ( System.Exception e = exception.InnerException; e != null;
								e = e.InnerException )
							{
								sb.Append (Environment.NewLine);
								sb.Append (e.Message);
							}
							messageBox.tb_Message.Text = sb.ToString ();
							messageBox.Text = MELMEREN.Localization.LocalizationManager.GetString ("MELMEREN.IDE.Controls.HandledExceptionForm.MiscellaneousError.Text");
						}
						break;
					case HandledExceptionType.ProjectLoadVersionMin:
						messageBox.Text = MELMEREN.Localization.LocalizationManager.GetString ("MELMEREN.IDE.Controls.HandledExceptionForm.ProjectLoadVersionMin.Text");
						messageBox.tb_Message.Text = MELMEREN.Localization.LocalizationManager.GetString ("MELMEREN.IDE.Controls.HandledExceptionForm.ProjectLoadVersionMin.Message");
						if ( exception != null )
						{
							messageBox.tb_Message.Text += Environment.NewLine + Environment.NewLine + exception.Message;
						}
						break;
					case HandledExceptionType.ProjectLoadVersionMax:
						messageBox.Text = MELMEREN.Localization.LocalizationManager.GetString ("MELMEREN.IDE.Controls.HandledExceptionForm.ProjectLoadVersionMax.Text");
						messageBox.tb_Message.Text = MELMEREN.Localization.LocalizationManager.GetString ("MELMEREN.IDE.Controls.HandledExceptionForm.ProjectLoadVersionMax.Message");
						if ( exception != null )
						{
							messageBox.tb_Message.Text += Environment.NewLine + Environment.NewLine + exception.Message;
						}
						break;
				}
				// The OK text is set for every type, including types that no case matches.
				messageBox.btn_OK.Text = MELMEREN.Localization.LocalizationManager.GetString ("MELMEREN.IDE.Controls.HandledExceptionForm.OK");
				messageBox.exception = exception;
				{
					// Chooses the owner by the same rules as the explicit-text overload.
					Form parent = Form.ActiveForm;
					if ( parent == null || parent.IsDisposed || ! parent.IsHandleCreated )
					{
						parent = ApplicationManager.ApplicationMainForm;
					}
					if ( parent == null || parent.IsDisposed || ! parent.IsHandleCreated || ! MELMEREN.XUtility.XFormUtility.GetVisibleRegion (parent).IsVisible (Screen.GetBounds (parent)) )
					{
						parent = null;
						messageBox.StartPosition = FormStartPosition.CenterScreen;
					}
					else
					{
						messageBox.StartPosition = FormStartPosition.CenterParent;
					}
					messageBox.llShowDetails.Visible = exception != null ? showExceptionButton : false;
					messageBox.ShowDialog (parent);
				}
			}
		}

		public static void ShowHandledException (System.Exception exception)
		{
			ShowHandledException (exception, HandledExceptionType.MiscellaneousError);
		}

		public static void ShowHandledException (Exception exception, HandledExceptionType type)
		{
			ShowHandledException (exception, type, true);
		}

		private System.Windows.Forms.PictureBox pictureBox1;

		private void pictureBox1_Paint (object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Centers the system error icon in the picture box. With a 56x48 box and a 32x32 icon,
			// the icon is drawn at offset (12, 8).
			e.Graphics.DrawIcon (System.Drawing.SystemIcons.Error, (pictureBox1.Width - System.Drawing.SystemIcons.Error.Width) / 2, (pictureBox1.Height - System.Drawing.SystemIcons.Error.Height) / 2);
		}

		private System.Windows.Forms.LinkLabel llShowDetails;

		/// <summary>
		/// Handles the LinkClicked event of the llShowDetails control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.LinkLabelLinkClickedEventArgs"/> instance containing the event data.</param>
		private void llShowDetails_LinkClicked (object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Has an effect only when an exception was stored and an error-reporting service is
			// registered; otherwise the click is ignored.
			if ( exception != null )
			{
				MELMEREN.IDE.Services.IErrorReportingService svc = (MELMEREN.IDE.Services.IErrorReportingService)MELMEREN.XUtility.XServiceManager.Services[ typeof (MELMEREN.IDE.Services.IErrorReportingService) ];
				if ( svc != null )
				{
					svc.ShowException (exception, true);
				}
			}
		}
	}
}
