/*
 * Provides a Windows Forms editor for a project's common properties: assembly name, output type
 * and application icon, plus read-only project file, project folder and derived output file name.
 * Loading writes each property into a "fired" field and then into its control. The change handlers
 * compare each control's value with that field and raise a change only when they differ. On load,
 * the handlers therefore see equal values and stay quiet. Saving copies the control values back
 * into the project. The file also defines the event data for those changes and a disposable helper
 * that swaps the current cursor and restores it on Dispose.
 */
using System;
using System.Text;
using System.IO;
using System.Globalization;
using System.Windows.Forms;
using System.Reflection;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

using MELMEREN.SourceCode.Project;
using MELMEREN.XUtility;
using MELMEREN.Localization;
using MELMEREN.Windows.Forms;

namespace MELMEREN.IDE.Controls
{
	/// <summary>
	/// Provides data for the project property change event.
	/// </summary>
	public class ProjectPropertyChangeEventArgs : EventArgs
	{
		// property name
		private readonly string propertyName;
		// property value
		private readonly object newValue;

		/// <summary>
		/// Creates a new instance of <see cref="ProjectPropertyChangeEventArgs"/> with specified property name and value.
		/// </summary>
		/// <param name="propertyName">The project property name</param>
		/// <param name="newValue">The new value of project property</param>
		public ProjectPropertyChangeEventArgs(string propertyName, object newValue)
		{
			if (propertyName == null)
				throw new ArgumentNullException(nameof(propertyName));
			this.propertyName = propertyName;
			this.newValue = newValue;
		}

		/// <summary>
		/// Gets the specified project property name.
		/// </summary>
		public string PropertyName
		{
			get { return this.propertyName; }
		}

		/// <summary>
		/// Gets the new project proeprty value.
		/// </summary>
		public object NewValue
		{
			get { return this.newValue; }
		}
	}

	/// <summary>
	/// Project properies editor for common properties.
	/// </summary>
	public class ProjectPropertiesCommonEditor : ProjectPropertiesEditorBase
	{
        private GroupBox gbProject;
		private PathTextBox tbOutputFile;
		private PathTextBox tbProjectFolder;
		private Label lblProjectFile;
		private Label lblOutputFile;
		private Label lblProjectFolder;
		private PathTextBox tbProjectFile;
		private GroupBox gbApplication;
        private PictureBox pbApplicationIcon;
		private Button btnBrowse;
		private ComboBox cbOutputType;
		private PathTextBox tbApplicationIcon;
		private PathTextBox tbAssemblyName;
		private Label lblOutputType;
		private Label lblAssemblyName;
		private Label lblApplicationIcon;
		private OpenFileDialog ofdApplicationIcon;
		private Button btnAdvancedOptions;

		// fired value of output type
		private OutputType firedOutputType;
		// string holding a fired project full path
		private string projectFullPath = String.Empty;
		// fired assembly name
		private string firedAssemblyName = String.Empty;
		// fired application icon
		private string firedApplicationIcon = String.Empty;
		// loaded application icon
		private System.Drawing.Icon appIcon;
		// old loaded file name of icon
		private string oldFileName = String.Empty;

        private Container components;
        /// <summary>
        /// The project last passed to LoadProjectProperties, used by the advanced options dialog;
        /// it stays null until a load completes, so the button does nothing before then.
        /// </summary>
        private MELMEREN.SourceCode.Project.Project project;

