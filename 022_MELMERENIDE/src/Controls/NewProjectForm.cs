/*
 * A modal dialog that collects a template, a project name and a location, and works out where a
 * new project's directory and file would go. The constructor fills the template list from
 * TemplateManager and selects the first entry. OnLoadState restores the create-directory choice
 * and the default directory from user settings, then proposes a name whose project file does not
 * yet exist there; OnSaveState writes both values back. Edits to the name, the location or the
 * checkbox all run DialogDataChanged, which shows the create-at path and enables OK. OK creates
 * the project directory if needed and closes the dialog.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

using ThreadAbortException = System.Threading.ThreadAbortException;
using ThreadInterruptedException = System.Threading.ThreadInterruptedException;

using MELMEREN.Localization;
using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;
using MELMEREN.SourceCode;
using MELMEREN.IDE.Utilities;
using Environment = System.Environment;

namespace MELMEREN.IDE.Controls
{
	[PersistFormKey("MELMEREN.IDE.Controls.NewProjectForm")]
	public class NewProjectForm : AbstractNewProjectForm
	{
		private MELMEREN.Windows.Forms.PathTextBox tboxName;
		private MELMEREN.Windows.Forms.PathTextBox tboxLocation;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblLocation;
		private System.Windows.Forms.Button btnChooseLocation;
		/// <summary>
		/// Stays null until FileExtension is set; OnLoadState and DialogDataChanged pass it to
		/// Path.ChangeExtension when building the project file name.
		/// </summary>
		private string fileExtension;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private MELMEREN.Windows.Forms.FolderBrowseDialog fbdBrowseLocation;
		private MELMEREN.Windows.Forms.PathLabel plblCreateAt;
		private System.Windows.Forms.CheckBox cbCreateDirectory;
		private System.Windows.Forms.Label lblTemplate;
		private System.Windows.Forms.ComboBox cbTemplate;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private Font boldFont;

		public NewProjectForm()
		{
			// Built from the form's font at construction and used by DialogDataChanged to mark a
			// name whose project file already exists.
			boldFont = XFontUtility.CreateFont(Font, FontStyle.Bold);
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Runs after InitializeComponent, so this value replaces the 4096 flags set there.
			fbdBrowseLocation.BrowseFlags = (FolderBrowseFlags) 9;
			foreach (MELMEREN.Baltie4.IconCode.Template template in MELMEREN.Baltie4.IconCode.TemplateManager.Templates)
				cbTemplate.Items.Add(template.Name);
			// Needs at least one template; with an empty list, setting index 0 throws
			// ArgumentOutOfRangeException.
			cbTemplate.SelectedIndex = 0;
		}

		protected override void OnLocalizationChanged(EventArgs e)
		{
			// The base runs first, then each caption is re-read under a key built from namespace,
			// class, control and property.
			base.OnLocalizationChanged (e);

			lblTemplate.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.NewProjectForm.lblTemplate.Text");
			lblName.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.NewProjectForm.lblName.Text");
			lblLocation.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.NewProjectForm.lblLocation.Text");
			btnChooseLocation.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.NewProjectForm.btnChooseLocation.Text");
			btnCancel.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.NewProjectForm.btnCancel.Text");
			btnOK.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.NewProjectForm.btnOK.Text");
			fbdBrowseLocation.Title = LocalizationManager.GetString("MELMEREN.IDE.Controls.NewProjectForm.fbdBrowseLocation.Title");
			plblCreateAt.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.NewProjectForm.plblCreateAt.Text");
			Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.NewProjectForm.Text");
			cbCreateDirectory.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.NewProjectForm.cbCreateDirectory.Text");
		}

		protected override void OnLoadState(XUserSettings.Key key)
		{
			base.OnLoadState (key);
			cbCreateDirectory.Checked = key.GetBooleanValue("CreateDirectory", false);

			string directory = key.GetValue("DefaultDirectory");
			// An empty saved value is treated like a missing one and falls back to MyProjectsDir
			// under the user's documents folder (its backslashes made this system's separator).
			if(directory == null || directory.Length == 0)
				directory = System.IO.Path.Combine(
					Environment.GetFolderPath (Environment.SpecialFolder.Personal),
					MyProjectsDir.Replace('\\', System.IO.Path.DirectorySeparatorChar)
					);
			// Setting the text raises TextChanged, so DialogDataChanged runs before a name is
			// proposed.
			tboxLocation.Text = directory;

			// Find a unique newdir
			string initialName = FileNameUtility.GetSafeFileName(null);
			// Because the suffix starts empty, the first candidate is the bare base name.
			string suffix = string.Empty;
			int i = 0;
			// ProjectLocation still reads the old name box (empty at first), so with the checkbox
			// on this tests the location directory itself.
			if(System.IO.Directory.Exists (this.ProjectLocation))
			{
				string basePath = directory;
				if(cbCreateDirectory.Checked == true)
					basePath = System.IO.Path.Combine(directory, initialName + suffix);
				// Unchecked, the candidate is directory\Name.ext; checked, it is
				// directory\Name\Name.ext. Each hit tries Name1, Name2 and so on until no such
				// file exists.
				while(File.Exists(System.IO.Path.ChangeExtension(System.IO.Path.Combine(basePath, initialName + suffix), this.fileExtension)))
				{
					i++;
					suffix = i.ToString(System.Globalization.CultureInfo.InvariantCulture);
					if(cbCreateDirectory.Checked == true)
						basePath = System.IO.Path.Combine(directory, initialName + suffix);
				}
			}
			// Raises TextChanged again, so the dialog state reflects the proposed name.
			tboxName.Text = initialName + suffix;
		}

		protected override void OnSaveState(XUserSettings.Key key)
		{
			base.OnSaveState (key);
			key.SetBooleanValue("CreateDirectory", cbCreateDirectory.Checked);
			// Saved exactly as typed; OnLoadState reads it back under the same key and falls back
			// only when it is empty.
			key.SetValue("DefaultDirectory", tboxLocation.Text);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// dispose if nessesary
				if(components !=null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblName = new System.Windows.Forms.Label();
			this.lblLocation = new System.Windows.Forms.Label();
			this.tboxName = new MELMEREN.Windows.Forms.PathTextBox();
			this.tboxLocation = new MELMEREN.Windows.Forms.PathTextBox();
			this.btnChooseLocation = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.fbdBrowseLocation = new MELMEREN.Windows.Forms.FolderBrowseDialog();
			this.plblCreateAt = new MELMEREN.Windows.Forms.PathLabel();
			this.cbCreateDirectory = new System.Windows.Forms.CheckBox();
			this.lblTemplate = new System.Windows.Forms.Label();
			this.cbTemplate = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			//
			// lblTemplate
			//
			this.lblTemplate.Location = new System.Drawing.Point(8, 16);
			this.lblTemplate.Name = "lblTemplate";
			this.lblTemplate.Size = new System.Drawing.Size(100, 20);
			this.lblTemplate.TabIndex = 9;
			this.lblTemplate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// cbTemplate
			//
			this.cbTemplate.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.cbTemplate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbTemplate.Location = new System.Drawing.Point(112, 16);
			this.cbTemplate.Name = "cbTemplate";
			this.cbTemplate.Size = new System.Drawing.Size(512, 21);
			this.cbTemplate.TabIndex = 0;
			//
			// lblName
			//
			this.lblName.Location = new System.Drawing.Point(8, 48);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(100, 20);
			this.lblName.TabIndex = 0;
			this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// lblLocation
			//
			this.lblLocation.Location = new System.Drawing.Point(8, 80);
			this.lblLocation.Name = "lblLocation";
			this.lblLocation.Size = new System.Drawing.Size(100, 20);
			this.lblLocation.TabIndex = 2;
			this.lblLocation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// tboxName
			//
			this.tboxName.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.tboxName.Location = new System.Drawing.Point(112, 48);
			this.tboxName.Name = "tboxName";
			this.tboxName.Size = new System.Drawing.Size(512, 20);
			this.tboxName.TabIndex = 1;
			this.tboxName.Text = "";
			this.tboxName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tboxName_KeyPress);
			this.tboxName.TextChanged += new System.EventHandler(this.tboxLocation_TextChanged);
			//
			// tboxLocation
			//
			this.tboxLocation.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.tboxLocation.Location = new System.Drawing.Point(112, 80);
			this.tboxLocation.Name = "tboxLocation";
			this.tboxLocation.Size = new System.Drawing.Size(416, 20);
			this.tboxLocation.TabIndex = 3;
			this.tboxLocation.Text = "";
			this.tboxLocation.TextChanged += new System.EventHandler(this.tboxLocation_TextChanged);
			//
			// btnChooseLocation
			//
			this.btnChooseLocation.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnChooseLocation.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnChooseLocation.Location = new System.Drawing.Point(536, 79);
			this.btnChooseLocation.Name = "btnChooseLocation";
			this.btnChooseLocation.Size = new System.Drawing.Size(88, 23);
			this.btnChooseLocation.TabIndex = 4;
			this.btnChooseLocation.Click += new System.EventHandler(this.btnChooseLocation_Click);
			//
			// btnCancel
			//
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(536, 188);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(88, 23);
			this.btnCancel.TabIndex = 7;
			//
			// btnOK
			//
			this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Enabled = false;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(440, 188);
			this.btnOK.Name = "btnOK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnOK.Size = new System.Drawing.Size(88, 23);
			this.btnOK.TabIndex = 6;
			//
			// fbdBrowseLocation
			//
			this.fbdBrowseLocation.BrowseFlags = ((MELMEREN.Windows.Forms.FolderBrowseFlags) (4096));
			this.fbdBrowseLocation.Title = null;
			this.fbdBrowseLocation.SelectedChanged += new MELMEREN.Windows.Forms.FolderSelectedChangedEventHandler(this.fbdBrowseLocation_SelectedChanged);
			//
			// plblCreateAt
			//
			this.plblCreateAt.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.plblCreateAt.Location = new System.Drawing.Point(8, 152);
			this.plblCreateAt.Name = "plblCreateAt";
			this.plblCreateAt.Size = new System.Drawing.Size(616, 20);
			this.plblCreateAt.TabIndex = 5;
			this.plblCreateAt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.plblCreateAt.Visible = false;
			//
			// cbCreateDirectory
			//
			this.cbCreateDirectory.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.cbCreateDirectory.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbCreateDirectory.Location = new System.Drawing.Point(112, 112);
			this.cbCreateDirectory.Name = "cbCreateDirectory";
			this.cbCreateDirectory.Size = new System.Drawing.Size(504, 24);
			this.cbCreateDirectory.TabIndex = 8;
			this.cbCreateDirectory.CheckedChanged += new System.EventHandler(this.cbCreateDirectory_CheckedChanged);
			//
			// NewProjectForm
			//
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(634, 224);
			this.Controls.Add(this.cbCreateDirectory);
			this.Controls.Add(this.plblCreateAt);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnChooseLocation);
			this.Controls.Add(this.tboxLocation);
			this.Controls.Add(this.tboxName);
			this.Controls.Add(this.lblLocation);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.cbTemplate);
			this.Controls.Add(this.lblTemplate);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NewProjectForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.NewProjectForm_Paint);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The location of the new project, or the location of the current file.
		/// </summary>
		public override string ProjectLocation
		{
			// With the box checked and location C:\P and name X, this gives C:\P\X; unchecked it
			// gives C:\P. The setter writes only the location box.
			get
			{
				string directory;
				if (cbCreateDirectory.Checked)
					directory = System.IO.Path.Combine (tboxLocation.Text, tboxName.Text);
				else
					directory = tboxLocation.Text;
				return directory;
			}
			set
			{
				tboxLocation.Text = value;
			}
		}

		/// <summary>
		/// The name of the template the project is made from, one of the template manager's.
		/// </summary>
		public string TemplateName
		{
			get
			{
				// Items are added as template names, so the cast holds; the result is null when
				// nothing is selected.
				return (string)cbTemplate.SelectedItem;
			}
			set
			{
				cbTemplate.SelectedItem = value;
			}
		}

		/// <summary>
		/// The name of the project or file that should be created
		/// </summary>
		public override string ProjectName
		{
			get
			{
				return tboxName.Text;
			}
			set
			{
				tboxName.Text = value;
			}
		}

		/// <summary>
		/// The file extension that should be used when created the file or project
		/// </summary>
		/// <remarks>
		/// The file extension should be specfied without any dots, such as 'cs', or 'csproj'
		/// </remarks>
		public override string FileExtension
		{
			get
			{
				return fileExtension;
			}
			set
			{
				fileExtension = value;
			}
		}

		/// <summary>
		/// Returns the folder to create the directory at.  If the dialog is in an invalid
		/// state, it returns <b>null</b>.
		/// </summary>
		/// <returns></returns>
		protected override string GetCreateAtFolder()
		{
			try
			{
				// Returns null while the name is empty or the location is not absolute. Note that
				// it combines the name once more than ProjectLocation, so C:\P with X gives
				// C:\P\X, or C:\P\X\X when checked.
				if (tboxName.Text.Length > 0 && IsPathAbsolute(tboxLocation.Text)) {
					string resolvedPath = System.IO.Path.Combine (tboxLocation.Text, tboxName.Text);
					if (cbCreateDirectory.Checked)
						resolvedPath = System.IO.Path.Combine (resolvedPath, tboxName.Text);
					return System.IO.Path.GetFullPath (resolvedPath);
				}
				else
					return null;
			}
			catch(Exception e)
			{
				// Any failure, such as invalid path characters, yields null, which
				// DialogDataChanged treats as an invalid dialog.
				ErrorReportingLogger.ReportNonfatalException (e);
				return null;
			}
		}

		/// <summary>
		/// Updates the UI to indicate whether or not the project will overwrite an existing project.
		/// </summary>
		private void DialogDataChanged()
		{
			try
			{
				string location = GetCreateAtFolder();
				// Despite its name, this is true when the project file already exists at
				// ProjectLocation\Name.ext.
				bool isValid = File.Exists (System.IO.Path.Combine (ProjectLocation, System.IO.Path.ChangeExtension (ProjectName, FileExtension)));
				// The assignment is deliberate: OK is enabled exactly when a create-at path
				// exists, and that result also chooses the branch.
				if(this.btnOK.Enabled = (location != null))
				{
					plblCreateAt.Path = location;
					plblCreateAt.Visible = true;
				}
				else
				{
					plblCreateAt.Visible = false;
				}
				// An existing file overrides the enable above and marks the name in red bold.
				if(isValid)
				{
					btnOK.Enabled = false;
					tboxName.ForeColor = Color.Red;
					tboxName.Font = boldFont;
				}
				else
				{
					tboxName.ForeColor = Color.Black;
					tboxName.Font = Font;
				}
			}
			catch(Exception e)
			{
				// On any error the dialog returns to a neutral look with OK disabled and the path
				// hidden.
				ErrorReportingLogger.ReportNonfatalException (e);
				tboxName.ForeColor = Color.Black;
				tboxName.Font = Font;
				btnOK.Enabled = false;
				plblCreateAt.Visible = false;
			}
		}

		/// <summary>
		/// The name box's TextChanged is wired here too, so both text boxes share this handler.
		/// </summary>
		private void tboxLocation_TextChanged(object sender, System.EventArgs e)
		{
			DialogDataChanged ();
		}

		private void NewProjectForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Size ourArea = this.ClientSize;
			// Draws a 2-pixel sunken rule above OK, spaced by the gap under OK. With the designer
			// sizes (client 634x224, OK at 188 to 211), it spans x=8 to 626 at y=175.
			ControlPaint.DrawBorder3D(e.Graphics, plblCreateAt.Left, (btnOK.Top) - (ourArea.Height - btnOK.Bounds.Bottom), ourArea.Width - 2*plblCreateAt.Left, 2, Border3DStyle.SunkenOuter);
		}

		private void btnChooseLocation_Click(object sender, System.EventArgs e)
		{
			// This dialog's ShowDialog returns a bool; the location changes only when it returns
			// true.
			if(fbdBrowseLocation.ShowDialog (this))
			{
				tboxLocation.Text = fbdBrowseLocation.FolderPath;
			}
		}

		private void fbdBrowseLocation_SelectedChanged(object sender, MELMEREN.Windows.Forms.FolderSelectedChangedEventArgs e)
		{
			// Enables the browser's OK button only for absolute paths, matching what
			// GetCreateAtFolder requires.
			fbdBrowseLocation.EnableOkButton (IsPathAbsolute (e.SelectedFolderPath));
		}

		private void cbCreateDirectory_CheckedChanged(object sender, System.EventArgs e)
		{
			DialogDataChanged();
		}

		private void tboxName_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Typed separators are swallowed, so the name stays a single path segment.
			if(e.KeyChar == '\\')
				e.Handled = true;
			else if(e.KeyChar == '/')
				e.Handled = true;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(!System.IO.Directory.Exists(ProjectLocation))
				{
					// Creates the whole ProjectLocation chain, which includes the name folder when
					// the checkbox is on.
					System.IO.Directory.CreateDirectory(ProjectLocation);
				}
			}
			catch(System.Threading.ThreadAbortException) { throw; }
			catch(System.Threading.ThreadInterruptedException) { throw; }
			catch(MELMEREN.XUtility.XThreadAbortException) { throw; }
			catch(Exception exc)
			{
				// Other errors are shown to the user, but execution still continues to close the
				// dialog with OK.
				HandledExceptionForm.ShowHandledException(exc);
			}
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
