/*
 * Provides the options page that edits the text editor's shared settings object,
 * TextEditor.TextEditorSettings.DefaultInstance. OnReset copies the stored font, tab, completion
 * and editing options into the controls, and OnCommit parses them back, writes them to that object
 * and calls Save once at the end. Change handlers mark the page dirty. Font edits also rebuild a
 * preview font shown only in the sample label. The suspend flag is raised while OnReset fills the
 * controls, so the font handler ignores events caused by those assignments. Numbers are formatted
 * and parsed with the current UI culture in both directions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

namespace MELMEREN.IDE.Controls {
    /// <summary>
    /// Overrides the base page's name, localization, reset and commit hooks; the controls are
    /// created in InitializeComponent and declared at the end of the class.
    /// </summary>
    public class TextEditorSettingsPage : SettingsPageControl {
        private System.ComponentModel.Container components;
        /// <summary>
        /// True only inside OnReset's try block; only fontSettings_Changed checks it, and the
        /// finally block clears it even if reading settings throws.
        /// </summary>
        private bool suspend;
        #region Constructor
        public TextEditorSettingsPage() {
            InitializeComponent();
        }
        #endregion
        #region Destructor
        /// <summary>
        /// The designer container is disposed only on an explicit dispose, but the base call always
        /// runs so child controls are released too.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region PageName
        /// <summary>
        /// Gets the page name.
        /// </summary>
        /// <value>The page name.</value>
        public override string PageName {
            get {
                // Looked up on every access, so the name follows the current language without
                // caching.
                return MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.IDE.Controls.TextEditorSettingsPage.PageName");
            }
        }
        #endregion
        #region OnLocalizationChanged
        /// <summary>
        /// Raises the <see cref="LocalizationChanged"/> event.
        /// </summary>
        /// <param name="e">The data for this event.</param>
        protected internal override void OnLocalizationChanged(EventArgs e) {
            // Calls the base first, then replaces the designer's English captions; each key is the
            // namespace, class and control name followed by ".Text".
            base.OnLocalizationChanged(e);

            gbFont.Text = Localization.LocalizationManager.GetString("MELMEREN.IDE.Controls.TextEditorSettingsPage.gbFont.Text");
            lblFontName.Text = Localization.LocalizationManager.GetString("MELMEREN.IDE.Controls.TextEditorSettingsPage.lblFontName.Text");
            lblFontSize.Text = Localization.LocalizationManager.GetString("MELMEREN.IDE.Controls.TextEditorSettingsPage.lblFontSize.Text");
            lblFontSample.Text = Localization.LocalizationManager.GetString("MELMEREN.IDE.Controls.TextEditorSettingsPage.lblFontSample.Text");
            gbTabs.Text = Localization.LocalizationManager.GetString("MELMEREN.IDE.Controls.TextEditorSettingsPage.gbTabs.Text");
            rbInsertSpaces.Text = Localization.LocalizationManager.GetString("MELMEREN.IDE.Controls.TextEditorSettingsPage.rbInsertSpaces.Text");
            rbKeepTabs.Text = Localization.LocalizationManager.GetString("MELMEREN.IDE.Controls.TextEditorSettingsPage.rbKeepTabs.Text");
            lblTabSize.Text = Localization.LocalizationManager.GetString("MELMEREN.IDE.Controls.TextEditorSettingsPage.lblTabSize.Text");
            gbCodeCompletion.Text = Localization.LocalizationManager.GetString("MELMEREN.IDE.Controls.TextEditorSettingsPage.gbCodeCompletion.Text");
            cboxAutoListMembers.Text = Localization.LocalizationManager.GetString("MELMEREN.IDE.Controls.TextEditorSettingsPage.cboxAutoListMembers.Text");
            cboxAutoListParameters.Text = Localization.LocalizationManager.GetString("MELMEREN.IDE.Controls.TextEditorSettingsPage.cboxAutoListParameters.Text");
            lblAutoDelay.Text = Localization.LocalizationManager.GetString("MELMEREN.IDE.Controls.TextEditorSettingsPage.lblAutoDelay.Text");
            cboxVirtualSpace.Text = Localization.LocalizationManager.GetString("MELMEREN.IDE.Controls.TextEditorSettingsPage.cboxVirtualSpace.Text");
            cboxAdvancedMembers.Text = Localization.LocalizationManager.GetString("MELMEREN.IDE.Controls.TextEditorSettingsPage.cboxAdvancedMembers.Text");
        }
        #endregion
        #region OnReset
        /// <summary>
        /// Called when the form needs to reset its values.
        /// </summary>
        protected internal override void OnReset() {
            try {
                // Must be set before any control is touched, because the following assignments
                // raise SelectedIndexChanged and TextChanged on the font controls.
                suspend = true;
                Font f = TextEditor.TextEditorSettings.DefaultInstance.Font;
                cbFontName.SelectedFontFamily = f.FontFamily;
                cbFontSize.Text = f.Size.ToString(CultureInfo.CurrentUICulture);
                // The sample shows the stored font object itself rather than a rebuilt one.
                mlblFontSample.Font = f;
                rbKeepTabs.Checked = TextEditor.TextEditorSettings.DefaultInstance.KeepTabs;
                // Set explicitly because unchecking one radio button does not check the other;
                // this keeps exactly one checked when KeepTabs is false.
                rbInsertSpaces.Checked = !rbKeepTabs.Checked;
                // Formatted with the UI culture so the same text parses back in OnCommit.
                cbTabSize.Text = TextEditor.TextEditorSettings.DefaultInstance.TabStop.ToString(CultureInfo.CurrentUICulture);
                cboxAutoListMembers.Checked = TextEditor.TextEditorSettings.DefaultInstance.AutoListMembers;
                cboxAutoListParameters.Checked = TextEditor.TextEditorSettings.DefaultInstance.AutoListParameters;
                cbTabSize.Text = TextEditor.TextEditorSettings.DefaultInstance.TabStop.ToString(CultureInfo.CurrentUICulture);
                cbAutoDelay.Text = TextEditor.TextEditorSettings.DefaultInstance.AutoListDelay.ToString(CultureInfo.CurrentUICulture);
                cboxVirtualSpace.Checked = TextEditor.TextEditorSettings.DefaultInstance.EnableVirtualSpace;
                cboxAdvancedMembers.Checked = TextEditor.TextEditorSettings.DefaultInstance.ShowAdvancedMembers;
            }
            finally {
                suspend = false;
            }
        }
        #endregion
        #region OnCommit
        /// <summary>
        /// Called when the form needs to commit its values.
        /// </summary>
        protected internal override void OnCommit() {
            // Editor font
            Font oldFont = TextEditor.TextEditorSettings.DefaultInstance.Font;
            // Accepts surrounding whitespace and a decimal point only, with no sign or group
            // separator; for example " 10.5 " gives 10.5 where "." is the decimal separator, while
            // "" or "-3" throws and falls back below.
            float fontSize;
            try {
                fontSize = float.Parse(cbFontSize.Text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentUICulture.NumberFormat);
            }
            catch (Exception ex) {
                // On a bad size the error is logged, the stored size is used and the box text is
                // reset to it, so commit continues.
                XUtility.ErrorReportingLogger.ReportNonfatalException(ex);
                fontSize = TextEditor.TextEditorSettings.DefaultInstance.Font.Size;
                cbFontSize.Text = fontSize.ToString(CultureInfo.CurrentUICulture);
            }
            // Null when no family is chosen; the stored family is kept in that case.
            FontFamily fontFamily = cbFontName.SelectedFontFamily;
            if (fontFamily == null) {
                fontFamily = oldFont.FontFamily;
            }
            // A new font is built only when family or size differs from the stored font; otherwise
            // the stored font stays as it is.
            if (oldFont.FontFamily != fontFamily || oldFont.Size != fontSize) {
                Font newDefaultFont = null; 
                // Tries styles in the order Regular, Bold, Italic, Strikeout, Underline and uses
                // the first the family supports; if none is available, newDefaultFont stays null
                // and the stored font is left unchanged.
                if (fontFamily.IsStyleAvailable(FontStyle.Regular)) {    // Create regular
                    newDefaultFont = XUtility.XFontUtility.CreateFont(fontFamily.Name, fontSize);
                }
                else if (fontFamily.IsStyleAvailable(FontStyle.Bold)) {    // Create bold
                    newDefaultFont = XUtility.XFontUtility.CreateFont(fontFamily.Name, fontSize, FontStyle.Bold);
                }
                else if (fontFamily.IsStyleAvailable(FontStyle.Italic)) {    // Create italic
                    newDefaultFont = XUtility.XFontUtility.CreateFont(fontFamily.Name, fontSize, FontStyle.Italic);
                }
                else if (fontFamily.IsStyleAvailable(FontStyle.Strikeout)) {    // Create strikeout
                    newDefaultFont = XUtility.XFontUtility.CreateFont(fontFamily.Name, fontSize, FontStyle.Strikeout);
                }
                else if (fontFamily.IsStyleAvailable(FontStyle.Underline)) {    // Create Underline
                    newDefaultFont = XUtility.XFontUtility.CreateFont(fontFamily.Name, fontSize, FontStyle.Underline);
                }
                if (newDefaultFont != null) {
                    TextEditor.TextEditorSettings.DefaultInstance.Font = newDefaultFont;
                }
            }
            // Tabs
            TextEditor.TextEditorSettings.DefaultInstance.KeepTabs = rbKeepTabs.Checked;
            // Integer only: no decimal point or sign, so "4.0" or "" fails; the error is logged,
            // the stored TabStop is kept and the box text is restored to it.
            try {
                TextEditor.TextEditorSettings.DefaultInstance.TabStop = int.Parse(cbTabSize.Text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.CurrentUICulture.NumberFormat);
            }
            catch (Exception ex) {
                XUtility.ErrorReportingLogger.ReportNonfatalException(ex);
                cbTabSize.Text = TextEditor.TextEditorSettings.DefaultInstance.TabStop.ToString(CultureInfo.CurrentUICulture);
            }
            // Code completion
            TextEditor.TextEditorSettings.DefaultInstance.AutoListMembers = cboxAutoListMembers.Checked;
            TextEditor.TextEditorSettings.DefaultInstance.AutoListParameters = cboxAutoListParameters.Checked;
            // Parsed like the tab size; a bad delay such as "0.5" keeps the stored AutoListDelay
            // and restores the box text.
            try {
                TextEditor.TextEditorSettings.DefaultInstance.AutoListDelay = int.Parse(cbAutoDelay.Text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.CurrentUICulture.NumberFormat);
            }
            catch (Exception ex) {
                XUtility.ErrorReportingLogger.ReportNonfatalException(ex);
                cbAutoDelay.Text = TextEditor.TextEditorSettings.DefaultInstance.AutoListDelay.ToString(CultureInfo.CurrentUICulture);
            }
            // Virtual space
            TextEditor.TextEditorSettings.DefaultInstance.EnableVirtualSpace = cboxVirtualSpace.Checked;
            TextEditor.TextEditorSettings.DefaultInstance.ShowAdvancedMembers = cboxAdvancedMembers.Checked;
            // Runs after every assignment, even when a parse above failed, so one save persists
            // all accepted values.
            TextEditor.TextEditorSettings.DefaultInstance.Save();
        }
        #endregion
        #region InitializeComponent
        /// <summary>
        /// Designer layout. The font name and size controls, including their Leave events, go to
        /// fontSettings_Changed; every other editable control goes to settings_Changed. The texts
        /// "8", "2" and "500" show only until OnReset runs.
        /// </summary>
        private void InitializeComponent() {
            this.cbFontName = new MELMEREN.Windows.Forms.FontComboBox();
            this.cboxVirtualSpace = new System.Windows.Forms.CheckBox();
            this.lblTabSize = new System.Windows.Forms.Label();
            this.gbFont = new System.Windows.Forms.GroupBox();
            this.cbFontSize = new System.Windows.Forms.ComboBox();
            this.mlblFontSample = new MELMEREN.Windows.Forms.MarkupLabel();
            this.lblFontSample = new System.Windows.Forms.Label();
            this.lblFontSize = new System.Windows.Forms.Label();
            this.lblFontName = new System.Windows.Forms.Label();
            this.rbInsertSpaces = new System.Windows.Forms.RadioButton();
            this.rbKeepTabs = new System.Windows.Forms.RadioButton();
            this.gbTabs = new System.Windows.Forms.GroupBox();
            this.cbTabSize = new System.Windows.Forms.ComboBox();
            this.gbCodeCompletion = new System.Windows.Forms.GroupBox();
            this.cbAutoDelay = new System.Windows.Forms.ComboBox();
            this.lblAutoDelay = new System.Windows.Forms.Label();
            this.cboxAutoListParameters = new System.Windows.Forms.CheckBox();
            this.cboxAutoListMembers = new System.Windows.Forms.CheckBox();
            this.cboxAdvancedMembers = new System.Windows.Forms.CheckBox();
            this.gbFont.SuspendLayout();
            this.gbTabs.SuspendLayout();
            this.gbCodeCompletion.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbFontName
            // 
            this.cbFontName.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.cbFontName.BackColor = System.Drawing.SystemColors.Window;
            this.cbFontName.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cbFontName.Location = new System.Drawing.Point(8, 40);
            this.cbFontName.Name = "cbFontName";
            this.cbFontName.Size = new System.Drawing.Size(320, 21);
            this.cbFontName.TabIndex = 1;
            this.cbFontName.Leave += new System.EventHandler(this.fontSettings_Changed);
            this.cbFontName.SelectedIndexChanged += new System.EventHandler(this.fontSettings_Changed);
            // 
            // cboxVirtualSpace
            // 
            this.cboxVirtualSpace.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.cboxVirtualSpace.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cboxVirtualSpace.Location = new System.Drawing.Point(16, 256);
            this.cboxVirtualSpace.Name = "cboxVirtualSpace";
            this.cboxVirtualSpace.Size = new System.Drawing.Size(192, 24);
            this.cboxVirtualSpace.TabIndex = 3;
            this.cboxVirtualSpace.Text = "Enable &virtual space";
            this.cboxVirtualSpace.CheckedChanged += new System.EventHandler(this.settings_Changed);
            // 
            // lblTabSize
            // 
            this.lblTabSize.Location = new System.Drawing.Point(8, 64);
            this.lblTabSize.Name = "lblTabSize";
            this.lblTabSize.Size = new System.Drawing.Size(112, 20);
            this.lblTabSize.TabIndex = 2;
            this.lblTabSize.Text = "&Tab size:";
            this.lblTabSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gbFont
            // 
            this.gbFont.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.gbFont.Controls.Add(this.cbFontSize);
            this.gbFont.Controls.Add(this.mlblFontSample);
            this.gbFont.Controls.Add(this.lblFontSample);
            this.gbFont.Controls.Add(this.lblFontSize);
            this.gbFont.Controls.Add(this.cbFontName);
            this.gbFont.Controls.Add(this.lblFontName);
            this.gbFont.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbFont.Location = new System.Drawing.Point(8, 8);
            this.gbFont.Name = "gbFont";
            this.gbFont.Size = new System.Drawing.Size(424, 136);
            this.gbFont.TabIndex = 0;
            this.gbFont.TabStop = false;
            this.gbFont.Text = "Font";
            // 
            // cbFontSize
            // 
            this.cbFontSize.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.cbFontSize.Items.AddRange(new object[] {
            "6",
            "7",
            "8",
            "9",
            "10",
            "11",
            "12",
            "13",
            "14",
            "15",
            "16",
            "17",
            "18",
            "19",
            "20",
            "21",
            "22",
            "23",
            "24"});
            this.cbFontSize.Location = new System.Drawing.Point(336, 40);
            this.cbFontSize.Name = "cbFontSize";
            this.cbFontSize.Size = new System.Drawing.Size(80, 21);
            this.cbFontSize.TabIndex = 3;
            this.cbFontSize.Text = "8";
            this.cbFontSize.TextChanged += new System.EventHandler(this.fontSettings_Changed);
            this.cbFontSize.SelectedIndexChanged += new System.EventHandler(this.fontSettings_Changed);
            this.cbFontSize.Leave += new System.EventHandler(this.fontSettings_Changed);
            // 
            // mlblFontSample
            // 
            this.mlblFontSample.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.mlblFontSample.BackColor = System.Drawing.SystemColors.Window;
            this.mlblFontSample.BorderColor = System.Drawing.SystemColors.ControlDarkDark;
            this.mlblFontSample.BorderStyle = MELMEREN.Windows.Forms.BorderStyle.FixedSingle;
            this.mlblFontSample.Location = new System.Drawing.Point(8, 88);
            this.mlblFontSample.MarginBottomRight = new System.Drawing.Point(0, 0);
            this.mlblFontSample.MarginTopLeft = new System.Drawing.Point(0, 0);
            this.mlblFontSample.Name = "mlblFontSample";
            this.mlblFontSample.Size = new System.Drawing.Size(408, 40);
            this.mlblFontSample.TabIndex = 5;
            this.mlblFontSample.Text = " AaBbCcXxYyZz";
            this.mlblFontSample.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            // 
            // lblFontSample
            // 
            this.lblFontSample.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.lblFontSample.Location = new System.Drawing.Point(8, 64);
            this.lblFontSample.Name = "lblFontSample";
            this.lblFontSample.Size = new System.Drawing.Size(320, 23);
            this.lblFontSample.TabIndex = 4;
            this.lblFontSample.Text = "Sample:";
            this.lblFontSample.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // lblFontSize
            // 
            this.lblFontSize.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.lblFontSize.Location = new System.Drawing.Point(336, 16);
            this.lblFontSize.Name = "lblFontSize";
            this.lblFontSize.Size = new System.Drawing.Size(80, 23);
            this.lblFontSize.TabIndex = 2;
            this.lblFontSize.Text = "&Size:";
            this.lblFontSize.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // lblFontName
            // 
            this.lblFontName.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.lblFontName.Location = new System.Drawing.Point(8, 16);
            this.lblFontName.Name = "lblFontName";
            this.lblFontName.Size = new System.Drawing.Size(320, 23);
            this.lblFontName.TabIndex = 0;
            this.lblFontName.Text = "&Name:";
            this.lblFontName.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // rbInsertSpaces
            // 
            this.rbInsertSpaces.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbInsertSpaces.Location = new System.Drawing.Point(8, 16);
            this.rbInsertSpaces.Name = "rbInsertSpaces";
            this.rbInsertSpaces.Size = new System.Drawing.Size(192, 24);
            this.rbInsertSpaces.TabIndex = 0;
            this.rbInsertSpaces.Text = "Insert s&paces";
            this.rbInsertSpaces.CheckedChanged += new System.EventHandler(this.settings_Changed);
            // 
            // rbKeepTabs
            // 
            this.rbKeepTabs.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbKeepTabs.Location = new System.Drawing.Point(8, 40);
            this.rbKeepTabs.Name = "rbKeepTabs";
            this.rbKeepTabs.Size = new System.Drawing.Size(192, 24);
            this.rbKeepTabs.TabIndex = 1;
            this.rbKeepTabs.Text = "&Keep tabs";
            this.rbKeepTabs.CheckedChanged += new System.EventHandler(this.settings_Changed);
            // 
            // gbTabs
            // 
            this.gbTabs.Controls.Add(this.cbTabSize);
            this.gbTabs.Controls.Add(this.lblTabSize);
            this.gbTabs.Controls.Add(this.rbKeepTabs);
            this.gbTabs.Controls.Add(this.rbInsertSpaces);
            this.gbTabs.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbTabs.Location = new System.Drawing.Point(8, 152);
            this.gbTabs.Name = "gbTabs";
            this.gbTabs.Size = new System.Drawing.Size(208, 96);
            this.gbTabs.TabIndex = 1;
            this.gbTabs.TabStop = false;
            this.gbTabs.Text = "Tabs";
            // 
            // cbTabSize
            // 
            this.cbTabSize.Items.AddRange(new object[] {
            "2",
            "4",
            "6",
            "8"});
            this.cbTabSize.Location = new System.Drawing.Point(120, 64);
            this.cbTabSize.Name = "cbTabSize";
            this.cbTabSize.Size = new System.Drawing.Size(80, 21);
            this.cbTabSize.TabIndex = 3;
            this.cbTabSize.Text = "2";
            this.cbTabSize.TextChanged += new System.EventHandler(this.settings_Changed);
            // 
            // gbCodeCompletion
            // 
            this.gbCodeCompletion.Controls.Add(this.cbAutoDelay);
            this.gbCodeCompletion.Controls.Add(this.lblAutoDelay);
            this.gbCodeCompletion.Controls.Add(this.cboxAutoListParameters);
            this.gbCodeCompletion.Controls.Add(this.cboxAutoListMembers);
            this.gbCodeCompletion.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbCodeCompletion.Location = new System.Drawing.Point(224, 152);
            this.gbCodeCompletion.Name = "gbCodeCompletion";
            this.gbCodeCompletion.Size = new System.Drawing.Size(208, 96);
            this.gbCodeCompletion.TabIndex = 2;
            this.gbCodeCompletion.TabStop = false;
            this.gbCodeCompletion.Text = "Completion";
            // 
            // cbAutoDelay
            // 
            this.cbAutoDelay.Items.AddRange(new object[] {
            "100",
            "200",
            "300",
            "400",
            "500",
            "1000",
            "2000"});
            this.cbAutoDelay.Location = new System.Drawing.Point(120, 64);
            this.cbAutoDelay.Name = "cbAutoDelay";
            this.cbAutoDelay.Size = new System.Drawing.Size(80, 21);
            this.cbAutoDelay.TabIndex = 5;
            this.cbAutoDelay.Text = "500";
            this.cbAutoDelay.TextChanged += new System.EventHandler(this.settings_Changed);
            // 
            // lblAutoDelay
            // 
            this.lblAutoDelay.Location = new System.Drawing.Point(8, 64);
            this.lblAutoDelay.Name = "lblAutoDelay";
            this.lblAutoDelay.Size = new System.Drawing.Size(112, 20);
            this.lblAutoDelay.TabIndex = 4;
            this.lblAutoDelay.Text = "&Delay (ms):";
            this.lblAutoDelay.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cboxAutoListParameters
            // 
            this.cboxAutoListParameters.Checked = true;
            this.cboxAutoListParameters.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cboxAutoListParameters.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cboxAutoListParameters.Location = new System.Drawing.Point(8, 40);
            this.cboxAutoListParameters.Name = "cboxAutoListParameters";
            this.cboxAutoListParameters.Size = new System.Drawing.Size(192, 24);
            this.cboxAutoListParameters.TabIndex = 1;
            this.cboxAutoListParameters.Text = "Auto list &parameters";
            this.cboxAutoListParameters.CheckedChanged += new System.EventHandler(this.settings_Changed);
            // 
            // cboxAutoListMembers
            // 
            this.cboxAutoListMembers.Checked = true;
            this.cboxAutoListMembers.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cboxAutoListMembers.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cboxAutoListMembers.Location = new System.Drawing.Point(8, 16);
            this.cboxAutoListMembers.Name = "cboxAutoListMembers";
            this.cboxAutoListMembers.Size = new System.Drawing.Size(192, 24);
            this.cboxAutoListMembers.TabIndex = 0;
            this.cboxAutoListMembers.Text = "&Auto list members";
            this.cboxAutoListMembers.CheckedChanged += new System.EventHandler(this.settings_Changed);
            // 
            // cboxAdvancedMembers
            // 
            this.cboxAdvancedMembers.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cboxAdvancedMembers.Location = new System.Drawing.Point(232, 256);
            this.cboxAdvancedMembers.Name = "cboxAdvancedMembers";
            this.cboxAdvancedMembers.Size = new System.Drawing.Size(192, 24);
            this.cboxAdvancedMembers.TabIndex = 4;
            this.cboxAdvancedMembers.Text = "Show advanced members";
            this.cboxAdvancedMembers.CheckedChanged += new System.EventHandler(this.settings_Changed);
            // 
            // TextEditorSettingsPage
            // 
            this.Controls.Add(this.cboxAdvancedMembers);
            this.Controls.Add(this.gbCodeCompletion);
            this.Controls.Add(this.gbTabs);
            this.Controls.Add(this.gbFont);
            this.Controls.Add(this.cboxVirtualSpace);
            this.Name = "TextEditorSettingsPage";
            this.Size = new System.Drawing.Size(440, 288);
            this.Resize += new System.EventHandler(this.TextEditorSettingsPage_Resize);
            this.gbFont.ResumeLayout(false);
            this.gbTabs.ResumeLayout(false);
            this.gbCodeCompletion.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// Ignores suspend, so checkbox and text changes made by OnReset also set IsDirty.
        /// </summary>
        private void settings_Changed(object sender, EventArgs e) {
            IsDirty = true;
        }
        /// <summary>
        /// Builds a preview font with the same steps as OnCommit but assigns it only to the sample
        /// label; the settings object is never written here.
        /// </summary>
        private void fontSettings_Changed(object sender, EventArgs e) {
            if (suspend) return;
            IsDirty = true;
            Font oldFont = TextEditor.TextEditorSettings.DefaultInstance.Font;
            float fontSize;
            try {
                fontSize = float.Parse(cbFontSize.Text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentUICulture.NumberFormat);
            }
            catch (Exception ex) {
                XUtility.ErrorReportingLogger.ReportNonfatalException(ex);
                fontSize = TextEditor.TextEditorSettings.DefaultInstance.Font.Size;
                // Setting the text re-raises TextChanged, so this handler runs once more with the
                // stored size, which parses.
                cbFontSize.Text = fontSize.ToString(CultureInfo.CurrentUICulture);
            }
            FontFamily fontFamily = cbFontName.SelectedFontFamily;
            if (fontFamily == null) {
                fontFamily = oldFont.FontFamily;
            }
            // Compared against the stored font, not the current preview; when the values match the
            // stored ones, the sample keeps whatever font it last received.
            if (oldFont.FontFamily != fontFamily || oldFont.Size != fontSize) {
                Font newFont = null;
                if (fontFamily.IsStyleAvailable(FontStyle.Regular)) {    // Create regular
                    newFont = XUtility.XFontUtility.CreateFont(fontFamily.Name, fontSize);
                }
                else if (fontFamily.IsStyleAvailable(FontStyle.Bold)) {    // Create bold
                    newFont = XUtility.XFontUtility.CreateFont(fontFamily.Name, fontSize, FontStyle.Bold);
                }
                else if (fontFamily.IsStyleAvailable(FontStyle.Italic)) {    // Create italic
                    newFont = XUtility.XFontUtility.CreateFont(fontFamily.Name, fontSize, FontStyle.Italic);
                }
                else if (fontFamily.IsStyleAvailable(FontStyle.Strikeout)) {    // Create strikeout
                    newFont = XUtility.XFontUtility.CreateFont(fontFamily.Name, fontSize, FontStyle.Strikeout);
                }
                else if (fontFamily.IsStyleAvailable(FontStyle.Underline)) {    // Create Underline
                    newFont = XUtility.XFontUtility.CreateFont(fontFamily.Name, fontSize, FontStyle.Underline);
                }
                if (newFont != null) {
                    mlblFontSample.Font = newFont;
                }
            }
        }

        private void TextEditorSettingsPage_Resize(object sender, EventArgs e) {
            // Keeps the two side-by-side group boxes equal in width with a gap equal to the left
            // margin; with the designer values, Left 224 and 8 give 224 - 16 = 208, so tabs spans
            // 8 to 216 and the gap is 216 to 224.
            int maxWidth = gbCodeCompletion.Left - 2 * gbTabs.Left;
            gbTabs.Width = maxWidth;
            gbCodeCompletion.Width = maxWidth;
        }
        #endregion

        /// <summary>
        /// SelectedFontFamily can be null; readers fall back to the stored family.
        /// </summary>
        private MELMEREN.Windows.Forms.FontComboBox cbFontName;
        private System.Windows.Forms.CheckBox cboxVirtualSpace;
        private System.Windows.Forms.Label lblTabSize;
        private System.Windows.Forms.GroupBox gbFont;
        private System.Windows.Forms.RadioButton rbInsertSpaces;
        private System.Windows.Forms.RadioButton rbKeepTabs;
        private System.Windows.Forms.GroupBox gbTabs;
        /// <summary>
        /// Free-form text, so any string can reach the float parse in OnCommit and
        /// fontSettings_Changed.
        /// </summary>
        private System.Windows.Forms.ComboBox cbFontSize;
        private System.Windows.Forms.ComboBox cbTabSize;
        private System.Windows.Forms.GroupBox gbCodeCompletion;
        private System.Windows.Forms.CheckBox cboxAutoListMembers;
        private System.Windows.Forms.CheckBox cboxAutoListParameters;
        private System.Windows.Forms.Label lblAutoDelay;
        private System.Windows.Forms.ComboBox cbAutoDelay;
        private System.Windows.Forms.CheckBox cboxAdvancedMembers;
        private System.Windows.Forms.Label lblFontSample;
        private System.Windows.Forms.Label lblFontSize;
        private System.Windows.Forms.Label lblFontName;
        /// <summary>
        /// Its Font is only a preview; it is replaced in OnReset and by fontSettings_Changed.
        /// </summary>
        private MELMEREN.Windows.Forms.MarkupLabel mlblFontSample;
    }
}
