/*
 * Asks the user what to do about a running process whose executable is a given file.
 * CheckIfProcessIsRunning finds candidate processes by short name and confirms each one by
 * comparing its main module path. It then shows one modal dialog for each live match. Setting the
 * dialog's Process property hooks the Exited event, enables Kill and Switch to, and fills in the
 * message. The dialog ends with OK once the process is gone, or with Cancel when the user gives
 * up.
 */
namespace MELMEREN.IDE.Controls
{
	using System;
	using System.Drawing;
	using System.Diagnostics;
	using System.ComponentModel;
	using System.Threading;
	using System.Windows.Forms;
	using MELMEREN.XUtility;
	using MELMEREN.Windows.Forms;
	using MELMEREN.IDE.Utilities;

	/// <summary>
	/// Окно выбора, закрыть процесс либо переключиться на его окно.
	/// </summary>
	[PersistFormKey("MELMEREN.IDE.Controls.CheckRunningProcessForm")]
	public class CheckRunningProcessForm : PersistForm
	{
		#region CheckIfProcessIsRunning

		/// <summary>
		/// Проверяет наличие процесса и отображает соответствующий диалог. Если процесс
		/// найден, окно закрывается через указанный интервал. Метод можно использовать до
		/// отображения ошибок вида <i>Permission denied</i> или <i>File in use</i>.
		/// </summary>
		/// <param name="fileName">Имя файла для проверки.</param>
		/// <returns>Если процесс не был закрыт – <see langword="true"/>, 
		/// иначе – <see langword="false"/>.</returns>
		public static bool CheckIfProcessIsRunning(IWin32Window owner, string fileName)
		{
			if (fileName == null)
				throw new ArgumentNullException("fileName");

			using (new TimeDiagnostics("Process " + fileName + " is running?"))
			{
				// For a path such as tools\app.exe this yields app, the name GetProcessesByName
				// matches on; a path with no name part returns false at once.
				string shortName = System.IO.Path.GetFileNameWithoutExtension(fileName);

				try
				{
					if (shortName == null || shortName.Length == 0)
						return false;

					Process[] processes = Process.GetProcessesByName(shortName);

					foreach (Process process in processes)
					{
						try
						{
							// Processes sharing the short name but started from another path are
							// skipped; reading MainModule can throw for a process that cannot be
							// inspected, which falls to the catch below and moves on to the next
							// process.
							bool isProcess = FileNameUtility.EqualsPath(fileName, process.MainModule.FileName);

							if (isProcess && !process.HasExited)
							{
								using (CheckRunningProcessForm form = new CheckRunningProcessForm())
								{
									form.Process = process;

									// Only a Cancel while the process is still alive returns true;
									// a dialog closed with OK, or cancelled after the process
									// exited, lets the loop go on to the remaining processes.
									if (form.ShowDialog(owner) == DialogResult.Cancel && !process.HasExited)
										return true;
								}
							}
						}
						catch (ThreadAbortException)
						{
							// Thread abort and interrupt exceptions are rethrown so the general
							// handler below does not swallow them.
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
						catch (Exception exc)
						{
							// Any other failure for one process is logged and does not stop the
							// check of the others.
							ErrorReportingLogger.ReportNonfatalException(exc);
						}
					}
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
				catch (Exception exc)
				{
					ErrorReportingLogger.ReportNonfatalException(exc);
				}

				// Reached when no process matched or no dialog was cancelled with its process
				// still running.
				return false;
			}
		}
		
		#endregion
		
		Button btnCancel;
		Label lblMessage;
		PictureBox pictureBox1;
		Button btnSwitchTo;
		Button btnKill;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		global::System.ComponentModel.Container components = null;
		System.Windows.Forms.Timer timer;

		public CheckRunningProcessForm()
		{
			InitializeComponent();
			
			// The container is created after InitializeComponent and owns the timer, so Dispose
			// releases it.
			this.components = new Container();
			
			this.timer = new System.Windows.Forms.Timer(this.components);
			// Every 150 ms timer_Tick queries the process state until the form is disposed.
			this.timer.Interval = 150;
			this.timer.Tick += new EventHandler(timer_Tick);
			this.timer.Enabled = true;
		}

		Process process;

		/// <summary>
		/// Получает или задает ассоциированный с окном процесс. Процесс должен быть запущен, либо задавать
		/// <see langword="null"/>, иначе <see cref="Process.MainModule"/> выбросит исключение.
		/// </summary>
		[Browsable(false)]
		public Process Process
		{
			get
			{
				return process;
			}
			set
			{
				// The old process's Exited handler is detached before the swap, so a replaced or
				// cleared process can no longer close this form.
				if (value != process)
				{
					if (process != null)
						process.Exited -= this.process_Exited;

					process = value;

					if (process != null && !process.HasExited)
						process.Exited += this.process_Exited;

					// Kill and Switch to are usable only while a live process is attached.
					btnKill.Enabled = btnSwitchTo.Enabled = (process != null && !process.HasExited);

					OnLocalizationChanged(EventArgs.Empty);
				}
			}
		}

		protected override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged(e);
			this.Text = GetString("Text");
			btnCancel.Text = GetString("btnCancel.Text");
			btnKill.Text = GetString("btnKill.Text");
			btnSwitchTo.Text = GetString("btnSwitchTo.Text");

			if (process != null && !process.HasExited)
			{
				try
				{
					// CloseProcessText is formatted with the executable's file name and the
					// process id; if MainModule throws, the failure is logged and the message left
					// blank.
					lblMessage.Text = GetString("CloseProcessText", System.IO.Path.GetFileName(process.MainModule.FileName), process.Id);
				}
				catch (Exception exc)
				{
					ErrorReportingLogger.ReportNonfatalException(exc);
					lblMessage.Text = String.Empty;
				}
			}
			else
			{
				lblMessage.Text = String.Empty;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();

				// Clearing Process detaches the Exited handler from the process object.
				this.Process = null;
			}
			
			base.Dispose(disposing);
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent()
		{
			this.btnSwitchTo = new Button();
			this.btnCancel = new Button();
			this.btnKill = new Button();
			this.lblMessage = new Label();
			this.pictureBox1 = new PictureBox();
			this.SuspendLayout();
			// 
			// btnSwitchTo
			// 
			this.btnSwitchTo.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnSwitchTo.Enabled = false;
			this.btnSwitchTo.FlatStyle = FlatStyle.System;
			this.btnSwitchTo.Location = new System.Drawing.Point(320, 120);
			this.btnSwitchTo.Name = "btnSwitchTo";
			this.btnSwitchTo.Size = new System.Drawing.Size(96, 24);
			this.btnSwitchTo.TabIndex = 0;
			this.btnSwitchTo.Text = "Switch to";
			this.btnSwitchTo.Click += new System.EventHandler(this.btnSwitchTo_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(8, 122);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(88, 24);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnKill
			// 
			this.btnKill.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnKill.Enabled = false;
			this.btnKill.FlatStyle = FlatStyle.System;
			this.btnKill.Location = new System.Drawing.Point(216, 120);
			this.btnKill.Name = "btnKill";
			this.btnKill.Size = new System.Drawing.Size(96, 24);
			this.btnKill.TabIndex = 2;
			this.btnKill.Text = "Kill";
			this.btnKill.Click += new System.EventHandler(this.btnKill_Click);
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(104, 24);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(312, 88);
			this.lblMessage.TabIndex = 3;
			this.lblMessage.Text = "label1";
			this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(16, 32);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(72, 72);
			this.pictureBox1.TabIndex = 4;
			this.pictureBox1.TabStop = false;
			// 
			// CheckRunningProcessForm
			// 
			this.AcceptButton = this.btnKill;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(434, 152);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.btnKill);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnSwitchTo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CheckRunningProcessForm";
			this.ShowInTaskbar = false;
			this.Text = "CheckRunningProcessForm";
			this.ResumeLayout(false);

		}
		#endregion

		private void process_Exited(object sender, EventArgs e)
		{
			// Closing with OK tells CheckIfProcessIsRunning that the process is gone.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void btnKill_Click(object sender, EventArgs e)
		{
			try
			{
				if (process != null && !process.HasExited)
					process.Kill();
			}
			catch (Exception exc)
			{
				// Kill failures are shown to the user and the dialog stays open.
				HandledExceptionForm.ShowHandledException(exc);
			}

			// The dialog closes only if the process is already gone at this check; otherwise it
			// stays open and can still close through process_Exited.
			if (process == null || process.HasExited)
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		private void btnSwitchTo_Click(object sender, EventArgs e)
		{
			try
			{
				if (process != null && !process.HasExited)
				{
					IntPtr handle = process.MainWindowHandle;

					// MainWindowHandle is zero for a process without a main window, and then
					// nothing is activated.
					if (handle != IntPtr.Zero)
						XFormUtility.ShowAppWindow(handle);
				}
			}
			catch (Exception exc)
			{
				HandledExceptionForm.ShowHandledException(exc);
			}

			// After switching, a process that is still running keeps the dialog open.
			if (process == null || process.HasExited)
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			try
			{
				if (process != null)
					process.HasExited.ToString();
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
			catch (Exception exc)
			{
				ErrorReportingLogger.ReportNonfatalException(exc);
			}
		}
	}
}
