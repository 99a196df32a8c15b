/*
 * Lets the user pick assemblies to add as project references, either from a list of installed
 * framework assemblies or from files. OnLoad fills the list from the framework or compact
 * framework location set and disables OK. Selection changes re-enable OK. OK, a double-click in
 * the list, or a successful Browse all go through Accept. Accept turns the chosen AssemblyNames
 * into AssemblyReference objects in SelectedReferences and closes with DialogResult.OK.
 * ShowCompactFramework and SelectionMode have to be set before the form is shown to take effect.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

using MELMEREN.GAC;
using MELMEREN.Localization;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Windows.Forms;

namespace MELMEREN.IDE.Controls
{
	/// <summary>
	/// Picks assemblies to reference: the framework's assemblies (or the compact framework's) are
	/// listed, an assembly file can be added with Browse. OK gives the selected ones as
	/// <see cref="SelectedReferences"/>.
	/// </summary>
	[PersistFormKey("MELMEREN.IDE.Controls.AddReferenceForm")]
	public class AddReferenceForm : PersistForm
	{
		private AssemblyReferenceView assemblyReferenceView;
		private Button btnBrowse;
		private Button btnOK;
		private Button btnCancel;
		private OpenFileDialog openFileDialog;

		/// <summary>
		/// Read only in OnLoad, so changing it after the form has loaded has no effect.
		/// </summary>
		private bool showCompactFramework;
		private AddReferenceSelectionMode selectionMode;
		/// <summary>
		/// Stays null until Accept runs, so a cancelled dialog leaves it null.
		/// </summary>
		private IReference[] selectedReferences;

		public AddReferenceForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Lists the compact framework's assemblies instead of the framework's.
		/// </summary>
		public bool ShowCompactFramework
		{
			get { return showCompactFramework; }
			set { showCompactFramework = value; }
		}

		/// <summary>
		/// LoadAssembly opens the file dialog as soon as the form is shown.
		/// </summary>
		public AddReferenceSelectionMode SelectionMode
		{
			get { return selectionMode; }
			set { selectionMode = value; }
		}

		/// <summary>
		/// The references chosen with OK, null before.
		/// </summary>
		public IReference[] SelectedReferences
		{
			get { return selectedReferences; }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Both location sets are static instances that can be enumerated as AssemblyNames.
			AssemblyLocations locations = showCompactFramework
				? AssemblyLocations.InstanceCompactFramework
				: AssemblyLocations.InstanceFramework;
			// Batches the adds into one redraw of the list.
			assemblyReferenceView.BeginUpdate();
			foreach (AssemblyName name in locations)
				assemblyReferenceView.AddAssemblyName(name);
			assemblyReferenceView.EndUpdate();
			// Nothing is selected yet; SelectedChanged enables OK once something is.
			btnOK.Enabled = false;
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// Runs after the form is visible, so the file dialog opens over it; cancelling the
			// file dialog leaves the list open for use.
			if (selectionMode == AddReferenceSelectionMode.LoadAssembly)
				btnBrowse.PerformClick();
		}

		protected override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged(e);
			this.Text = GetString("Text");
			btnBrowse.Text = GetString("btnBrowse.Text");
			btnOK.Text = GetString("btnOK.Text");
			btnCancel.Text = GetString("btnCancel.Text");
		}

		protected override void Dispose(bool disposing)
		{
			// The file dialog is a component and not in Controls, so the base dispose would not
			// release it.
			if (disposing)
				openFileDialog.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.assemblyReferenceView = new AssemblyReferenceView();
			this.btnBrowse = new Button();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.openFileDialog = new OpenFileDialog();
			this.SuspendLayout();
			//
			// assemblyReferenceView
			//
			this.assemblyReferenceView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.assemblyReferenceView.Location = new System.Drawing.Point(8, 8);
			this.assemblyReferenceView.Name = "assemblyReferenceView";
			this.assemblyReferenceView.Size = new System.Drawing.Size(512, 304);
			this.assemblyReferenceView.TabIndex = 0;
			this.assemblyReferenceView.SelectedChanged += new EventHandler(this.assemblyReferenceView_SelectedChanged);
			this.assemblyReferenceView.ListDoubleClick += new EventHandler(this.btnOK_Click);
			//
			// btnBrowse
			//
			this.btnBrowse.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btnBrowse.FlatStyle = FlatStyle.System;
			this.btnBrowse.Location = new System.Drawing.Point(8, 320);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.TabIndex = 1;
			this.btnBrowse.Text = "Browse...";
			this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
			//
			// btnOK
			//
			this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnOK.FlatStyle = FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(360, 320);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			//
			// btnCancel
			//
			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.FlatStyle = FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(448, 320);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			//
			// openFileDialog
			//
			this.openFileDialog.Filter = "Assemblies (*.dll;*.exe)|*.dll;*.exe";
			this.openFileDialog.Multiselect = true;
			//
			// AddReferenceForm
			//
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(528, 352);
			this.Controls.Add(this.assemblyReferenceView);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.MinimizeBox = false;
			this.Name = "AddReferenceForm";
			this.ShowInTaskbar = false;
			this.Text = "Add Reference";
			this.ResumeLayout(false);
		}
		#endregion

		private void assemblyReferenceView_SelectedChanged(object sender, EventArgs e)
		{
			// Keeps OK usable only while at least one list item is selected.
			btnOK.Enabled = assemblyReferenceView.SelectedItemsCount > 0;
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			// A cancelled file dialog returns without closing the form.
			if (openFileDialog.ShowDialog(this) != DialogResult.OK)
				return;
			// An assembly chosen from a file is taken at once, together with any selected in the list.
			List<AssemblyName> names = new List<AssemblyName>(assemblyReferenceView.SelectedItems);
			foreach (string file in openFileDialog.FileNames)
			{
				try
				{
					// Reads the assembly identity from the file. A file that is not an assembly
					// throws BadImageFormatException, which shows the path and abandons the whole
					// batch, including list selections, so nothing is accepted.
					AssemblyName name = AssemblyName.GetAssemblyName(file);
					names.Add(name);
				}
				catch (BadImageFormatException)
				{
					MessageBox.Show(this, file, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}
			Accept(names);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// Also guards double-click and Enter, which reach here without a selection.
			if (assemblyReferenceView.SelectedItemsCount > 0)
				Accept(assemblyReferenceView.SelectedItems);
		}

		private void Accept(IList<AssemblyName> names)
		{
			// Builds one reference per name, in the same order as the names.
			selectedReferences = new IReference[names.Count];
			for (int i = 0; i < names.Count; i++)
				selectedReferences[i] = new AssemblyReference(null, names[i]);
			// Setting DialogResult before Close lets the caller of ShowDialog see OK.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
