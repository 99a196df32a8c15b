/*
 * Wraps a WinForms WebBrowser that fills a bordered user control, and passes navigation, refresh
 * and history calls through to it. It relays the browser's Navigating event. When a page finishes
 * loading, DocumentCompleted subscribers can hand back HTML through a ref parameter, and that HTML
 * is written into the loaded document.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace MELMEREN.ObjectBrowser.Controls {
	public class BrowserControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.WebBrowser browser;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public event DocumentCompletedEventHandler DocumentCompleted;

        /// <summary>
        /// The parameterless constructor starts on about:blank.
        /// </summary>
        public BrowserControl() : this("about:blank") {
        }

        public void RefreshPage() {
            this.browser.Refresh(WebBrowserRefreshOption.Completely);
        }

        public void GoBack() {
            this.browser.GoBack();
        }

	    public void GoForward() {
	        this.browser.GoForward();
	    }

		public BrowserControl(string url) {
			InitializeComponent();

		    // A null url skips navigation, so the control stays empty.
		    if (null != url) {
                this.Navigate(url);
		    }
		}

		private void OnDocumentCompleted() {
			if (this.DocumentCompleted != null) {
				// Subscribers all share this one variable, so the last value assigned wins; if it
				// stays null, nothing is written.
				string loadHtml = null;
				this.DocumentCompleted(this, ref loadHtml);

			    if (null != loadHtml) {
                    this.browser.Document.Write(loadHtml);
			    }
			}
		}

		private void browser_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e) {
			this.OnDocumentCompleted();
		}

		public void Navigate(string url) {
            // An empty target frame keeps navigation inside this browser; no post data or headers
            // are sent.
            this.browser.Navigate(url, string.Empty, null, string.Empty);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.browser = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // browser
            // 
            this.browser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.browser.Location = new System.Drawing.Point(0, 0);
            this.browser.Name = "browser";
            this.browser.Size = new System.Drawing.Size(116, 76);
            this.browser.TabIndex = 0;
            this.browser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.browser_Navigating);
            this.browser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.browser_DocumentCompleted);
            // 
            // BrowserControl
            // 
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Controls.Add(this.browser);
            this.Name = "BrowserControl";
            this.Size = new System.Drawing.Size(116, 76);
            this.ResumeLayout(false);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if(components != null) {
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		public delegate void DocumentCompletedEventHandler(object sender, ref string loadHtml);

        private void browser_Navigating(object sender, WebBrowserNavigatingEventArgs e) {
            // The sender passed on is the inner WebBrowser, not this control.
            if (null != this.Navigating) {
                this.Navigating(sender, e);
            }
        }
        public event WebBrowserNavigatingEventHandler Navigating;
	}
}