        public ProjectPropertiesCommonEditor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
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
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gbProject = new System.Windows.Forms.GroupBox();
            this.tbOutputFile = new MELMEREN.Windows.Forms.PathTextBox();
            this.tbProjectFolder = new MELMEREN.Windows.Forms.PathTextBox();
            this.lblProjectFile = new System.Windows.Forms.Label();
            this.lblOutputFile = new System.Windows.Forms.Label();
            this.lblProjectFolder = new System.Windows.Forms.Label();
            this.tbProjectFile = new MELMEREN.Windows.Forms.PathTextBox();
            this.gbApplication = new System.Windows.Forms.GroupBox();
            this.pbApplicationIcon = new System.Windows.Forms.PictureBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.cbOutputType = new System.Windows.Forms.ComboBox();
            this.tbApplicationIcon = new MELMEREN.Windows.Forms.PathTextBox();
            this.tbAssemblyName = new MELMEREN.Windows.Forms.PathTextBox();
            this.lblOutputType = new System.Windows.Forms.Label();
            this.lblAssemblyName = new System.Windows.Forms.Label();
            this.lblApplicationIcon = new System.Windows.Forms.Label();
            this.ofdApplicationIcon = new System.Windows.Forms.OpenFileDialog();
            this.btnAdvancedOptions = new System.Windows.Forms.Button();
            this.gbProject.SuspendLayout();
            this.gbApplication.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbProject
            // 
            this.gbProject.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.gbProject.Controls.Add(this.tbOutputFile);
            this.gbProject.Controls.Add(this.tbProjectFolder);
            this.gbProject.Controls.Add(this.lblProjectFile);
            this.gbProject.Controls.Add(this.lblOutputFile);
            this.gbProject.Controls.Add(this.lblProjectFolder);
            this.gbProject.Controls.Add(this.tbProjectFile);
            this.gbProject.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbProject.Location = new System.Drawing.Point(8, 152);
            this.gbProject.Name = "gbProject";
            this.gbProject.Size = new System.Drawing.Size(424, 128);
            this.gbProject.TabIndex = 10;
            this.gbProject.TabStop = false;
            this.gbProject.Text = "Project";
            // 
            // tbOutputFile
            // 
            this.tbOutputFile.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.tbOutputFile.Location = new System.Drawing.Point(120, 88);
            this.tbOutputFile.Name = "tbOutputFile";
            this.tbOutputFile.ReadOnly = true;
            this.tbOutputFile.Size = new System.Drawing.Size(288, 20);
            this.tbOutputFile.TabIndex = 14;
            this.tbOutputFile.Text = "";
            // 
            // tbProjectFolder
            // 
            this.tbProjectFolder.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.tbProjectFolder.Location = new System.Drawing.Point(120, 56);
            this.tbProjectFolder.Name = "tbProjectFolder";
            this.tbProjectFolder.ReadOnly = true;
            this.tbProjectFolder.Size = new System.Drawing.Size(288, 20);
            this.tbProjectFolder.TabIndex = 12;
            this.tbProjectFolder.Text = "";
            // 
            // lblProjectFile
            // 
            this.lblProjectFile.Location = new System.Drawing.Point(24, 24);
            this.lblProjectFile.Name = "lblProjectFile";
            this.lblProjectFile.Size = new System.Drawing.Size(96, 24);
            this.lblProjectFile.TabIndex = 9;
            this.lblProjectFile.Text = "Project File";
            this.lblProjectFile.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblOutputFile
            // 
            this.lblOutputFile.Location = new System.Drawing.Point(24, 88);
            this.lblOutputFile.Name = "lblOutputFile";
            this.lblOutputFile.Size = new System.Drawing.Size(96, 24);
            this.lblOutputFile.TabIndex = 13;
            this.lblOutputFile.Text = "Output File";
            this.lblOutputFile.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblProjectFolder
            // 
            this.lblProjectFolder.Location = new System.Drawing.Point(24, 56);
            this.lblProjectFolder.Name = "lblProjectFolder";
            this.lblProjectFolder.Size = new System.Drawing.Size(96, 24);
            this.lblProjectFolder.TabIndex = 11;
            this.lblProjectFolder.Text = "Project Folder";
            this.lblProjectFolder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbProjectFile
            // 
            this.tbProjectFile.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.tbProjectFile.Location = new System.Drawing.Point(120, 24);
            this.tbProjectFile.Name = "tbProjectFile";
            this.tbProjectFile.ReadOnly = true;
            this.tbProjectFile.Size = new System.Drawing.Size(288, 20);
            this.tbProjectFile.TabIndex = 10;
            this.tbProjectFile.Text = "";
            // 
            // gbApplication
            // 
            this.gbApplication.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.gbApplication.Controls.Add(this.pbApplicationIcon);
            this.gbApplication.Controls.Add(this.btnBrowse);
            this.gbApplication.Controls.Add(this.cbOutputType);
            this.gbApplication.Controls.Add(this.tbApplicationIcon);
            this.gbApplication.Controls.Add(this.tbAssemblyName);
            this.gbApplication.Controls.Add(this.lblOutputType);
            this.gbApplication.Controls.Add(this.lblAssemblyName);
            this.gbApplication.Controls.Add(this.lblApplicationIcon);
            this.gbApplication.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbApplication.Location = new System.Drawing.Point(8, 8);
            this.gbApplication.Name = "gbApplication";
            this.gbApplication.Size = new System.Drawing.Size(424, 136);
            this.gbApplication.TabIndex = 9;
            this.gbApplication.TabStop = false;
            this.gbApplication.Text = "Application";
            // 
            // pbApplicationIcon
            // 
            this.pbApplicationIcon.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.pbApplicationIcon.Location = new System.Drawing.Point(348, 40);
            this.pbApplicationIcon.Name = "pbApplicationIcon";
            this.pbApplicationIcon.Size = new System.Drawing.Size(48, 40);
            this.pbApplicationIcon.TabIndex = 8;
            this.pbApplicationIcon.TabStop = false;
            this.pbApplicationIcon.Paint += new System.Windows.Forms.PaintEventHandler(this.pbApplicationIcon_Paint);
            // 
            // btnBrowse
            // 
            this.btnBrowse.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btnBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnBrowse.Location = new System.Drawing.Point(328, 96);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(88, 23);
            this.btnBrowse.TabIndex = 7;
            this.btnBrowse.Text = "Browse ...";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // cbOutputType
            // 
            this.cbOutputType.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.cbOutputType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbOutputType.Items.AddRange(new object[] {
                                                              "WinExe",
                                                              "Console",
                                                              "Library"});
            this.cbOutputType.Location = new System.Drawing.Point(120, 64);
            this.cbOutputType.Name = "cbOutputType";
            this.cbOutputType.Size = new System.Drawing.Size(192, 21);
            this.cbOutputType.TabIndex = 4;
            this.cbOutputType.SelectedIndexChanged += new System.EventHandler(this.cbOutputType_SelectedIndexChanged);
            // 
            // tbApplicationIcon
            // 
            this.tbApplicationIcon.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.tbApplicationIcon.Location = new System.Drawing.Point(120, 96);
            this.tbApplicationIcon.Name = "tbApplicationIcon";
            this.tbApplicationIcon.Size = new System.Drawing.Size(192, 20);
            this.tbApplicationIcon.TabIndex = 6;
            this.tbApplicationIcon.Text = "";
            this.tbApplicationIcon.TextChanged += new System.EventHandler(this.tbApplicationIcon_TextChanged);
            // 
            // tbAssemblyName
            // 
            this.tbAssemblyName.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.tbAssemblyName.Location = new System.Drawing.Point(120, 32);
            this.tbAssemblyName.Name = "tbAssemblyName";
            this.tbAssemblyName.Size = new System.Drawing.Size(192, 20);
            this.tbAssemblyName.TabIndex = 2;
            this.tbAssemblyName.Text = "";
            this.tbAssemblyName.TextChanged += new System.EventHandler(this.tbAssemblyName_TextChanged);
            // 
            // lblOutputType
            // 
            this.lblOutputType.Location = new System.Drawing.Point(24, 64);
            this.lblOutputType.Name = "lblOutputType";
            this.lblOutputType.Size = new System.Drawing.Size(96, 24);
            this.lblOutputType.TabIndex = 3;
            this.lblOutputType.Text = "Output Type";
            this.lblOutputType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblAssemblyName
            // 
            this.lblAssemblyName.Location = new System.Drawing.Point(24, 32);
            this.lblAssemblyName.Name = "lblAssemblyName";
            this.lblAssemblyName.Size = new System.Drawing.Size(96, 24);
            this.lblAssemblyName.TabIndex = 1;
            this.lblAssemblyName.Text = "Assembly Name";
            this.lblAssemblyName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblApplicationIcon
            // 
            this.lblApplicationIcon.Location = new System.Drawing.Point(24, 96);
            this.lblApplicationIcon.Name = "lblApplicationIcon";
            this.lblApplicationIcon.Size = new System.Drawing.Size(96, 24);
            this.lblApplicationIcon.TabIndex = 5;
            this.lblApplicationIcon.Text = "Application Icon";
            this.lblApplicationIcon.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ofdApplicationIcon
            // 
            this.ofdApplicationIcon.Filter = "Icons|*.ico";
            // 
            // btnAdvancedOptions
            // 
            this.btnAdvancedOptions.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btnAdvancedOptions.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnAdvancedOptions.Location = new System.Drawing.Point(296, 288);
            this.btnAdvancedOptions.Name = "btnAdvancedOptions";
            this.btnAdvancedOptions.Size = new System.Drawing.Size(136, 23);
            this.btnAdvancedOptions.TabIndex = 11;
            this.btnAdvancedOptions.Text = "Advanced Options";
            this.btnAdvancedOptions.Click += new System.EventHandler(this.btnAdvancedOptions_Click);
            // 
            // ProjectPropertiesCommonEditor
            // 
            this.Controls.Add(this.btnAdvancedOptions);
            this.Controls.Add(this.gbApplication);
            this.Controls.Add(this.gbProject);
            this.Name = "ProjectPropertiesCommonEditor";
            this.Size = new System.Drawing.Size(440, 320);
            this.gbProject.ResumeLayout(false);
            this.gbApplication.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
        #region ProjectPropertiesEditorBase implementation
        /// <summary>
        /// Loads the specified <see cref="Project"/> into this editor.
        /// </summary>
        /// <param name="project">The project object to load</param>
        public override void LoadProjectProperties(MELMEREN.SourceCode.Project.Project project)
		{
			// Icon and assembly name load before FullPath, so the UpdateOutputFile call in the
			// FullPath case already sees the loaded assembly name. OutputType loads after it, and
			// its SelectedIndexChanged handler recomputes the output file with the loaded type.
			base.LoadProjectProperties (project);
			// load all properties
			LoadProjectProperty(project, "ApplicationIcon");
			LoadProjectProperty(project, "AssemblyName");
			LoadProjectProperty(project, "FileName");
			LoadProjectProperty(project, "FullPath");
			LoadProjectProperty(project, "OutputType");
            // Stored only after all properties are loaded, so ExecuteAdvancedPropertiesForm works
            // on a fully loaded project.
            this.project = project;
		}

