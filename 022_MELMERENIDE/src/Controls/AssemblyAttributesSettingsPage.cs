using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Windows.Forms;

using MELMEREN.CodeCompletion;
using MELMEREN.IDE.Services;
using MELMEREN.IDE.Utilities;
using MELMEREN.Localization;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Project;
using MELMEREN.SourceCode.UserData;
using static MELMEREN.SourceCode.UserData.DataObject;
using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;

using Attribute = MELMEREN.SourceCode.UserData.Attribute;

namespace MELMEREN.IDE.Controls
{
	public class AssemblyAttributesSettingsPage : SettingsPageControl
	{
		/// <summary>
		/// Each of these names spells a System.Reflection attribute type as a SimpleName followed
		/// by nested QualName parts. ResetAttribute uses it to look up existing attributes of that
		/// type, and CommitAttribute uses it to remove and create them.
		/// </summary>
		private static readonly GeneralName SystemReflectionAssemblyTitleAttributeTypeName
			= new GeneralName(
				new SimpleName("System"),
				new QualName(
					new SimpleName("Reflection"),
					new QualName(
						new SimpleName("AssemblyTitleAttribute"))));
		private static readonly GeneralName SystemReflectionAssemblyCompanyAttributeTypeName
			= new GeneralName(
				new SimpleName("System"),
				new QualName(
					new SimpleName("Reflection"),
					new QualName(
						new SimpleName("AssemblyCompanyAttribute"))));
		private static readonly GeneralName SystemReflectionAssemblyDescriptionAttributeTypeName
			= new GeneralName(
				new SimpleName("System"),
				new QualName(
					new SimpleName("Reflection"),
					new QualName(
						new SimpleName("AssemblyDescriptionAttribute"))));
		private static readonly GeneralName SystemReflectionAssemblyVersionAttributeTypeName
			= new GeneralName(
				new SimpleName("System"),
				new QualName(
					new SimpleName("Reflection"),
					new QualName(
						new SimpleName("AssemblyVersionAttribute"))));
		private static readonly GeneralName SystemReflectionAssemblyCopyrightAttributeTypeName
			= new GeneralName(
				new SimpleName("System"),
				new QualName(
					new SimpleName("Reflection"),
					new QualName(
						new SimpleName("AssemblyCopyrightAttribute"))));
		private static readonly GeneralName SystemReflectionAssemblyTrademarkAttributeTypeName
			= new GeneralName(
				new SimpleName("System"),
				new QualName(
					new SimpleName("Reflection"),
					new QualName(
						new SimpleName("AssemblyTrademarkAttribute"))));
        private static readonly GeneralName SystemReflectionAssemblyConfigurationAttributeTypeName
			= new GeneralName(
				new SimpleName("System"),
				new QualName(
					new SimpleName("Reflection"),
					new QualName(
						new SimpleName("AssemblyConfigurationAttribute"))));

        private EtchedControl ecLine;
		/// <summary>
		/// Each check box pairs with the text box of the same suffix. The check box decides whether
		/// CommitAttribute emits that attribute, and its handler enables or disables the paired
		/// text box.
		/// </summary>
		private CheckBox cbConfiguration;
		private CheckBox cbCopyright;
		private CheckBox cbTrademark;
		private CheckBox cbDescription;
		private CheckBox cbVersion;
		private CheckBox cbCompany;
		private CheckBox cbTitle;
		private TextBox tbTitle;
		private TextBox tbCompany;
		private TextBox tbCopyright;
		private TextBox tbVersion;
		private TextBox tbTrademark;
		private TextBox tbConfiguration;
		private TextBox tbDescription;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private Container components = null;

