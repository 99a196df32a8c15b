namespace MELMEREN.IDE.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Windows.Forms;
	using MELMEREN.GAC;
	using MELMEREN.Localization;
	using MELMEREN.SourceCode;
	using MELMEREN.SourceCode.UserData;
	using MELMEREN.Windows.Forms;

	/// <summary>
	/// Lets the user pick assemblies to reference: from the assemblies found in the framework's
	/// assembly locations (or the compact framework's), or from an assembly file loaded with Browse.
	/// The picked assemblies come back as references with no owner.
	/// </summary>
	[PersistFormKey("MELMEREN.IDE.Controls.AddReferenceForm")]
	public class AddReferenceForm : PersistForm
	{
		private AssemblyReferenceView assemblyReferenceView;
		private Button btnBrowse;
		private Button btnOK;
		private Button btnCancel;
		private OpenFileDialog ofdAssembly;

		private bool showCompactFramework;
		private IReference[] selectedReferences;

		public AddReferenceForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Whether the list shows the compact framework's assemblies instead of the framework's.
		/// </summary>
		public bool ShowCompactFramework
		{
			get { return showCompactFramework; }
			set { showCompactFramework = value; }
		}

		/// <summary>
		/// The references the user picked, set when the dialog closes with OK.
		/// </summary>
		public IReference[] SelectedReferences
		{
			get { return selectedReferences; }
		}

		private void InitializeComponent()
		{
			this.assemblyReferenceView = new AssemblyReferenceView();
			this.btnBrowse = new Button();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.ofdAssembly = new OpenFileDialog();
			this.SuspendLayout();
			// 
			// assemblyReferenceView
			// 
			this.assemblyReferenceView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.assemblyReferenceView.Location = new System.Drawing.Point(8, 8);
			this.assemblyReferenceView.Name = "assemblyReferenceView";
			this.assemblyReferenceView.Size = new System.Drawing.Size(480, 352);
			this.assemblyReferenceView.TabIndex = 0;
			this.assemblyReferenceView.SelectedChanged += new EventHandler(assemblyReferenceView_SelectedChanged);
			this.assemblyReferenceView.ListDoubleClick += new EventHandler(assemblyReferenceView_ListDoubleClick);
			// 
			// btnBrowse
			// 
			this.btnBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnBrowse.FlatStyle = FlatStyle.System;
			this.btnBrowse.Location = new System.Drawing.Point(496, 8);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(80, 23);
			this.btnBrowse.TabIndex = 1;
			this.btnBrowse.Text = "Browse...";
			this.btnBrowse.Click += new EventHandler(btnBrowse_Click);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnOK.Enabled = false;
			this.btnOK.FlatStyle = FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(496, 306);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new EventHandler(btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.FlatStyle = FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(496, 337);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			// 
			// ofdAssembly
			// 
			this.ofdAssembly.Filter = "Assemblies|*.dll;*.exe";
			// 
			// AddReferenceForm
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(584, 368);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.assemblyReferenceView);
			this.MinimizeBox = false;
			this.Name = "AddReferenceForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Add Reference";
			this.ResumeLayout(false);
		}

		private string GetString(string name)
		{
			return LocalizationManager.GetString("MELMEREN.IDE.Controls.AddReferenceForm." + name);
		}

		protected override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged(e);
			this.Text = GetString("Text");
			btnBrowse.Text = GetString("btnBrowse.Text");
			btnOK.Text = GetString("btnOK.Text");
			btnCancel.Text = GetString("btnCancel.Text");
			ofdAssembly.Filter = GetString("ofdAssembly.Filter");
		}

		/// <summary>
		/// The list is filled when the dialog is shown, from the locations of the chosen framework.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			AssemblyLocations locations = showCompactFramework ? AssemblyLocations.InstanceCompactFramework : AssemblyLocations.InstanceFramework;
			using (new WaitCursor())
			{
				assemblyReferenceView.BeginUpdate();
				try
				{
					foreach (AssemblyName name in locations)
					{
						assemblyReferenceView.AddAssemblyName(name);
					}
				}
				finally
				{
					assemblyReferenceView.EndUpdate();
				}
			}
		}

		private void assemblyReferenceView_SelectedChanged(object sender, EventArgs e)
		{
			btnOK.Enabled = assemblyReferenceView.SelectedItemsCount > 0;
		}

		private void assemblyReferenceView_ListDoubleClick(object sender, EventArgs e)
		{
			if (assemblyReferenceView.SelectedItemsCount > 0)
			{
				Accept(assemblyReferenceView.SelectedItems);
			}
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			Accept(assemblyReferenceView.SelectedItems);
		}

		/// <summary>
		/// An assembly file the user browses to is referenced at once; a file that is not an
		/// assembly is reported and the dialog stays open.
		/// </summary>
		private void btnBrowse_Click(object sender, EventArgs e)
		{
			if (ofdAssembly.ShowDialog(this) != DialogResult.OK)
			{
				return;
			}
			AssemblyName name;
			try
			{
				name = AssemblyName.GetAssemblyName(ofdAssembly.FileName);
			}
			catch (Exception ex)
			{
				HandledExceptionForm.ShowHandledException(ex);
				return;
			}
			Accept(new AssemblyName[] { name });
		}

		private void Accept(AssemblyName[] names)
		{
			List<IReference> references = new List<IReference>();
			foreach (AssemblyName name in names)
			{
				references.Add(new AssemblyReference(null, name));
			}
			selectedReferences = references.ToArray();
			DialogResult = DialogResult.OK;
		}
	}
}