		/// <summary>
		/// Loads the specified project property into control of this class.
		/// </summary>
		/// <param name="propertyName">The property name to load</param>
		/// <param name="value">The project property value</param>
		protected override void LoadProjectProperty(string propertyName, object value)
		{
			if (propertyName == null)
				throw new ArgumentNullException(nameof(propertyName));

			switch (propertyName)
			{
				case "ApplicationIcon":
					// The fired value is set before the text box, so the TextChanged handler that
					// the assignment raises finds both equal and reports no change for a load.
					this.firedApplicationIcon = (value == null) ? string.Empty : (string)value;
					tbApplicationIcon.Text = this.firedApplicationIcon;
					break;
				case "AssemblyName":
					this.firedAssemblyName = (value == null) ? string.Empty : (string)value;
					tbAssemblyName.Text = this.firedAssemblyName;
					break;
				case "FileName":
					tbProjectFile.Text = (value == null) ? string.Empty : (string)value;
                    break;
				case "FullPath":
                    this.projectFullPath = (value == null) ? string.Empty : (string)value;
                    this.tbProjectFolder.Text = this.projectFullPath;
					// The icon path is resolved against projectFullPath during painting, so the
					// preview must be repainted when the folder changes.
					pbApplicationIcon.Invalidate();
					UpdateOutputFile();
					break;
				case "OutputType":
					// A null value falls back to WindowsApplication, the same default
					// CurrentOutputType uses for no selection. Indices 0, 1 and 2 must match the
					// combo item order used by CurrentOutputType and OnLocalizationChanged. Any
					// other enum value throws.
					this.firedOutputType = (value == null) ? OutputType.WindowsApplication : (OutputType)value;

					switch (this.firedOutputType)
					{
						case OutputType.WindowsApplication:
							this.cbOutputType.SelectedIndex = 0;
							break;
						case OutputType.ConsoleApplication:
							this.cbOutputType.SelectedIndex = 1;
							break;
						case OutputType.Library:
							this.cbOutputType.SelectedIndex = 2;
							break;
						default:
							throw new ArgumentOutOfRangeException(this.firedOutputType.ToString());
					}
					break;
				default:
					// Names not handled here, such as any other project property, are passed on to
					// the base editor.
					base.LoadProjectProperty (propertyName, value);
					break;
			}
		}