		/// <summary>
		/// The constructor only builds the controls; their values come from OnLocalizationChanged
		/// and OnReset.
		/// </summary>
		public AssemblyAttributesSettingsPage()
		{
			InitializeComponent();
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The given key is prefixed with the full class path, so "PageName" is looked up as
		/// "MELMEREN.IDE.Controls.AssemblyAttributesSettingsPage.PageName"; args are passed through
		/// unchanged.
		/// </summary>
		private string GetString(string value, params object[] args)
		{
			return LocalizationManager.GetString(
				"MELMEREN.IDE.Controls.AssemblyAttributesSettingsPage." + value, args );
		}

        public override string PageName
		{
			get	{ return this.GetString("PageName"); }
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
		    this.cbDescription = new CheckBox();
		    this.cbCopyright = new CheckBox();
		    this.cbTrademark = new CheckBox();
		    this.cbConfiguration = new CheckBox();
		    this.cbVersion = new CheckBox();
		    this.cbCompany = new CheckBox();
		    this.cbTitle = new CheckBox();
		    this.tbTitle = new TextBox();
		    this.tbCompany = new TextBox();
		    this.tbCopyright = new TextBox();
		    this.tbVersion = new TextBox();
		    this.tbTrademark = new TextBox();
		    this.tbConfiguration = new TextBox();
		    this.tbDescription = new TextBox();
		    this.ecLine = new EtchedControl();
		    this.SuspendLayout();
		    // 
		    // cbDescription
		    // 
		    this.cbDescription.Location = new Point(16, 72);
		    this.cbDescription.Name = "cbDescription";
		    this.cbDescription.Size = new Size(128, 24);
		    this.cbDescription.TabIndex = 0;
		    this.cbDescription.Text = "Description";
		    this.cbDescription.CheckedChanged += new System.EventHandler(this.cbDescription_CheckedChanged);
		    // 
		    // cbCopyright
		    // 
		    this.cbCopyright.Location = new Point(16, 232);
		    this.cbCopyright.Name = "cbCopyright";
		    this.cbCopyright.Size = new Size(128, 24);
		    this.cbCopyright.TabIndex = 1;
		    this.cbCopyright.Text = "Copyright";
		    this.cbCopyright.CheckedChanged += new System.EventHandler(this.cbCopyright_CheckedChanged);
		    // 
		    // cbTrademark
		    // 
		    this.cbTrademark.Location = new Point(16, 264);
		    this.cbTrademark.Name = "cbTrademark";
		    this.cbTrademark.Size = new Size(128, 24);
		    this.cbTrademark.TabIndex = 2;
		    this.cbTrademark.Text = "Trademark";
		    this.cbTrademark.CheckedChanged += new System.EventHandler(this.cbTrademark_CheckedChanged);
		    // 
		    // cbConfiguration
		    // 
		    this.cbConfiguration.Location = new Point(16, 296);
		    this.cbConfiguration.Name = "cbConfiguration";
		    this.cbConfiguration.Size = new Size(128, 24);
		    this.cbConfiguration.TabIndex = 3;
		    this.cbConfiguration.Text = "Configuration";
		    this.cbConfiguration.CheckedChanged += new System.EventHandler(this.cbConfiguration_CheckedChanged);
		    // 
		    // cbVersion
		    // 
		    this.cbVersion.Location = new Point(16, 160);
		    this.cbVersion.Name = "cbVersion";
		    this.cbVersion.Size = new Size(128, 24);
		    this.cbVersion.TabIndex = 4;
		    this.cbVersion.Text = "Version";
		    this.cbVersion.CheckedChanged += new System.EventHandler(this.cbVersion_CheckedChanged);
		    // 
		    // cbCompany
		    // 
		    this.cbCompany.Location = new Point(16, 40);
		    this.cbCompany.Name = "cbCompany";
		    this.cbCompany.Size = new Size(128, 24);
		    this.cbCompany.TabIndex = 5;
		    this.cbCompany.Text = "Company";
		    this.cbCompany.CheckedChanged += new System.EventHandler(this.cbCompany_CheckedChanged);
		    // 
		    // cbTitle
		    // 
		    this.cbTitle.Location = new Point(16, 8);
		    this.cbTitle.Name = "cbTitle";
		    this.cbTitle.Size = new Size(128, 24);
		    this.cbTitle.TabIndex = 6;
		    this.cbTitle.Text = "Title";
		    this.cbTitle.CheckedChanged += new System.EventHandler(this.cbTitle_CheckedChanged);
		    // 
		    // tbTitle
		    // 
		    this.tbTitle.Location = new Point(168, 8);
		    this.tbTitle.Name = "tbTitle";
		    this.tbTitle.Size = new Size(288, 20);
		    this.tbTitle.TabIndex = 7;
		    this.tbTitle.Text = "";
		    this.tbTitle.TextChanged += new System.EventHandler(this.tbConfiguration_TextChanged);
		    // 
		    // tbCompany
		    // 
		    this.tbCompany.Location = new Point(168, 40);
		    this.tbCompany.Name = "tbCompany";
		    this.tbCompany.Size = new Size(288, 20);
		    this.tbCompany.TabIndex = 8;
		    this.tbCompany.Text = "";
		    this.tbCompany.TextChanged += new System.EventHandler(this.tbConfiguration_TextChanged);
		    // 
		    // tbCopyright
		    // 
		    this.tbCopyright.Location = new Point(168, 232);
		    this.tbCopyright.Name = "tbCopyright";
		    this.tbCopyright.Size = new Size(288, 20);
		    this.tbCopyright.TabIndex = 9;
		    this.tbCopyright.Text = "";
		    this.tbCopyright.TextChanged += new System.EventHandler(this.tbConfiguration_TextChanged);
		    // 
		    // tbVersion
		    // 
		    this.tbVersion.Location = new Point(168, 160);
		    this.tbVersion.Name = "tbVersion";
		    this.tbVersion.Size = new Size(88, 20);
		    this.tbVersion.TabIndex = 10;
		    this.tbVersion.Text = "";
		    this.tbVersion.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbVersion_KeyDown);
		    this.tbVersion.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbVersion_KeyPress);
		    this.tbVersion.TextChanged += new System.EventHandler(this.tbConfiguration_TextChanged);
		    // 
		    // tbTrademark
		    // 
		    this.tbTrademark.Location = new Point(168, 264);
		    this.tbTrademark.Name = "tbTrademark";
		    this.tbTrademark.Size = new Size(288, 20);
		    this.tbTrademark.TabIndex = 11;
		    this.tbTrademark.Text = "";
		    this.tbTrademark.TextChanged += new System.EventHandler(this.tbConfiguration_TextChanged);
		    // 
		    // tbConfiguration
		    // 
		    this.tbConfiguration.Location = new Point(168, 296);
		    this.tbConfiguration.Name = "tbConfiguration";
		    this.tbConfiguration.Size = new Size(288, 20);
		    this.tbConfiguration.TabIndex = 12;
		    this.tbConfiguration.Text = "";
		    this.tbConfiguration.TextChanged += new System.EventHandler(this.tbConfiguration_TextChanged);
		    // 
		    // tbDescription
		    // 
		    this.tbDescription.Location = new Point(168, 72);
		    this.tbDescription.Multiline = true;
		    this.tbDescription.Name = "tbDescription";
		    this.tbDescription.Size = new Size(288, 80);
		    this.tbDescription.TabIndex = 13;
		    this.tbDescription.Text = "";
		    this.tbDescription.TextChanged += new System.EventHandler(this.tbConfiguration_TextChanged);
		    // 
		    // ecLine
		    // 
		    this.ecLine.EtchedStyle = EtchedStyle.Etched;
		    this.ecLine.Location = new Point(16, 216);
		    this.ecLine.Name = "ecLine";
		    this.ecLine.Size = new Size(440, 2);
		    this.ecLine.TabIndex = 14;
		    this.ecLine.TabStop = false;
		    // 
		    // AssemblyAttributesSettingsPage
		    // 
		    this.Controls.Add(this.ecLine);
		    this.Controls.Add(this.tbDescription);
		    this.Controls.Add(this.tbConfiguration);
		    this.Controls.Add(this.tbTrademark);
		    this.Controls.Add(this.tbVersion);
		    this.Controls.Add(this.tbCopyright);
		    this.Controls.Add(this.tbCompany);
		    this.Controls.Add(this.tbTitle);
		    this.Controls.Add(this.cbTitle);
		    this.Controls.Add(this.cbCompany);
		    this.Controls.Add(this.cbVersion);
		    this.Controls.Add(this.cbConfiguration);
		    this.Controls.Add(this.cbTrademark);
		    this.Controls.Add(this.cbCopyright);
		    this.Controls.Add(this.cbDescription);
		    this.Name = "AssemblyAttributesSettingsPage";
		    this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Relabels the check boxes and loads localized default text into every text box. Because
		/// those boxes share a TextChanged handler, each assignment also sets the page's IsDirty.
		/// </summary>
		protected internal override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged(e);

