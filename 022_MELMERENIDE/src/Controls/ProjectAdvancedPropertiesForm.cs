/*
 * Edits the advanced project properties in a fixed two-column form: labels at x 16, editors at x
 * 144. FromProject copies the project's property values into the controls, and ToProject copies
 * them back without checking them. The Run Post-build Event combo box maps its item indexes
 * directly to RunPostBuildEvent values, so the item order and the enum order must match. The label
 * and item texts in InitializeComponent are placeholders that OnLocalizationChanged replaces.
 */
namespace MELMEREN.IDE.Controls
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using MELMEREN.Localization;
	using MELMEREN.SourceCode.Project;
	using MELMEREN.Windows.Forms;

	/// <summary>
	/// The project properties the common page does not show: the default namespace, the startup
	/// object, the reference path and the build events. FromProject fills the fields, ToProject
	/// writes them back (the common page calls it only when the dialog closes with OK).
	/// </summary>
	[PersistFormKey("MELMEREN.IDE.Controls.ProjectAdvancedPropertiesForm")]
	public class ProjectAdvancedPropertiesForm : PersistForm
	{
		private Label lblDefaultNamespace;
		private TextBox tbDefaultNamespace;
		private Label lblStartupObject;
		private TextBox tbStartupObject;
		private Label lblReferencePath;
		private TextBox tbReferencePath;
		private Label lblPreBuildEvent;
		private TextBox tbPreBuildEvent;
		private Label lblPostBuildEvent;
		private TextBox tbPostBuildEvent;
		private Label lblRunPostBuildEvent;
		private ComboBox cbRunPostBuildEvent;
		private Button btnOK;
		private Button btnCancel;

		public ProjectAdvancedPropertiesForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Rows are laid out by top coordinate: single-line rows are 32 apart, and the 48-high
		/// build event boxes take 56.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.lblDefaultNamespace = AddLabel("Default Namespace", 16);
			this.tbDefaultNamespace = AddTextBox(16, 20);
			this.lblStartupObject = AddLabel("Startup Object", 48);
			this.tbStartupObject = AddTextBox(48, 20);
			this.lblReferencePath = AddLabel("Reference Path", 80);
			this.tbReferencePath = AddTextBox(80, 20);
			this.lblPreBuildEvent = AddLabel("Pre-build Event", 112);
			this.tbPreBuildEvent = AddTextBox(112, 48);
			this.lblPostBuildEvent = AddLabel("Post-build Event", 168);
			this.tbPostBuildEvent = AddTextBox(168, 48);
			this.lblRunPostBuildEvent = AddLabel("Run Post-build Event", 224);
			// 
			// cbRunPostBuildEvent: items in the order of RunPostBuildEvent
			// 
			this.cbRunPostBuildEvent = new ComboBox();
			this.cbRunPostBuildEvent.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbRunPostBuildEvent.Items.AddRange(new object[] { "Always", "On build success" });
			this.cbRunPostBuildEvent.Location = new Point(144, 224);
			this.cbRunPostBuildEvent.Size = new Size(288, 21);
			this.Controls.Add(this.cbRunPostBuildEvent);
			// 
			// btnOK
			// 
			this.btnOK = new Button();
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.FlatStyle = FlatStyle.System;
			this.btnOK.Location = new Point(264, 264);
			this.btnOK.Size = new Size(80, 23);
			this.btnOK.Text = "OK";
			this.Controls.Add(this.btnOK);
			// 
			// btnCancel
			// 
			this.btnCancel = new Button();
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.FlatStyle = FlatStyle.System;
			this.btnCancel.Location = new Point(352, 264);
			this.btnCancel.Size = new Size(80, 23);
			this.btnCancel.Text = "Cancel";
			this.Controls.Add(this.btnCancel);
			// 
			// ProjectAdvancedPropertiesForm
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(448, 300);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProjectAdvancedPropertiesForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Advanced Options";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Creates a label in the left column and adds it to the form.
		/// </summary>
		private Label AddLabel(string text, int top)
		{
			Label label = new Label();
			label.Location = new Point(16, top);
			label.Size = new Size(128, 20);
			label.Text = text;
			label.TextAlign = ContentAlignment.MiddleLeft;
			this.Controls.Add(label);
			return label;
		}

		private TextBox AddTextBox(int top, int height)
		{
			TextBox textBox = new TextBox();
			textBox.Location = new Point(144, top);
			// Any height above one line turns the box into a multiline box: 48 for the build
			// events, 20 for single-line fields.
			textBox.Multiline = height > 20;
			textBox.Size = new Size(288, height);
			this.Controls.Add(textBox);
			return textBox;
		}

		private string GetString(string name)
		{
			return LocalizationManager.GetString("MELMEREN.IDE.Controls.ProjectAdvancedPropertiesForm." + name);
		}

		protected override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged(e);
			this.Text = GetString("Text");
			lblDefaultNamespace.Text = GetString("lblDefaultNamespace.Text");
			lblStartupObject.Text = GetString("lblStartupObject.Text");
			lblReferencePath.Text = GetString("lblReferencePath.Text");
			lblPreBuildEvent.Text = GetString("lblPreBuildEvent.Text");
			lblPostBuildEvent.Text = GetString("lblPostBuildEvent.Text");
			lblRunPostBuildEvent.Text = GetString("lblRunPostBuildEvent.Text");
			// Assigning by index keeps the selection.
			cbRunPostBuildEvent.Items[0] = GetString("RunPostBuildEvent.Always");
			cbRunPostBuildEvent.Items[1] = GetString("RunPostBuildEvent.OnBuildSuccess");
			btnOK.Text = GetString("btnOK.Text");
			btnCancel.Text = GetString("btnCancel.Text");
		}

		public void FromProject(Project project)
		{
			// Rejects null before reading the project's properties.
			if (project == null)
				throw new ArgumentNullException("project");
			ProjectProperties properties = project.Properties;
			tbDefaultNamespace.Text = properties.DefaultNamespace;
			tbStartupObject.Text = properties.StartupObject;
			tbReferencePath.Text = properties.ReferencePath;
			tbPreBuildEvent.Text = properties.PreBuildEvent;
			tbPostBuildEvent.Text = properties.PostBuildEvent;
			// Casts the enum to an item index; a value outside 0..1 makes SelectedIndex throw
			// ArgumentOutOfRangeException.
			cbRunPostBuildEvent.SelectedIndex = (int)properties.RunPostBuildEvent;
		}

		public void ToProject(Project project)
		{
			if (project == null)
				throw new ArgumentNullException("project");
			ProjectProperties properties = project.Properties;
			properties.DefaultNamespace = tbDefaultNamespace.Text;
			properties.StartupObject = tbStartupObject.Text;
			properties.ReferencePath = tbReferencePath.Text;
			properties.PreBuildEvent = tbPreBuildEvent.Text;
			properties.PostBuildEvent = tbPostBuildEvent.Text;
			// Casts the index back to the enum, so "Always" at index 0 maps to enum value 0.
			properties.RunPostBuildEvent = (RunPostBuildEvent)cbRunPostBuildEvent.SelectedIndex;
		}
	}
}