		/// <summary>
		/// Stores the properties set by user via controls into specified <see cref="Project"/> object.
		/// </summary>
		/// <param name="project">The <see cref="Project"/> object into store properties</param>
		public override void SaveProjectProperties(MELMEREN.SourceCode.Project.Project project)
        {
            if (project == null)
                throw new ArgumentNullException(nameof(project));
            // The assembly name is written only when it is non-empty and has no invalid path
            // characters; for an empty box the project keeps its previous name. The icon and
            // output type are written unconditionally, so an empty icon box clears the icon.
            if (tbAssemblyName.Text.IndexOfAny(Path.GetInvalidPathChars()) == -1 &&
                tbAssemblyName.Text.Length > 0)
                project.Properties.AssemblyName = tbAssemblyName.Text;
            project.Properties.ApplicationIcon = tbApplicationIcon.Text;
            project.Properties.OutputType = CurrentOutputType;
            base.SaveProjectProperties(project);
        }
        
        #endregion

        private string GetString(string value)
		{
			// Keys are prefixed with the full type name; for example "lblOutputFile.Text" is
			// looked up as
			// "MELMEREN.IDE.Controls.ProjectPropertiesCommonEditor.lblOutputFile.Text".
			return LocalizationManager.GetString("MELMEREN.IDE.Controls.ProjectPropertiesCommonEditor." + value);
		}