			this.cbTitle.Text = this.GetString("cbTitle.Text");
			this.cbCompany.Text = this.GetString("cbCompany.Text");
			this.cbDescription.Text = this.GetString("cbDescription.Text");
			this.cbVersion.Text = this.GetString("cbVersion.Text");
			this.cbCopyright.Text = this.GetString("cbCopyright.Text");
			this.cbConfiguration.Text = this.GetString("cbConfiguration.Text");
			this.cbTrademark.Text = this.GetString("cbTrademark.Text");

			// The default title is built from the project's assembly name when there is a current
			// project.
			IProjectService projectService = (IProjectService)
				XServiceManager.Services[typeof(IProjectService)];
			if(projectService != null && projectService.CurrentProject != null)
			{
				// Don't mark project as changed.
				bool isDirty = projectService.CurrentProject.IsDirty;
				this.tbTitle.Text = this.GetString("tbTitle.Text",
					FileNameUtility.GetSafeProjectName(
						projectService.CurrentProject.Properties.AssemblyName));
				// The project's own flag is written back only when it differs from the value saved
				// before the title was set.
				if(isDirty != projectService.CurrentProject.IsDirty)
				{
					projectService.CurrentProject.IsDirty = isDirty;
				}
			}
			else
			{
				// With no service or no current project, the default title comes from
				// GetSafeProjectName(null).
				this.tbTitle.Text = this.GetString("tbTitle.Text",
					FileNameUtility.GetSafeProjectName(null));
			}
			this.tbCompany.Text = this.GetString("tbCompany.Text");
			this.tbDescription.Text = this.GetString("tbDescription.Text",
				ApplicationManager.ApplicationName);
			this.tbVersion.Text = this.GetString("tbVersion.Text");
			this.tbCopyright.Text = this.GetString("tbCopyright.Text");
			this.tbConfiguration.Text = this.GetString("tbConfiguration.Text");
			this.tbTrademark.Text = this.GetString("tbTrademark.Text");
		}

