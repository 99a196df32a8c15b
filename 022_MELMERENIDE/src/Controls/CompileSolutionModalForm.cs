/*
 * Shows a modal progress dialog while a batch build runs on another thread, and connects it to the
 * build through a nested provider registered as the IBatchBuildUIProviderService. The build calls
 * OnActivated with its worker thread. That call creates the form and blocks in ShowDialog.
 * SetStatus and OnFinished arrive from the worker and are marshalled onto the thread that built
 * the provider's hidden control before they touch the form. The form and provider point at each
 * other: the provider owns the current form instance, and the form reads the provider's thread to
 * abort it when the user closes the dialog early. The closing flag, set by OnFinished before the
 * form is closed, tells those two kinds of close apart.
 */
namespace MELMEREN.IDE.Controls
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Threading;

    using MELMEREN.SourceCode.Project;
    using MELMEREN.Windows.Forms;
    using MELMEREN.XUtility;

    [PersistFormKey("MELMEREN.IDE.Controls.CompileSolutionModalForm")]
    public class CompileSolutionModalForm : PersistForm
    {
        protected override bool CanSaveWindowPosition
        {
            get { return false; }
        }

        public override bool CanSaveWindowSize
        {
            get { return false; }
        }

        #region Localization

        /// <summary>
        /// The base runs first, then the designer's default texts are replaced by resource strings
        /// looked up under the control names.
        /// </summary>
        protected override void OnLocalizationChanged(EventArgs e)
        {
            base.OnLocalizationChanged(e);
            this.btnStorno.Text = this.GetString("btnStorno.Text");
            this.lblCompiling.Text = this.GetString("lblCompiling.Text");
            this.Text = this.GetString("Text");
        }

        #endregion

        #region Construction

        public CompileSolutionModalForm()
        {
            InitializeComponent();
            // Clears the designer's [message] placeholder so the label stays blank until the first
            // SetStatus.
            this.lblMessages.Text = string.Empty;
        }

        #endregion

        /// <summary>
        /// Registers at most one provider: if any service is already registered under
        /// IBatchBuildUIProviderService, that one is kept and nothing new is created, so repeated
        /// calls add nothing.
        /// </summary>
        public static void InstallBatchBuildUIProviderService()
        {
            if (XServiceManager.Services[typeof(IBatchBuildUIProviderService)] == null)
            {
                XServiceManager.Services.AddService(new Provider());
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnStorno = new System.Windows.Forms.Button();
            this.pbProgressBar = new System.Windows.Forms.ProgressBar();
            this.lblCompiling = new System.Windows.Forms.Label();
            this.lblMessages = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnStorno
            // 
            this.btnStorno.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnStorno.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnStorno.Location = new System.Drawing.Point(344, 88);
            this.btnStorno.Name = "btnStorno";
            this.btnStorno.Size = new System.Drawing.Size(80, 24);
            this.btnStorno.TabIndex = 0;
            this.btnStorno.Text = "Storno";
            this.btnStorno.Click += new System.EventHandler(this.btnStorno_Click);
            // 
            // pbProgressBar
            // 
            this.pbProgressBar.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.pbProgressBar.Location = new System.Drawing.Point(16, 40);
            this.pbProgressBar.Name = "pbProgressBar";
            this.pbProgressBar.Size = new System.Drawing.Size(402, 24);
            this.pbProgressBar.Step = 1;
            this.pbProgressBar.TabIndex = 1;
            // 
            // lblCompiling
            // 
            this.lblCompiling.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.lblCompiling.Location = new System.Drawing.Point(16, 16);
            this.lblCompiling.Name = "lblCompiling";
            this.lblCompiling.Size = new System.Drawing.Size(408, 16);
            this.lblCompiling.TabIndex = 2;
            this.lblCompiling.Text = "Your application is being compiled. Please wait a minute.";
            // 
            // lblMessages
            // 
            this.lblMessages.Location = new System.Drawing.Point(16, 72);
            this.lblMessages.Name = "lblMessages";
            this.lblMessages.Size = new System.Drawing.Size(400, 16);
            this.lblMessages.TabIndex = 3;
            this.lblMessages.Text = "[message]";
            // 
            // CompileSolutionModalForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(434, 120);
            this.Controls.Add(this.lblMessages);
            this.Controls.Add(this.lblCompiling);
            this.Controls.Add(this.pbProgressBar);
            this.Controls.Add(this.btnStorno);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.KeyPreview = true;
            this.Name = "CompileSolutionModalForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            base.Text = "Compiling ...";
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// KeyPreview lets the form see keys before its controls. Enter is tested on KeyCode, so it
        /// closes with or without modifier keys. Escape is tested on KeyData, so it closes only
        /// when pressed alone. Both paths go through Close and so through OnClosed.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown (e);

            if (e.KeyCode == Keys.Enter || e.KeyData == Keys.Escape)
            {
                Close();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // A close while the build thread still runs, and not started by OnFinished (closing
            // still false), counts as a cancel: the worker is aborted, and Join waits until it has
            // ended before the base close handling runs.
            if (provider.thread.IsAlive && !this.closing)
            {
                provider.thread.Abort();
                provider.thread.Join();
            }

            base.OnClosed(e);
        }

        /// <summary>
        /// The button only closes the form; stopping the build happens in OnClosed.
        /// </summary>
        private void btnStorno_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// One instance serves every build: it keeps the latest thread, project list and dialog in
        /// fields and creates a fresh form for each OnActivated.
        /// </summary>
        private sealed class Provider: IBatchBuildUIProviderService, IXService, IDisposable
        {
            #region Construction

            public Provider()
            {
                // The hidden control gets its handle on the thread that constructs the provider.
                // InvokeRequired is then true on any other thread, and BeginInvoke queues work
                // back onto the constructing thread.
                controlInvoker = new Control();
                controlInvoker.CreateControl();
            }
            #endregion

            #region IBatchBuildUIProviderService Members

            /// <summary>
            /// Per-project start and end notifications are accepted but not shown; only SetStatus
            /// updates the dialog.
            /// </summary>
            public void OnProjectCompiled(MELMEREN.SourceCode.Project.Project project,
                MELMEREN.SourceCode.Project.ProjectConfiguration configuration,
                System.CodeDom.Compiler.CompilerResults compileResults)
            {
            }

            public void OnProjectCompiling(MELMEREN.SourceCode.Project.Project project,
                MELMEREN.SourceCode.Project.ProjectConfiguration configuration)
            {
            }

            /// <summary>
            /// The thread and projects are stored before the null check. A null thread therefore
            /// still clears the previous values, and it makes SetStatus and OnFinished return early
            /// without showing anything.
            /// </summary>
            public void OnActivated(Thread thread, Project[] projectForCompile)
            {
                this.thread = thread;
                this.projects = projectForCompile;

                if (thread == null)
                {
                    return;
                }

                // A form left from an earlier build is disposed before a new one replaces it.
                if (this.form != null && !this.form.IsDisposed)
                {
                    this.form.Dispose();
                }

                this.form = new CompileSolutionModalForm();
                this.form.provider = this;
                this.form.closing = false;

                // The dialog is owned by the application's main form, falling back to whichever
                // form is active; with neither, it is centred on the screen instead of on its
                // parent.
                Form parent = ApplicationManager.ApplicationMainForm;

                if (parent == null)
                {
                    parent = Form.ActiveForm;
                }

                if (parent == null)
                {
                    this.form.StartPosition = FormStartPosition.CenterScreen;
                }
                else
                {
                    this.form.StartPosition = FormStartPosition.CenterParent;
                }

                // ShowDialog blocks this call until the form closes, either through OnFinished or
                // by the user. Afterwards the form is disposed if the field still holds an
                // undisposed form.
                this.form.ShowDialog(parent);

                if (this.form != null && !this.form.IsDisposed)
                {
                    this.form.Dispose();
                }

                this.form = null;
            }

            public void SetStatus(Project project, float percents, string message)
            {
                if (this.thread == null)
                {
                    return;
                }

                // The values go into fields first and Update reads them when it runs, so a queued
                // update shows the latest status, not the one current when it was queued.
                this.msg = message;
                this.per = percents;

                // Off the invoker's thread the update is queued without waiting; otherwise it runs
                // at once.
                if (this.form != null && this.controlInvoker.InvokeRequired && !this.controlInvoker.IsDisposed)
                {
                    this.controlInvoker.BeginInvoke(new MethodInvoker(Update));
                }
                else
                {
                    Update();
                }
            }

            private void Update()
            {
                if (this.form == null)
                {
                    return;
                }

                this.form.lblMessages.Text = this.msg;
                // percents is scaled by 100 and truncated, so 0.425 shows as 42. The bar keeps the
                // default Maximum of 100, so inputs outside 0 to 1 make the Value setter throw.
                this.form.pbProgressBar.Value = (int)(this.per * 100);
            }

            public void OnFinished()
            {
                if (this.thread == null)
                {
                    return;
                }

                if (this.form == null)
                {
                    return;
                }

                // closing is set before any marshalling so that OnClosed, triggered by the Close
                // below, does not abort the thread that is finishing.
                this.form.closing = true;

                // From another thread the whole method is re-queued on the invoker's thread and
                // returns; the queued call passes the same checks again before closing.
                if (this.controlInvoker != null && this.controlInvoker.InvokeRequired &&
                    !this.controlInvoker.IsDisposed)
                {
                    this.controlInvoker.BeginInvoke(new MethodInvoker(OnFinished));
                    return;
                }

                if (this.form != null && !this.form.IsDisposed)
                {
                    // Close ends the ShowDialog loop in OnActivated, letting that call return.
                    this.form.Close();
                }

                this.form = null;
            }
            #endregion

            #region IXService Members

            /// <summary>
            /// The service reports itself ready at once and never disposed; InitializeService has
            /// nothing to do.
            /// </summary>
            public bool IsInitialized
            {
                get
                {
                    return true;
                }
            }

            public bool IsDisposed
            {
                get
                {
                    return false;
                }
            }

            public void InitializeService()
            {
            }

            #endregion

            #region IDisposable Members

            void IDisposable.Dispose()
            {
                if (this.form != null && !this.form.IsDisposed)
                {
                    this.form.Dispose();
                    this.form = null;
                }
            }
            #endregion

            #region Private Fields

            /// <summary>
            /// Worker thread from the last OnActivated; the form's OnClosed reads it to abort a
            /// cancelled build.
            /// </summary>
            internal Thread thread;

            private Control controlInvoker;

            internal Project[] projects;

            private CompileSolutionModalForm form;

            private string msg;

            private float per;
            #endregion
        }

        private System.Windows.Forms.Button btnStorno;
        private System.Windows.Forms.ProgressBar pbProgressBar;

        private System.Windows.Forms.Label lblCompiling;
        private Provider provider;
        private System.Windows.Forms.Label lblMessages;
        private Container components = null;
        /// <summary>
        /// True only after OnFinished has started closing the form; OnClosed then leaves the thread
        /// running.
        /// </summary>
        private bool closing;
    }
}