		/// <summary>
		/// Updates the localization information.
		/// </summary>
		/// <param name="e">A <see cref="EventArgs"/> encapsulating event instance that raised this method</param>
		protected override void OnLocalizationChanged(EventArgs e)
		{
			// Items are replaced in place rather than re-added, so indices 0 to 2 keep their
			// meaning for CurrentOutputType and LoadProjectProperty.
			cbOutputType.Items[0] = GetString("WindowsApplication");
			cbOutputType.Items[1] = GetString("ConsoleApplication");
			cbOutputType.Items[2] = GetString("Library");
			ofdApplicationIcon.Filter = GetString("ofdApplicationIcon.Filter");
			lblApplicationIcon.Text = GetString("lblApplicationIcon.Text");
			lblAssemblyName.Text = GetString("lblAssemblyName.Text");
			lblOutputFile.Text = GetString("lblOutputFile.Text");
			lblOutputType.Text = GetString("lblOutputType.Text");
			lblProjectFile.Text = GetString("lblProjectFile.Text");
			lblProjectFolder.Text = GetString("lblProjectFolder.Text");
			btnBrowse.Text = GetString("btnBrowse.Text");
			gbApplication.Text = GetString("gbApplication.Text");
			gbProject.Text = GetString("gbProject.Text");
			btnAdvancedOptions.Text = GetString("btnAdvancedOptions.Text");

			base.OnLocalizationChanged (e);
		}

		/// <summary>
		/// Maps the combo selection to an output type; -1, meaning nothing selected, is treated as
		/// WindowsApplication, and any index beyond 2 throws.
		/// </summary>
		private OutputType CurrentOutputType
		{
			get
			{
				switch (cbOutputType.SelectedIndex)
				{
					case -1: // default
					case 0:
						return OutputType.WindowsApplication;
					case 1:
						return OutputType.ConsoleApplication;
					case 2:
						return OutputType.Library;
					default:
						throw new ArgumentOutOfRangeException(cbOutputType.SelectedText + ", selected = " + cbOutputType.SelectedIndex.ToString(CultureInfo.InvariantCulture));
				}
			}
		}

