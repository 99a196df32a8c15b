/*
 * Shows a project configuration's build, debugging and advanced settings in three group boxes, and
 * moves values between those controls and a ProjectConfiguration. LoadConfiguration copies a
 * configuration into the controls, and SaveConfiguration reads them back. The two numeric fields
 * are read as invariant-culture decimal text; when that text does not parse, the failure is
 * reported instead of thrown. Captions come from LocalizationManager through GetString whenever
 * the localization changes, and the warning-level choices are rebuilt from localized strings on
 * each load.
 */
namespace MELMEREN.IDE.Controls {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using MELMEREN.SourceCode.Project;
    using MELMEREN.Localization;
    using MELMEREN.Windows.Forms;


    /// <summary>
    /// The instance keeps no reference to a configuration, so callers pass the target object to
    /// every load or save.
    /// </summary>
    public class ProjectConfigurationPropertiesEditor : LocalizationUserControl {
        private GroupBox gbDebug;
        private GroupBox gbDebugging;
        private GroupBox gbAdvanced;
        private CheckBox cbAllowUnsafeBlocks;
        private CheckBox cbCheckForOverflowUnderflow;
        private CheckBox cbOptimize;
        private CheckBox cbTreatWarningsAsErrors;
        private CheckBox cbDoNotUseMscorlib;
        private CheckBox cbDebugSymbols;
        private TextBox tbBaseAddress;
        private TextBox tbCommandLineArguments;
        private TextBox tbDefineConstants;
        private TextBox tbDocumentationFile;
        private TextBox tbFileAlignment;
        private TextBox tbSuppressSpecificWarnings;
        private ComboBox cbWarningLevel;
        private TextBox tbWorkingDirectory;
        private Label lblFileAlignment;
        private Label lblBaseAddress;
        private Label lblDefineConstants;
        private Label lblWarningLevel;
        private Label lblSupressSpecificWarnings;
        private Label lblDocumentationFile;
        private Label lblCommandLineArguments;
        private Label lblWorkingDirectory;
        /// <summary>
        /// Only ever null in this class, so the check in Dispose skips it.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public ProjectConfigurationPropertiesEditor() {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing) {
            if(disposing) {
                if(components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and positions every control. The designer texts and the "0" to "4" warning items
        /// are replaced at runtime by OnLocalizationChanged and LoadConfiguration. The Fill group
        /// is added before the Bottom and Top groups, so it is docked last and takes the space left
        /// between them.
        /// </summary>
        private void InitializeComponent() {
            this.gbDebug = new System.Windows.Forms.GroupBox();
            this.lblDocumentationFile = new System.Windows.Forms.Label();
            this.lblWarningLevel = new System.Windows.Forms.Label();
            this.lblDefineConstants = new System.Windows.Forms.Label();
            this.cbCheckForOverflowUnderflow = new System.Windows.Forms.CheckBox();
            this.cbAllowUnsafeBlocks = new System.Windows.Forms.CheckBox();
            this.cbTreatWarningsAsErrors = new System.Windows.Forms.CheckBox();
            this.tbDocumentationFile = new System.Windows.Forms.TextBox();
            this.cbDebugSymbols = new System.Windows.Forms.CheckBox();
            this.cbOptimize = new System.Windows.Forms.CheckBox();
            this.tbDefineConstants = new System.Windows.Forms.TextBox();
            this.cbWarningLevel = new System.Windows.Forms.ComboBox();
            this.tbSuppressSpecificWarnings = new System.Windows.Forms.TextBox();
            this.lblSupressSpecificWarnings = new System.Windows.Forms.Label();
            this.gbDebugging = new System.Windows.Forms.GroupBox();
            this.lblWorkingDirectory = new System.Windows.Forms.Label();
            this.lblCommandLineArguments = new System.Windows.Forms.Label();
            this.tbWorkingDirectory = new System.Windows.Forms.TextBox();
            this.tbCommandLineArguments = new System.Windows.Forms.TextBox();
            this.gbAdvanced = new System.Windows.Forms.GroupBox();
            this.lblBaseAddress = new System.Windows.Forms.Label();
            this.lblFileAlignment = new System.Windows.Forms.Label();
            this.tbFileAlignment = new System.Windows.Forms.TextBox();
            this.cbDoNotUseMscorlib = new System.Windows.Forms.CheckBox();
            this.tbBaseAddress = new System.Windows.Forms.TextBox();
            this.gbDebug.SuspendLayout();
            this.gbDebugging.SuspendLayout();
            this.gbAdvanced.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbDebug
            // 
            this.gbDebug.Controls.Add(this.lblDocumentationFile);
            this.gbDebug.Controls.Add(this.lblWarningLevel);
            this.gbDebug.Controls.Add(this.lblDefineConstants);
            this.gbDebug.Controls.Add(this.cbCheckForOverflowUnderflow);
            this.gbDebug.Controls.Add(this.cbAllowUnsafeBlocks);
            this.gbDebug.Controls.Add(this.cbTreatWarningsAsErrors);
            this.gbDebug.Controls.Add(this.tbDocumentationFile);
            this.gbDebug.Controls.Add(this.cbDebugSymbols);
            this.gbDebug.Controls.Add(this.cbOptimize);
            this.gbDebug.Controls.Add(this.tbDefineConstants);
            this.gbDebug.Controls.Add(this.cbWarningLevel);
            this.gbDebug.Controls.Add(this.tbSuppressSpecificWarnings);
            this.gbDebug.Controls.Add(this.lblSupressSpecificWarnings);
            this.gbDebug.Cursor = System.Windows.Forms.Cursors.Default;
            this.gbDebug.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbDebug.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbDebug.Location = new System.Drawing.Point(0, 0);
            this.gbDebug.Name = "gbDebug";
            this.gbDebug.Size = new System.Drawing.Size(504, 240);
            this.gbDebug.TabIndex = 0;
            this.gbDebug.TabStop = false;
            this.gbDebug.Text = "Build";
            // 
            // lblDocumentationFile
            // 
            this.lblDocumentationFile.Location = new System.Drawing.Point(16, 208);
            this.lblDocumentationFile.Name = "lblDocumentationFile";
            this.lblDocumentationFile.Size = new System.Drawing.Size(192, 24);
            this.lblDocumentationFile.TabIndex = 9;
            this.lblDocumentationFile.Text = "Documentation File";
            this.lblDocumentationFile.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblWarningLevel
            // 
            this.lblWarningLevel.Location = new System.Drawing.Point(16, 160);
            this.lblWarningLevel.Name = "lblWarningLevel";
            this.lblWarningLevel.Size = new System.Drawing.Size(192, 24);
            this.lblWarningLevel.TabIndex = 8;
            this.lblWarningLevel.Text = "Warning Level";
            // 
            // lblDefineConstants
            // 
            this.lblDefineConstants.Location = new System.Drawing.Point(16, 16);
            this.lblDefineConstants.Name = "lblDefineConstants";
            this.lblDefineConstants.Size = new System.Drawing.Size(192, 24);
            this.lblDefineConstants.TabIndex = 7;
            this.lblDefineConstants.Text = "Define Constants";
            this.lblDefineConstants.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbCheckForOverflowUnderflow
            // 
            this.cbCheckForOverflowUnderflow.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.cbCheckForOverflowUnderflow.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbCheckForOverflowUnderflow.Location = new System.Drawing.Point(16, 64);
            this.cbCheckForOverflowUnderflow.Name = "cbCheckForOverflowUnderflow";
            this.cbCheckForOverflowUnderflow.Size = new System.Drawing.Size(472, 24);
            this.cbCheckForOverflowUnderflow.TabIndex = 1;
            this.cbCheckForOverflowUnderflow.Text = "Check For Overflow Underflow";
            // 
            // cbAllowUnsafeBlocks
            // 
            this.cbAllowUnsafeBlocks.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.cbAllowUnsafeBlocks.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbAllowUnsafeBlocks.Location = new System.Drawing.Point(16, 88);
            this.cbAllowUnsafeBlocks.Name = "cbAllowUnsafeBlocks";
            this.cbAllowUnsafeBlocks.Size = new System.Drawing.Size(472, 24);
            this.cbAllowUnsafeBlocks.TabIndex = 0;
            this.cbAllowUnsafeBlocks.Text = "Allow Unsafe Blocks";
            // 
            // cbTreatWarningsAsErrors
            // 
            this.cbTreatWarningsAsErrors.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.cbTreatWarningsAsErrors.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbTreatWarningsAsErrors.Location = new System.Drawing.Point(16, 112);
            this.cbTreatWarningsAsErrors.Name = "cbTreatWarningsAsErrors";
            this.cbTreatWarningsAsErrors.Size = new System.Drawing.Size(472, 24);
            this.cbTreatWarningsAsErrors.TabIndex = 1;
            this.cbTreatWarningsAsErrors.Text = "Treat Warnings As Errors";
            // 
            // tbDocumentationFile
            // 
            this.tbDocumentationFile.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.tbDocumentationFile.Location = new System.Drawing.Point(208, 208);
            this.tbDocumentationFile.Name = "tbDocumentationFile";
            this.tbDocumentationFile.Size = new System.Drawing.Size(280, 20);
            this.tbDocumentationFile.TabIndex = 5;
            this.tbDocumentationFile.Text = "DocumentationFile";
            this.tbDocumentationFile.TextChanged += new System.EventHandler(this.tbDocumentationFile_TextChanged);
            // 
            // cbDebugSymbols
            // 
            this.cbDebugSymbols.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.cbDebugSymbols.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbDebugSymbols.Location = new System.Drawing.Point(16, 184);
            this.cbDebugSymbols.Name = "cbDebugSymbols";
            this.cbDebugSymbols.Size = new System.Drawing.Size(472, 24);
            this.cbDebugSymbols.TabIndex = 2;
            this.cbDebugSymbols.Text = "Debug Symbols";
            // 
            // cbOptimize
            // 
            this.cbOptimize.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.cbOptimize.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbOptimize.Location = new System.Drawing.Point(16, 40);
            this.cbOptimize.Name = "cbOptimize";
            this.cbOptimize.Size = new System.Drawing.Size(472, 24);
            this.cbOptimize.TabIndex = 0;
            this.cbOptimize.Text = "Optimize";
            // 
            // tbDefineConstants
            // 
            this.tbDefineConstants.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.tbDefineConstants.Location = new System.Drawing.Point(208, 16);
            this.tbDefineConstants.Name = "tbDefineConstants";
            this.tbDefineConstants.Size = new System.Drawing.Size(280, 20);
            this.tbDefineConstants.TabIndex = 4;
            this.tbDefineConstants.Text = "DefineConstants";
            this.tbDefineConstants.TextChanged += new System.EventHandler(this.tbDefineConstants_TextChanged);
            // 
            // cbWarningLevel
            // 
            this.cbWarningLevel.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.cbWarningLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbWarningLevel.Items.AddRange(new object[] {
                                                                "0",
                                                                "1",
                                                                "2",
                                                                "3",
                                                                "4"});
            this.cbWarningLevel.Location = new System.Drawing.Point(208, 160);
            this.cbWarningLevel.Name = "cbWarningLevel";
            this.cbWarningLevel.Size = new System.Drawing.Size(136, 21);
            this.cbWarningLevel.TabIndex = 6;
            this.cbWarningLevel.SelectedIndexChanged += new System.EventHandler(this.cbWarningLevel_SelectedIndexChanged);
            // 
            // tbSuppressSpecificWarnings
            // 
            this.tbSuppressSpecificWarnings.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.tbSuppressSpecificWarnings.Location = new System.Drawing.Point(208, 136);
            this.tbSuppressSpecificWarnings.Name = "tbSuppressSpecificWarnings";
            this.tbSuppressSpecificWarnings.Size = new System.Drawing.Size(280, 20);
            this.tbSuppressSpecificWarnings.TabIndex = 3;
            this.tbSuppressSpecificWarnings.Text = "SuppressSpecificWarnings";
            // 
            // lblSupressSpecificWarnings
            // 
            this.lblSupressSpecificWarnings.Location = new System.Drawing.Point(16, 136);
            this.lblSupressSpecificWarnings.Name = "lblSupressSpecificWarnings";
            this.lblSupressSpecificWarnings.Size = new System.Drawing.Size(192, 24);
            this.lblSupressSpecificWarnings.TabIndex = 8;
            this.lblSupressSpecificWarnings.Text = "Supress Specific Warnings";
            this.lblSupressSpecificWarnings.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gbDebugging
            // 
            this.gbDebugging.Controls.Add(this.lblWorkingDirectory);
            this.gbDebugging.Controls.Add(this.lblCommandLineArguments);
            this.gbDebugging.Controls.Add(this.tbWorkingDirectory);
            this.gbDebugging.Controls.Add(this.tbCommandLineArguments);
            this.gbDebugging.Cursor = System.Windows.Forms.Cursors.Default;
            this.gbDebugging.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbDebugging.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbDebugging.Location = new System.Drawing.Point(0, 240);
            this.gbDebugging.Name = "gbDebugging";
            this.gbDebugging.Size = new System.Drawing.Size(504, 80);
            this.gbDebugging.TabIndex = 1;
            this.gbDebugging.TabStop = false;
            this.gbDebugging.Text = "Debugging";
            // 
            // lblWorkingDirectory
            // 
            this.lblWorkingDirectory.Location = new System.Drawing.Point(16, 48);
            this.lblWorkingDirectory.Name = "lblWorkingDirectory";
            this.lblWorkingDirectory.Size = new System.Drawing.Size(192, 24);
            this.lblWorkingDirectory.TabIndex = 9;
            this.lblWorkingDirectory.Text = "Working Directory";
            this.lblWorkingDirectory.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblCommandLineArguments
            // 
            this.lblCommandLineArguments.Location = new System.Drawing.Point(16, 24);
            this.lblCommandLineArguments.Name = "lblCommandLineArguments";
            this.lblCommandLineArguments.Size = new System.Drawing.Size(192, 24);
            this.lblCommandLineArguments.TabIndex = 8;
            this.lblCommandLineArguments.Text = "Command Line Arguments";
            this.lblCommandLineArguments.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbWorkingDirectory
            // 
            this.tbWorkingDirectory.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.tbWorkingDirectory.Location = new System.Drawing.Point(208, 48);
            this.tbWorkingDirectory.Name = "tbWorkingDirectory";
            this.tbWorkingDirectory.Size = new System.Drawing.Size(280, 20);
            this.tbWorkingDirectory.TabIndex = 7;
            this.tbWorkingDirectory.Text = "WorkingDirectory";
            this.tbWorkingDirectory.TextChanged += new System.EventHandler(this.tbWorkingDirectory_TextChanged);
            // 
            // tbCommandLineArguments
            // 
            this.tbCommandLineArguments.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.tbCommandLineArguments.Location = new System.Drawing.Point(208, 24);
            this.tbCommandLineArguments.Name = "tbCommandLineArguments";
            this.tbCommandLineArguments.Size = new System.Drawing.Size(280, 20);
            this.tbCommandLineArguments.TabIndex = 1;
            this.tbCommandLineArguments.Text = "CommandLineArguments";
            this.tbCommandLineArguments.TextChanged += new System.EventHandler(this.tbCommandLineArguments_TextChanged);
            // 
            // gbAdvanced
            // 
            this.gbAdvanced.Controls.Add(this.lblBaseAddress);
            this.gbAdvanced.Controls.Add(this.lblFileAlignment);
            this.gbAdvanced.Controls.Add(this.tbFileAlignment);
            this.gbAdvanced.Controls.Add(this.cbDoNotUseMscorlib);
            this.gbAdvanced.Controls.Add(this.tbBaseAddress);
            this.gbAdvanced.Cursor = System.Windows.Forms.Cursors.Default;
            this.gbAdvanced.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.gbAdvanced.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbAdvanced.Location = new System.Drawing.Point(0, 320);
            this.gbAdvanced.Name = "gbAdvanced";
            this.gbAdvanced.Size = new System.Drawing.Size(504, 96);
            this.gbAdvanced.TabIndex = 2;
            this.gbAdvanced.TabStop = false;
            this.gbAdvanced.Text = "Advanced";
            // 
            // lblBaseAddress
            // 
            this.lblBaseAddress.Location = new System.Drawing.Point(16, 64);
            this.lblBaseAddress.Name = "lblBaseAddress";
            this.lblBaseAddress.Size = new System.Drawing.Size(192, 24);
            this.lblBaseAddress.TabIndex = 5;
            this.lblBaseAddress.Text = "Base Address";
            this.lblBaseAddress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblFileAlignment
            // 
            this.lblFileAlignment.Location = new System.Drawing.Point(16, 40);
            this.lblFileAlignment.Name = "lblFileAlignment";
            this.lblFileAlignment.Size = new System.Drawing.Size(192, 24);
            this.lblFileAlignment.TabIndex = 4;
            this.lblFileAlignment.Text = "File Alignment";
            this.lblFileAlignment.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbFileAlignment
            // 
            this.tbFileAlignment.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.tbFileAlignment.Location = new System.Drawing.Point(208, 40);
            this.tbFileAlignment.Name = "tbFileAlignment";
            this.tbFileAlignment.Size = new System.Drawing.Size(120, 20);
            this.tbFileAlignment.TabIndex = 2;
            this.tbFileAlignment.Text = "FileAlignment";
            this.tbFileAlignment.TextChanged += new System.EventHandler(this.tbFileAlignment_TextChanged);
            // 
            // cbDoNotUseMscorlib
            // 
            this.cbDoNotUseMscorlib.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.cbDoNotUseMscorlib.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbDoNotUseMscorlib.Location = new System.Drawing.Point(16, 16);
            this.cbDoNotUseMscorlib.Name = "cbDoNotUseMscorlib";
            this.cbDoNotUseMscorlib.Size = new System.Drawing.Size(472, 24);
            this.cbDoNotUseMscorlib.TabIndex = 0;
            this.cbDoNotUseMscorlib.Text = "Do Not Use Mscorlib";
            // 
            // tbBaseAddress
            // 
            this.tbBaseAddress.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.tbBaseAddress.Location = new System.Drawing.Point(208, 64);
            this.tbBaseAddress.Name = "tbBaseAddress";
            this.tbBaseAddress.Size = new System.Drawing.Size(120, 20);
            this.tbBaseAddress.TabIndex = 3;
            this.tbBaseAddress.Text = "BaseAddress";
            this.tbBaseAddress.TextChanged += new System.EventHandler(this.tbBaseAddress_TextChanged);
            // 
            // ProjectConfigurationPropertiesEditor
            // 
            this.Controls.Add(this.gbDebugging);
            this.Controls.Add(this.gbAdvanced);
            this.Controls.Add(this.gbDebug);
            this.Name = "ProjectConfigurationPropertiesEditor";
            this.Size = new System.Drawing.Size(504, 416);
            this.gbDebug.ResumeLayout(false);
            this.gbDebugging.ResumeLayout(false);
            this.gbAdvanced.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private void tbDefineConstants_TextChanged(object sender, EventArgs e) {

        }

        private void tbFileAlignment_TextChanged(object sender, EventArgs e) {

        }

        private void tbBaseAddress_TextChanged(object sender, EventArgs e) {

        }

        private void tbDocumentationFile_TextChanged(object sender, EventArgs e) {

        }

        private void tbWorkingDirectory_TextChanged(object sender, EventArgs e) {

        }

        private void tbCommandLineArguments_TextChanged(object sender, EventArgs e) {

        }

        private void cbWarningLevel_SelectedIndexChanged(object sender, EventArgs e) {

        }

        /// <summary>
        /// Prefixes the key with the full type name, so "gbDebug.Text" is looked up as
        /// "MELMEREN.IDE.Controls.ProjectConfigurationPropertiesEditor.gbDebug.Text".
        /// </summary>
        protected string GetString(string value) {
            return LocalizationManager.GetString(typeof(ProjectConfigurationPropertiesEditor).FullName + "." + value);
        }

        /// <summary>
        /// Calls the base first, then retitles the labels, check boxes and group boxes. The
        /// warning-level item texts are not touched here and only change on the next
        /// LoadConfiguration.
        /// </summary>
        protected override void OnLocalizationChanged(EventArgs e) {
            base.OnLocalizationChanged (e);
            lblBaseAddress.Text = GetString("lblBaseAddress.Text");
            lblCommandLineArguments.Text = GetString("lblCommandLineArguments.Text");
            lblDefineConstants.Text = GetString("lblDefineConstants.Text");
            lblDocumentationFile.Text = GetString("lblDocumentationFile.Text");
            lblFileAlignment.Text = GetString("lblFileAlignment.Text");
            lblSupressSpecificWarnings.Text = GetString("lblSupressSpecificWarnings.Text");
            lblWarningLevel.Text = GetString("lblWarningLevel.Text");
            lblWorkingDirectory.Text = GetString("lblWorkingDirectory.Text");
            cbAllowUnsafeBlocks.Text = GetString("cbAllowUnsafeBlocks.Text");
            cbCheckForOverflowUnderflow.Text = GetString("cbCheckForOverflowUnderflow.Text");
            cbDebugSymbols.Text = GetString("cbDebugSymbols.Text");
            cbDoNotUseMscorlib.Text = GetString("cbDoNotUseMscorlib.Text");
            cbOptimize.Text = GetString("cbOptimize.Text");
            cbTreatWarningsAsErrors.Text = GetString("cbTreatWarningsAsErrors.Text");
            gbAdvanced.Text = GetString("gbAdvanced.Text");
            gbDebug.Text = GetString("gbDebug.Text");
            gbDebugging.Text = GetString("gbDebugging.Text");
        }

        /// <summary>
        /// A null argument throws before any control is changed, so that failure leaves the editor
        /// as it was.
        /// </summary>
        public void LoadConfiguration(ProjectConfiguration c) {
            if(c == null) {
                throw new ArgumentNullException(nameof(c));
            }
            // Invariant culture keeps the text free of group separators: 4194304 appears as
            // "4194304", which SaveConfiguration parses back with the same culture.
            tbBaseAddress.Text = c.BaseAddress.ToString(System.Globalization.CultureInfo.InvariantCulture);
            tbCommandLineArguments.Text = c.CommandLineArguments;
            tbDefineConstants.Text = c.DefineConstants;
            tbDocumentationFile.Text = c.DocumentationFile;
            tbFileAlignment.Text = c.FileAlignment.ToString(System.Globalization.CultureInfo.InvariantCulture);
            tbSuppressSpecificWarnings.Text = c.SuppressSpecificWarnings;
            tbWorkingDirectory.Text = c.WorkingDirectory;
            cbAllowUnsafeBlocks.Checked = c.AllowUnsafeBlocks;
            cbCheckForOverflowUnderflow.Checked = c.CheckForOverflowUnderflow;
            cbDebugSymbols.Checked = c.DebugSymbols;
            cbDoNotUseMscorlib.Checked = c.DoNotUseMscorlib;
            cbOptimize.Checked = c.Optimize;
            cbTreatWarningsAsErrors.Checked = c.TreatWarningsAsErrors;
            // Clearing first stops repeated loads from appending five more entries each time. The
            // item order 0 to 4 is what maps the selected index to the numeric warning level.
            cbWarningLevel.Items.Clear();
            cbWarningLevel.Items.Add (GetString ("cbWarningLevel0.Text"));
            cbWarningLevel.Items.Add (GetString ("cbWarningLevel1.Text"));
            cbWarningLevel.Items.Add (GetString ("cbWarningLevel2.Text"));
            cbWarningLevel.Items.Add (GetString ("cbWarningLevel3.Text"));
            cbWarningLevel.Items.Add (GetString ("cbWarningLevel4.Text"));
            // The list holds exactly five items here, so a WarningLevel outside 0 to 4 other than
            // -1 makes the ComboBox throw ArgumentOutOfRangeException. The controls set above keep
            // their new values.
            cbWarningLevel.SelectedIndex = c.WarningLevel;
        }

        /// <summary>
        /// Writes every control into the given configuration; check box states and plain text are
        /// copied as they are.
        /// </summary>
        public void SaveConfiguration(ProjectConfiguration c) {
            if(c == null) {
                throw new ArgumentNullException(nameof(c));
            }
            c.AllowUnsafeBlocks = cbAllowUnsafeBlocks.Checked;
            // Text that does not parse, such as "0x400000" or an empty box, is reported as
            // nonfatal and leaves c.BaseAddress unchanged, while the remaining fields are still
            // saved.
            try {
                c.BaseAddress = Int64.Parse(tbBaseAddress.Text, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch(Exception ex) {
                MELMEREN.XUtility.ErrorReportingLogger.ReportNonfatalException(ex);
            }
            c.CheckForOverflowUnderflow = cbCheckForOverflowUnderflow.Checked;
            c.CommandLineArguments = tbCommandLineArguments.Text;
            c.DebugSymbols = cbDebugSymbols.Checked;
            c.DefineConstants = tbDefineConstants.Text;
            c.DocumentationFile = tbDocumentationFile.Text;
            c.DoNotUseMscorlib = cbDoNotUseMscorlib.Checked;
            // Same handling as the base address: unparsable text keeps the previous FileAlignment.
            try {
                c.FileAlignment = Int64.Parse(tbFileAlignment.Text, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch(Exception ex) {
                MELMEREN.XUtility.ErrorReportingLogger.ReportNonfatalException(ex);
            }
            c.Optimize = cbOptimize.Checked;
            c.SuppressSpecificWarnings = tbSuppressSpecificWarnings.Text;
            c.TreatWarningsAsErrors = cbTreatWarningsAsErrors.Checked;
            // With nothing selected, SelectedIndex is -1, and that value is stored as it is.
            c.WarningLevel = cbWarningLevel.SelectedIndex;
            c.WorkingDirectory = tbWorkingDirectory.Text;
            return;
        }

        /// <summary>
        /// Fills a new ProjectConfiguration built with all-null constructor arguments. A numeric
        /// field that fails to parse keeps whatever value that constructor gave it.
        /// </summary>
        public ProjectConfiguration SaveConfiguration() {
            ProjectConfiguration c = new ProjectConfiguration(null, null, null, null);
            SaveConfiguration(c);
            return c;
        }
    }
}