		/// <summary>
		/// Returns the first non-null project item whose RootNamespace is set, in enumeration
		/// order. It returns null when the service, the current project, or any such item is
		/// absent. OnReset and OnCommit both call it, so they work on the same item while the
		/// project's items stay unchanged.
		/// </summary>
		private ProjectItem GetFirstProjectItem()
		{
			IProjectService projectService = (IProjectService)
				XServiceManager.Services[typeof(IProjectService)];
			if(projectService != null && projectService.CurrentProject != null)
			{
				foreach(ProjectItem projectItem in projectService.CurrentProject.ProjectItems)
				{
					if(projectItem != null
						&& projectItem.RootNamespace != null)
					{
						return projectItem;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Writes one attribute type back to the item's root namespace from one check box and text
		/// box pair. All four arguments must be non-null.
		/// </summary>
		private void CommitAttribute(
			CheckBox				cbBox, 
			TextBox					tbBox, 
			ProjectItem				item, 
			GeneralName	attributeTypeName)
		{
			if(cbBox == null) throw new ArgumentNullException("cbBox");
			if(tbBox == null) throw new ArgumentNullException("tbBox");
			if(item == null) throw new ArgumentNullException("item");
			if(attributeTypeName == null) throw new ArgumentNullException("attributeTypeName");

			// Remove existing.
			IAttribute[] attributes = item.RootNamespace.Attributes.GetAttributes(attributeTypeName);
			// A null result is treated as nothing to remove. Removing every match first means that
			// a checked box leaves exactly one attribute of the type, and an unchecked box leaves
			// none.
			if(attributes != null)
			{
				foreach(IAttribute attribute in attributes)
				{
					item.RootNamespace.Attributes.Remove(attribute);
				}
			}

			// Add attribute.
			if(cbBox.Checked)
			{
				// The text box's text, even when empty, becomes the single positional parameter.
				// For example, a checked Version box holding "1.0.*" yields one
				// AssemblyVersionAttribute with that text.
				Attribute attribute = new Attribute(
					null, 
					new TypeReference(null, attributeTypeName));
				// The assembly target makes the attribute apply to the assembly rather than to the
				// namespace it is stored in.
				attribute.Target.Value = AttributeTarget.Assembly;
				attribute.ParameterList.PositionalParameters.Add(new PositionalParameter(null,
					tbBox.Text, true));
				item.RootNamespace.Attributes.Add(attribute);
			}
		}

		/// <summary>
		/// Loads one attribute type from the item into its check box and text box; all arguments
		/// must be non-null.
		/// </summary>
		private void ResetAttribute(
			CheckBox				cbBox, 
			TextBox					tbBox, 
			ProjectItem				item, 
			GeneralName	attributeTypeName)
		{
			if(cbBox == null) throw new ArgumentNullException("cbBox");
			if(tbBox == null) throw new ArgumentNullException("tbBox");
			if(item == null) throw new ArgumentNullException("item");
			if(attributeTypeName == null) throw new ArgumentNullException("attributeTypeName");

			// Get attributes.
			IAttribute[] attributes = item.RootNamespace.Attributes
				.GetAttributes(attributeTypeName);
			// When no attribute exists, the text box keeps the localized default that
			// OnLocalizationChanged set before this call. Setting Checked can raise
			// CheckedChanged, which also updates Enabled and IsDirty.
			if(attributes == null || attributes.Length == 0)
			{
				cbBox.Checked = false;
				tbBox.Enabled = false;
			}
			else
			{
				cbBox.Checked = true;
				tbBox.Enabled = true;
				// Only the first attribute's first positional parameter is shown. Any further
				// attributes of the same type are ignored here, but CommitAttribute removes them.
				tbBox.Text = attributes[0].ParameterList
					.PositionalParameters[0].Expression.Value;
			}
		}

		/// <summary>
		/// Order matters here. Localized defaults are applied first, so that the ResetAttribute
		/// calls overwrite only the boxes whose attribute exists in the project.
		/// </summary>
		protected internal override void OnReset()
		{
			ProjectItem item = this.GetFirstProjectItem();

			this.OnLocalizationChanged(EventArgs.Empty);

			foreach(Control control in this.Controls)
			{
				// Every child control, the separator included, is enabled only when a project item
				// with a root namespace was found.
				control.Enabled = !(item == null);
			}

			if(item != null)
			{
				// Reset assembly title.
				this.ResetAttribute(this.cbTitle, this.tbTitle, item,
					SystemReflectionAssemblyTitleAttributeTypeName);

				// Reset assembly company.
				this.ResetAttribute(this.cbCompany, this.tbCompany, item,
					SystemReflectionAssemblyCompanyAttributeTypeName);

				// Reset assembly description.
				this.ResetAttribute(this.cbDescription, this.tbDescription, item,
					SystemReflectionAssemblyDescriptionAttributeTypeName);

				// Reset assembly version.
				this.ResetAttribute(this.cbVersion, this.tbVersion, item,
					SystemReflectionAssemblyVersionAttributeTypeName);

				// Reset assembly copyright.
				this.ResetAttribute(this.cbCopyright, this.tbCopyright, item,
					SystemReflectionAssemblyCopyrightAttributeTypeName);

				// Reset assembly trademark.
				this.ResetAttribute(this.cbTrademark, this.tbTrademark, item,
					SystemReflectionAssemblyTrademarkAttributeTypeName);

				// Reset assembly configuration.
				this.ResetAttribute(this.cbConfiguration, this.tbConfiguration, item,
					SystemReflectionAssemblyConfigurationAttributeTypeName);
			}
		}

		/// <summary>
		/// Without a project item nothing is written. Each attribute type is removed and re-added
		/// independently, so the order of these calls does not affect the result.
		/// </summary>
		protected internal override void OnCommit()
		{
			ProjectItem item = this.GetFirstProjectItem();

			if(item != null)
			{
				// Commit assembly title.
				this.CommitAttribute(cbTitle, tbTitle, item, 
					SystemReflectionAssemblyTitleAttributeTypeName);

				// Commit assembly company.
				this.CommitAttribute(cbCompany, tbCompany, item, 
					SystemReflectionAssemblyCompanyAttributeTypeName);

				// Commit assembly description.
				this.CommitAttribute(cbDescription, tbDescription, item, 
					SystemReflectionAssemblyDescriptionAttributeTypeName);

				// Commit assembly version.
				this.CommitAttribute(cbVersion, tbVersion, item, 
					SystemReflectionAssemblyVersionAttributeTypeName);

				// Commit assembly copyright.
				this.CommitAttribute(cbCopyright, tbCopyright, item, 
					SystemReflectionAssemblyCopyrightAttributeTypeName);

				// Commit assembly trademark.
				this.CommitAttribute(cbTrademark, tbTrademark, item, 
					SystemReflectionAssemblyTrademarkAttributeTypeName);

				// Commit assembly configuration.
				this.CommitAttribute(cbConfiguration, tbConfiguration, item, 
					SystemReflectionAssemblyConfigurationAttributeTypeName);
			}
		}

		/// <summary>
		/// Each check box handler keeps its text box's Enabled state in step with the box and marks
		/// the page dirty.
		/// </summary>
		private void cbConfiguration_CheckedChanged(object sender, EventArgs e)
		{
			this.tbConfiguration.Enabled = this.cbConfiguration.Checked;
			this.IsDirty = true;
		}

		private void cbTrademark_CheckedChanged(object sender, EventArgs e)
		{
			this.tbTrademark.Enabled = this.cbTrademark.Checked;
			this.IsDirty = true;
		}

		private void cbCopyright_CheckedChanged(object sender, EventArgs e)
		{
			this.tbCopyright.Enabled = this.cbCopyright.Checked;
			this.IsDirty = true;
		}

		private void cbVersion_CheckedChanged(object sender, EventArgs e)
		{
			this.tbVersion.Enabled = this.cbVersion.Checked;
			this.IsDirty = true;
		}

		private void cbDescription_CheckedChanged(object sender, EventArgs e)
		{
			this.tbDescription.Enabled = this.cbDescription.Checked;
			this.IsDirty = true;
		}

		private void cbCompany_CheckedChanged(object sender, EventArgs e)
		{
			this.tbCompany.Enabled = this.cbCompany.Checked;
			this.IsDirty = true;
		}

		private void cbTitle_CheckedChanged(object sender, EventArgs e)
		{
			this.tbTitle.Enabled = this.cbTitle.Checked;
			this.IsDirty = true;
		}

		/// <summary>
		/// Shared by all seven text boxes: any text change, including the defaults set in
		/// OnLocalizationChanged, marks the page dirty.
		/// </summary>
		private void tbConfiguration_TextChanged(object sender, EventArgs e)
		{
			this.IsDirty = true;
		}

		/// <summary>
		/// Wired to the version box's KeyDown event; the body does nothing.
		/// </summary>
		private void tbVersion_KeyDown(object sender, KeyEventArgs e)
		{
		}

		/// <summary>
		/// Typed characters in the version box are limited to digits, '.', '*' and backspace
		/// (character code 8). Any other key beeps and sets Handled, so the character is not
		/// inserted. char.IsDigit also accepts non-ASCII decimal digits.
		/// </summary>
		private void tbVersion_KeyPress(object sender, KeyPressEventArgs e)
		{
			if(e.KeyChar != '.' && e.KeyChar != '*' && !char.IsDigit(e.KeyChar))
			{
				if(e.KeyChar == 8)
				{
					// BackSpace: just allow it!
				}
				else
				{
					XApplicationUtility.Beep();
					e.Handled = true;
				}
			}
		}
	}
}