		/// <summary>
		/// Derives the displayed output file from the assembly name and the selected type. For
		/// example, "Demo" with Library gives "Demo.dll", and with Console or WinExe gives
		/// "Demo.exe". An empty name or one with invalid path characters gives an empty box.
		/// </summary>
		private void UpdateOutputFile()
		{
			string retVal = String.Empty;
			if (tbAssemblyName.Text.IndexOfAny(Path.GetInvalidPathChars()) == -1 &&
				tbAssemblyName.Text.Length > 0)
			{
				retVal = tbAssemblyName.Text;
				if (retVal.Length > 0)
				{
					switch (CurrentOutputType)
					{
						case OutputType.ConsoleApplication:
						case OutputType.WindowsApplication:
							retVal += ".exe";
							break;
						case OutputType.Library:
							retVal += ".dll";
							break;
					}
				}
			}
			tbOutputFile.Text = retVal;
		}

		#region VS.NET generated event handlers

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			// Preselects the current icon path in the dialog.
			this.ofdApplicationIcon.FileName = tbApplicationIcon.Text;
			// The dialog wrapper is given a user settings subkey under "Appearance" and the value
			// name "OpenApplicationIconDirectory".
			PersistFileDialog pfd = new PersistFileDialog(
				XUserSettings.OpenKey(XUserSettings.GetUserSettingsKeyName(this)).OpenSubKey("Appearance"),
				"OpenApplicationIconDirectory");
			// show dialog and check the result
			if (pfd.ShowDialog(this.ofdApplicationIcon) == DialogResult.OK)
			{
				// The chosen file is stored relative to the project folder, matching how
				// pbApplicationIcon_Paint combines it with projectFullPath. Setting Text raises
				// tbApplicationIcon_TextChanged, which already reports and records a differing
				// value.
				tbApplicationIcon.Text = XFilePathUtility.GetRelativePath(
					this.ofdApplicationIcon.FileName, projectFullPath);
                // fire the change if required - the application icon has been changed
                if (tbApplicationIcon.Text != this.firedApplicationIcon)
				{
					FireProjectPropertyChange(
						new ProjectPropertyChangeEventArgs(
						"ApplicationIcon", tbApplicationIcon.Text));
					this.firedApplicationIcon = tbApplicationIcon.Text;
				}
			}
		}

		/// <summary>
		/// Handles the TextChanged event of the tbApplicationIcon control.
		/// </summary>
		/// <param name="sender">The event source</param>
		/// <param name="e">A <see cref="EventArgs"/> encapulating the event arguments</param>
		private void tbApplicationIcon_TextChanged(object sender, EventArgs e)
		{
			// Repaint so the preview reloads the icon for the new path.
			pbApplicationIcon.Invalidate();

			// fire the change if required - the application icon has been changed
			if (tbApplicationIcon.Text != this.firedApplicationIcon)
			{
				FireProjectPropertyChange(
					new ProjectPropertyChangeEventArgs(
					"ApplicationIcon", tbApplicationIcon.Text));
				this.firedApplicationIcon = tbApplicationIcon.Text;
			}
		}

		/// <summary>
		/// Handles the TextChanged event of the tbAssemblyName control.
		/// </summary>
		/// <param name="sender">The event source</param>
		/// <param name="e">A <see cref="EventArgs"/> encapsulating the event arguments</param>
		private void tbAssemblyName_TextChanged(object sender, EventArgs e)
		{
			// The output file is refreshed before validation, so an empty or invalid name blanks
			// it while no change is reported.
			UpdateOutputFile();

			// fire the change if required - the assembly name has been changed
			if (tbAssemblyName.Text.IndexOfAny(Path.GetInvalidPathChars()) == -1 &&
				tbAssemblyName.Text.Length > 0 &&
				tbAssemblyName.Text != this.firedAssemblyName)
			{
				FireProjectPropertyChange(
					new ProjectPropertyChangeEventArgs(
					"AssemblyName", tbAssemblyName.Text));
				this.firedAssemblyName = tbAssemblyName.Text;
			}
		}

