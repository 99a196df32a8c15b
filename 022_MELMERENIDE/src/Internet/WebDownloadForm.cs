/*
 * Shows a fixed-size dialog that runs a download on a background thread and reports its progress.
 * DownloadFile resets the display, builds a DownloadThread from FileName and Credentials,
 * subscribes to its complete, progress and error callbacks, and starts it. Those callbacks may
 * arrive on the worker thread, so each one stores its data and posts UI work through BeginInvoke.
 * Completion raises DownloadComplete with the downloaded bytes, then closes the dialog with OK.
 * Cancel stops the worker and closes the dialog with Abort.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;
using System.Runtime.CompilerServices;

using MELMEREN.XUtility;
using MELMEREN.IDE.Services;
using System.ComponentModel;
using MELMEREN.IDE.Controls;
using MELMEREN.Windows.Forms;

namespace MELMEREN.IDE.Internet
{
    [PersistFormKey("MELMEREN.IDE.Internet.WebDownloadForm")]
    public class WebDownloadForm : PersistForm
    {
        private Label downloadProgressLbl;
        private ProgressBar progressBar;
        private Button btnCancel;
        private Label messageBar;
        /// <summary>
        /// Backing delegate for DownloadComplete. DownloadCompleteCallback invokes it on the
        /// caller's thread, before closing the form is posted.
        /// </summary>
        private MELMEREN.IDE.Internet.DownloadCompleteHandler downloadCompleteHandler;
        private System.ComponentModel.Container components;


        public event MELMEREN.IDE.Internet.DownloadCompleteHandler DownloadComplete
        {
            // Synchronized locks the instance, so an add and a remove that run at the same time
            // cannot lose a subscription.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add 
            { 
                this.downloadCompleteHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove 
            { 
                this.downloadCompleteHandler -= value;
            }
        }
        public WebDownloadForm()
        {
            this.InitializeComponent();
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }

                // A worker that is still running is aborted, so the download does not outlive the
                // form.
                if (this.workerThread != null)
                {
                    if (this.workerThread.IsAlive)
                    {
                        this.workerThread.Abort();
                    }

                    workerThread = null;
                }
            }
            base.Dispose( disposing );
        }

        protected override void OnLocalizationChanged(EventArgs e)
        {
            base.OnLocalizationChanged(e);

            //window title
            this.Text = base.GetString("Text");

            //buttons
            this.btnCancel.Text = base.GetString("btnCancel.Text");

            this.downloadProgressLbl.Text = base.GetString("downloadProgressLbl.Text");
            // Format string whose {0} and {1} receive the formatted byte counts in
            // OnDownloadProgressCallback.
            this.labelBar = GetString("labelBar.Text");
        }

        private void InitializeComponent()
        {
            this.downloadProgressLbl = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.btnCancel = new System.Windows.Forms.Button();
            this.messageBar = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // downloadProgressLbl
            // 
            this.downloadProgressLbl.Location = new System.Drawing.Point(8, 8);
            this.downloadProgressLbl.Name = "downloadProgressLbl";
            this.downloadProgressLbl.Size = new System.Drawing.Size(200, 24);
            this.downloadProgressLbl.TabIndex = 1;
            this.downloadProgressLbl.Text = "Download Progress";
            this.downloadProgressLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(8, 40);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(504, 32);
            this.progressBar.TabIndex = 0;
            // 
            // btnCancel
            // 
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(440, 104);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // messageBar
            // 
            this.messageBar.Location = new System.Drawing.Point(8, 80);
            this.messageBar.Name = "messageBar";
            this.messageBar.Size = new System.Drawing.Size(504, 16);
            this.messageBar.TabIndex = 7;
            // 
            // WebDownloadForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(520, 135);
            this.ControlBox = false;
            this.Controls.Add(this.messageBar);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.downloadProgressLbl);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WebDownloadForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "WebDownload Tester";
            this.ResumeLayout(false);

        }

		/// <summary>
		/// Runs on the UI thread and reads the counts that DownloadProgressCallback last stored. A
		/// total of -1 means the size is unknown: the bar is hidden and the total shows as "???".
		/// For example, 1536 of 3072 bytes sets Maximum to 3072 and Value to 1536, and formats the
		/// counts as "1.5 KB" and "3 KB".
		/// </summary>
		private void OnDownloadProgressCallback()
		{
			string prettyBytes = this.FormatValue(this.bytesSoFar);

			string totalPrettyBytes = null;

			if (this.totalBytes != -1)
			{
				this.progressBar.Minimum = 0;
				this.progressBar.Maximum = this.totalBytes;
				this.progressBar.Value = this.bytesSoFar;
				totalPrettyBytes = FormatValue(this.totalBytes);
			}
			else
			{
				this.progressBar.Visible = false;
				totalPrettyBytes = "???";
			}

			this.messageBar.Text = String.Format(
				this.labelBar, 
				prettyBytes, 
				totalPrettyBytes);			
		}

		private string labelBar;
		private int bytesSoFar;
		private int totalBytes;

        /// <summary>
        /// The counts go into fields rather than into the posted call. A later callback overwrites
        /// them before an earlier update runs, so every queued update shows the latest values.
        /// </summary>
        private void DownloadProgressCallback(int bytesSoFar, int totalBytes)
        {
            this.bytesSoFar = bytesSoFar;
            this.totalBytes = totalBytes;

            // BeginInvoke needs a window handle, so no update is posted once the form is disposed
            // or before its handle exists.
            if (this.IsDisposed == false && this.IsHandleCreated)
            {
                this.BeginInvoke(new MethodInvoker(OnDownloadProgressCallback));
            }
        }


        /// <summary>
        /// Divides by 1024 while the value is strictly above 1024, moving up one unit each time.
        /// For example, 1500000 becomes 1464.8 and then 1.43, giving "1.4 MB". Exactly 1024 stays
        /// "1024 B".
        /// </summary>
        private string FormatValue(int value)
        {
			double dblVal = value;			
			string[] units = new string[ ] {" B", " KB", " MB", " GB", " TB"};
			
			int curUnit = 0;
			while (dblVal > 1024.0)
			{
				dblVal /= 1024.0;
				++curUnit;

				if (curUnit >= units.Length)
					break;
			}
            // Multiplying by ten, casting to int and dividing truncates to one decimal rather than
            // rounding. The invariant culture always gives '.' as the decimal separator.
            return ((int)(dblVal * 10)/10f).ToString(CultureInfo.InvariantCulture) + units[curUnit];
        }
        
        private void DownloadCompleteCallback(byte[] dataDownloaded)
        {            
            if (this.downloadCompleteHandler != null)
                downloadCompleteHandler(dataDownloaded);

            if (this.IsDisposed == false && this.IsHandleCreated)
            {
                this.BeginInvoke(new MethodInvoker(OnDownloadCompleteCallback));
            }
        }

        /// <summary>
        /// Setting DialogResult lets a ShowDialog caller see OK after the form closes.
        /// </summary>
        private void OnDownloadCompleteCallback()
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        public string FileName
        {
            get { return this.fileName; }
            set { this.fileName = value; }
        }

        public ICredentials Credentials
        {
            get { return this.credentials; }
            set { this.credentials = value; }
        }

        /// <summary>
        /// FileName and Credentials must be set first. Setting the bar to 0..0 and clearing the
        /// message stops a repeated call from showing old progress. As a background thread, the
        /// worker does not keep the process alive.
        /// </summary>
        public void DownloadFile()
        {
            this.progressBar.Minimum = 0;
            this.progressBar.Maximum = 0;
            this.progressBar.Value = 0;
            this.messageBar.Text = String.Empty;

            this.dl = new DownloadThread();
            this.dl.DownloadUrl = this.FileName;
            this.dl.Credentials = this.credentials;
            this.dl.CompleteCallback += new DownloadCompleteHandler(DownloadCompleteCallback);
            this.dl.ProgressCallback += new DownloadProgressHandler(DownloadProgressCallback);
            this.dl.ErrorCallback += new EventHandler(dl_ErrorCallback);
            this.workerThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.dl.Download));
            this.workerThread.IsBackground = true;
            this.workerThread.Start();
        }



        private string fileName;
        private ICredentials credentials;
        private DownloadThread dl;
        private System.Threading.Thread workerThread;

        /// <summary>
        /// Join blocks the UI thread until the aborted worker has ended, and only then is the
        /// dialog closed with Abort.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            if (this.workerThread != null && this.workerThread.IsAlive)
            {
                this.workerThread.Abort();
                this.workerThread.Join();
            }

            this.DialogResult = System.Windows.Forms.DialogResult.Abort;
            this.Close();
        }

        /// <summary>
        /// this is "on the UI thread'
        /// </summary>
        private void OnErrorCallback()
        {
            // WebException and SocketException, thrown directly or as the inner exception, go to
            // HandledExceptionForm. Any other exception goes to the registered error reporting
            // service, or to Trace.Fail when none is registered. A null Exception shows nothing.
            if (this.dl.Exception != null)
            {
                if (this.dl.Exception is System.Net.WebException ||
                    this.dl.Exception is System.Net.Sockets.SocketException ||
                    this.dl.Exception.InnerException is System.Net.Sockets.SocketException)
                {
                    HandledExceptionForm.ShowHandledException(this.dl.Exception);
                }
                else
                {
                    IErrorReportingService ers = (IErrorReportingService)XServiceManager.Services[typeof(IErrorReportingService)];
                    if (ers != null)
                        ers.ShowException(this.dl.Exception);
                    else                        
                        Trace.Fail(this.dl.Exception.ToString());
                }                
            }
        }

        /// <summary>
        /// The error is posted to the UI thread only when called from another thread on a live form
        /// with a handle. Otherwise OnErrorCallback runs directly on the current thread.
        /// </summary>
        private void dl_ErrorCallback(object sender, System.EventArgs e)
        {
            if (!this.IsDisposed && this.IsHandleCreated && this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(OnErrorCallback));
            }
            else
            {
                this.OnErrorCallback();
            }
        }
    }
}
