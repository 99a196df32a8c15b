/*
 * Edits a project on four tab pages and applies all of them only when OK is pressed. The
 * constructor loads every editor from the project; the references editor gets its own array, so
 * the project's collection is not changed before OK. btnOK_Click saves the common and
 * configuration pages, reconciles the reference list and commits the attributes page. Cancel
 * closes through the button's DialogResult without writing anything.
 */
namespace MELMEREN.IDE.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using MELMEREN.Localization;
	using MELMEREN.SourceCode;
	using MELMEREN.SourceCode.Project;
	using MELMEREN.Windows.Forms;

	/// <summary>
	/// The properties of a project on four pages: the common properties, the active configuration,
	/// the references and the assembly attributes. OK writes every page back into the project;
	/// Cancel leaves it as it was.
	/// </summary>
	[PersistFormKey("MELMEREN.IDE.Controls.ProjectPropertiesForm")]
	public class ProjectPropertiesForm : PersistForm
	{
		private readonly Project project;
		private TabControl tabs;
		private ProjectPropertiesCommonEditor commonEditor;
		private ProjectConfigurationPropertiesEditor configurationEditor;
		private AssemblyReferencesEditor referencesEditor;
		private AssemblyAttributesSettingsPage attributesPage;
		private Button btnOK;
		private Button btnCancel;

		public ProjectPropertiesForm(Project project)
		{
			if (project == null)
				throw new ArgumentNullException("project");
			this.project = project;
			InitializeComponent();

			commonEditor.LoadProjectProperties(project);
			// Without an active configuration the page is disabled, and btnOK_Click skips saving
			// it.
			if (project.ActiveConfiguration != null)
				configurationEditor.LoadConfiguration(project.ActiveConfiguration);
			else
				configurationEditor.Enabled = false;
			// Copied into a separate array, so the editor's changes do not touch the project's
			// collection.
			IReference[] references = new IReference[project.References.Count];
			project.References.CopyTo(references, 0);
			referencesEditor.References = references;
			// The attributes page reads the project service's current project when it resets.
			attributesPage.Reset();
		}

		private void InitializeComponent()
		{
			this.tabs = new TabControl();
			this.commonEditor = new ProjectPropertiesCommonEditor();
			this.configurationEditor = new ProjectConfigurationPropertiesEditor();
			this.referencesEditor = new AssemblyReferencesEditor();
			this.attributesPage = new AssemblyAttributesSettingsPage();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();
			// 
			// tabs
			// 
			this.tabs.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tabs.Location = new Point(8, 8);
			this.tabs.Size = new Size(496, 392);
			this.tabs.TabPages.Add(CreatePage("Common", commonEditor));
			this.tabs.TabPages.Add(CreatePage("Configuration", configurationEditor));
			this.tabs.TabPages.Add(CreatePage("References", referencesEditor));
			this.tabs.TabPages.Add(CreatePage("Assembly", attributesPage));
			// 
			// btnOK
			// 
			this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnOK.FlatStyle = FlatStyle.System;
			this.btnOK.Location = new Point(336, 408);
			this.btnOK.Size = new Size(80, 23);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new EventHandler(btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.FlatStyle = FlatStyle.System;
			this.btnCancel.Location = new Point(424, 408);
			this.btnCancel.Size = new Size(80, 23);
			this.btnCancel.Text = "Cancel";
			// 
			// ProjectPropertiesForm
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(512, 440);
			this.Controls.Add(this.tabs);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.MinimizeBox = false;
			this.Name = "ProjectPropertiesForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Project properties";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The tab's Name doubles as part of its localization key; its text is set later in
		/// OnLocalizationChanged.
		/// </summary>
		private static TabPage CreatePage(string name, Control page)
		{
			TabPage tabPage = new TabPage();
			tabPage.Name = name;
			page.Dock = DockStyle.Fill;
			tabPage.Controls.Add(page);
			return tabPage;
		}

		private string GetString(string name)
		{
			return LocalizationManager.GetString("MELMEREN.IDE.Controls.ProjectPropertiesForm." + name);
		}

		protected override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged(e);
			this.Text = GetString("Text");
			foreach (TabPage page in tabs.TabPages)
			{
				// For example, the "References" tab looks up "Page.References".
				page.Text = GetString("Page." + page.Name);
			}
			btnOK.Text = GetString("btnOK.Text");
			btnCancel.Text = GetString("btnCancel.Text");
		}

		/// <summary>
		/// Writes the pages into the project: the references the editor no longer holds leave the
		/// project, the ones it gained join it.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			commonEditor.SaveProjectProperties(project);
			if (project.ActiveConfiguration != null)
				configurationEditor.SaveConfiguration(project.ActiveConfiguration);

			List<IReference> kept = new List<IReference>(referencesEditor.References);
			// Snapshot, because the loop below removes from the collection being compared.
			IReference[] old = new IReference[project.References.Count];
			project.References.CopyTo(old, 0);
			// Removes what the editor dropped, then adds what it gained: project {A, B} with
			// editor {B, C} removes A and adds C, and B stays in place.
			foreach (IReference reference in old)
			{
				if (!kept.Contains(reference))
					project.References.Remove(reference);
			}
			foreach (IReference reference in kept)
			{
				if (!project.References.Contains(reference))
					project.References.Add(reference);
			}

			attributesPage.OnCommit();
			// The OK button has no DialogResult of its own, so setting it here is what closes the
			// modal dialog.
			DialogResult = DialogResult.OK;
		}
	}
}