		/// <summary>
		/// Handles the SelectedIndexChanged event of the cbOutputType control.
		/// </summary>
		/// <param name="sender">The event source</param>
		/// <param name="e">A <see cref="EventArgs"/> encapsulating the event arguments</param>
		private void cbOutputType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Recomputes the extension first, so switching to Library turns "Demo.exe" into
			// "Demo.dll" immediately.
			UpdateOutputFile();

			OutputType current = CurrentOutputType;
			// fire the change if required - the output type has been changed
			if (current != this.firedOutputType)
			{
				FireProjectPropertyChange(new ProjectPropertyChangeEventArgs(
					"OutputType", current));
				this.firedOutputType = current;
			}
		}

        /// <summary>
		/// Handles the Paint event of the pbApplicationIcon control.
		/// </summary>
		/// <param name="sender">The event source</param>
		/// <param name="e">A <see cref="PaintEventArgs"/> encapsulating the event arguments</param>
		private void pbApplicationIcon_Paint(object sender, PaintEventArgs e)
		{
			string fileName;
			try
			{
				// An absolute icon path stays as it is after Path.Combine; a relative one is taken
				// from the project folder. Invalid characters make the combine throw, leaving an
				// empty name.
				fileName = Path.Combine(projectFullPath, this.tbApplicationIcon.Text);
			}
			catch (ArgumentException)
			{
				fileName = String.Empty;
			}
			
			// check whether to load the icon
			if (fileName != this.oldFileName)
			{
				// load the icon
				try
				{
					this.appIcon = new Icon(fileName);
				}
				catch (Exception ex)
				{
					// A failed load is reported as nonfatal and leaves no icon. oldFileName is
					// still updated, so the same bad path is not retried on every paint.
					ErrorReportingLogger.ReportNonfatalException(ex);
					this.appIcon = null;
				}
				this.oldFileName = fileName;
			}

			if (this.appIcon != null)
				// draw it
				e.Graphics.DrawIcon(this.appIcon, 0, 0);
			else
			{
				// draw background color
				using (Brush backBrush = new SolidBrush(this.BackColor)) 
				{
					// With no icon, the clip area is filled with the control's background colour
					// to clear any earlier drawing.
					e.Graphics.FillRectangle(backBrush, e.ClipRectangle);
				}
			}
		}

		private void btnAdvancedOptions_Click(object sender, EventArgs e)
		{
			// The dialog is queued through BeginInvoke, so it opens only after the click handling
			// has returned.
			BeginInvoke(new MethodInvoker(ExecuteAdvancedPropertiesForm));
		}
		
		/// <summary>
		/// Performs execution of the project advanced properties form.
		/// </summary>
		private void ExecuteAdvancedPropertiesForm()
		{
			if (project == null)
				return;

			using (ProjectAdvancedPropertiesForm paf = new ProjectAdvancedPropertiesForm())
			{
				paf.FromProject(this.project);
				// The project is changed only when the dialog is confirmed with OK; cancelling
				// discards its edits.
				if (paf.ShowDialog(this) == DialogResult.OK)
					paf.ToProject(this.project);
			}
		}
		#endregion
	}

	/// <summary>
	/// A waiting cursor class. Using the cursor in and using block cause a wait cursor applied during execution of the in block.
	/// When the in block execution is done, the cursor that was shown before the block begins enters is restored.
	/// </summary>
	public class WaitCursor : IDisposable
	{
		// the previous cursor object
		private Cursor saved;

		/// <summary>
		/// Initializes the wait cursor.
		/// </summary>
		public WaitCursor()
			: this(Cursors.WaitCursor)
		{
		}

		/// <summary>
		/// Initializes the wait cursor with specified new cursor.
		/// </summary>
		/// <param name="newCursor">The new cursor to apply</param>
		public WaitCursor(Cursor newCursor)
		{
			// Saves the cursor shown before the block so Dispose can restore it; nested instances
			// restore in reverse order.
			this.saved = Cursor.Current;
			Cursor.Current = newCursor;
		}

		/// <summary>
		/// Releases resources used by this class, especially restores the previous cursor.
		/// </summary>
		public void Dispose()
		{
			Cursor.Current = this.saved;
		}
	}
}
