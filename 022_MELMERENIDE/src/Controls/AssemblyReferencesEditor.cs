/*
 * Edits a list of project references. The private list is the working copy, and RepopulateList
 * rebuilds the view from it, showing each AssemblyReference by its assembly name. Add shows the
 * add-reference dialog once the click has returned and appends what was picked; Remove takes the
 * selected names out of the list and then out of the view. ReferencesAdded and ReferencesRemoved
 * report each change, with AssemblyReferencesEventArgs carrying the references involved.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Localization;

namespace MELMEREN.IDE.Controls
{
	/// <summary>
	/// Carries the references of one add or remove; null is refused, and the array is stored and
	/// handed out as given, with no copy.
	/// </summary>
	public class AssemblyReferencesEventArgs : EventArgs
	{
		private readonly IReference[] references;

		public AssemblyReferencesEventArgs(IReference[] references)
		{
			if (references == null)
				throw new ArgumentNullException("references");
			this.references = references;
		}

		public System.Collections.ICollection References
		{
			get { return references; }
		}
	}

	public delegate void AssemblyReferencesEventHandler(object sender, AssemblyReferencesEventArgs e);

	public class AssemblyReferencesEditor : MELMEREN.Windows.Forms.LocalizationUserControl
	{
		#region Designer Variables

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region Construction & Destruction

		public AssemblyReferencesEditor()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				references.Clear();

				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		#endregion

		#region Windows Controls Designer Code

		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnRemove;
		private AssemblyReferenceView assemblyReferenceView;

		private bool compactFramework;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.assemblyReferenceView = new AssemblyReferenceView();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// assemblyReferenceView
			// 
			this.assemblyReferenceView.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.assemblyReferenceView.AutoScroll = true;
			this.assemblyReferenceView.Location = new System.Drawing.Point(8, 8);
			this.assemblyReferenceView.Name = "assemblyReferenceView";
			this.assemblyReferenceView.Size = new System.Drawing.Size(376, 312);
			this.assemblyReferenceView.TabIndex = 0;
			this.assemblyReferenceView.SelectedChanged += new EventHandler(assemblyReferenceView_SelectedChanged);
			// 
			// btnAdd
			// 
			this.btnAdd.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnAdd.Location = new System.Drawing.Point(392, 297);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(80, 23);
			this.btnAdd.TabIndex = 2;
			this.btnAdd.Text = "Add...";
			this.btnAdd.Click += new EventHandler(btnAdd_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnRemove.Enabled = false;
			this.btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnRemove.Location = new System.Drawing.Point(392, 8);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(80, 23);
			this.btnRemove.TabIndex = 1;
			this.btnRemove.Text = "Remove";
			this.btnRemove.Click += new EventHandler(btnRemove_Click);
			// 
			// AssemblyReferencesEditor
			// 
			this.Controls.Add(this.btnRemove);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.assemblyReferenceView);
			this.Name = "AssemblyReferencesEditor";
			this.Size = new System.Drawing.Size(480, 328);
			this.ResumeLayout(false);
		}

		#endregion

		#region Properties

		[DefaultValue(false)]
		public bool CompactFramework
		{
			get { return compactFramework; }
			set { compactFramework = value; }
		}

		#endregion

		#region Fields

		/// <summary>
		/// Holds references of any kind; RepopulateList shows only the AssemblyReference entries,
		/// yet the others stay here and come back through References.
		/// </summary>
		private readonly List<IReference> references = new List<IReference>();

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IReference[] References
		{
			// A fresh array on each read, so changing it does not touch the list.
			get { return references.ToArray(); }
			set
			{
				if (value == null)
					throw new ArgumentNullException();

				// The setter replaces the list rather than merging into it, then rebuilds the view
				// to match.
				references.Clear();
				foreach(IReference o in value)
					references.Add(o);

				RepopulateList();
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// ReferencesAdded keeps its handlers here through explicit accessors; ReferencesRemoved
		/// below is field-like, and each is raised by its Fire method.
		/// </summary>
		AssemblyReferencesEventHandler referencesAdded;
		public event AssemblyReferencesEventHandler ReferencesAdded
		{
			add { referencesAdded += value; }
			remove { referencesAdded -= value; }
		}
		public event AssemblyReferencesEventHandler ReferencesRemoved;

		#endregion

		#region Overrides

		protected override void OnLocalizationChanged(EventArgs e)
		{
			btnAdd.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.AssemblyReferencesEditor.btnAdd");
			btnRemove.Text = LocalizationManager.GetString("MELMEREN.IDE.Controls.AssemblyReferencesEditor.btnRemove");

			base.OnLocalizationChanged(e);
		}

		#endregion

		#region Private Utilities

		/// <summary>
		/// The finally pairs EndUpdate with BeginUpdate even if adding a name throws.
		/// </summary>
		private void RepopulateList()
		{
			assemblyReferenceView.BeginUpdate();
			try
			{
				assemblyReferenceView.ClearAll();
				
				foreach(IReference o in references)
				{
					AssemblyReference asmRef = o as AssemblyReference;
					if (asmRef != null)
						assemblyReferenceView.AddAssemblyName(asmRef.AssemblyName);
				}
			}
			finally
			{
				assemblyReferenceView.EndUpdate();
			}
		}

		private void FireReferencesAdded(AssemblyReferencesEventArgs e)
		{
			// Copying the delegate first means a handler removed between the check and the call
			// cannot leave a null to invoke.
			AssemblyReferencesEventHandler handler = referencesAdded;
			if (handler != null)
				handler(this, e);
		}

		private void FireReferencesRemoved(AssemblyReferencesEventArgs e)
		{
			AssemblyReferencesEventHandler handler = ReferencesRemoved;
			if (handler != null)
				handler(this, e);
		}

		#endregion

		#region Event Handlers

		private void assemblyReferenceView_SelectedChanged(object sender, EventArgs e)
		{
			btnRemove.Enabled = assemblyReferenceView.SelectedItemsCount > 0;
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			BeginInvoke(new MethodInvoker(btnAdd_Click_Deferred));
		}

		private void btnAdd_Click_Deferred()
		{
			using (AddReferenceForm dlgAdd = new AddReferenceForm())
			{
				dlgAdd.ShowCompactFramework = compactFramework;
				if (dlgAdd.ShowDialog(this) == DialogResult.OK)
				{
					IReference[] addedReferences = dlgAdd.SelectedReferences;
					// A null selection adds nothing and raises no event, because the event args
					// reject null.
					if (addedReferences != null)
						foreach(IReference r in addedReferences)
							references.Add(r);
					if (addedReferences != null)
						FireReferencesAdded(new AssemblyReferencesEventArgs(addedReferences));

					RepopulateList();
				}
			}
		}

		private void btnRemove_Click(object sender, EventArgs e)
		{
			System.Reflection.AssemblyName[] items = assemblyReferenceView.SelectedItems;
			List<IReference> removedReferences = null;
			// With no selection (null) the list stays as it is and no event fires, but
			// RemoveSelected below still runs.
			if (items != null)
			{
				removedReferences = new List<IReference>();
				foreach(System.Reflection.AssemblyName name in items)
					for(int i=0, count=references.Count; i<count ; i++)
					{
						AssemblyReference asmRef = references[i] as AssemblyReference;
						// AssemblyName has no == overload, so this compares references: a name
						// matches only if the view returned the same object RepopulateList gave
						// it.
						if ((asmRef != null) && (asmRef.AssemblyName == name))
						{
							// Only the first match for each name is removed; leaving the loop
							// right after RemoveAt keeps the cached count from running past the
							// shortened list.
							references.RemoveAt(i);
							removedReferences.Add(asmRef);
							break;
						}
					}
					
				// Fires whenever there was a selection, even if nothing matched and the array is
				// empty.
				FireReferencesRemoved(new AssemblyReferencesEventArgs(removedReferences.ToArray()));
			}
			
			// The view drops its selected rows itself rather than being rebuilt from the list.
			assemblyReferenceView.RemoveSelected();
		}

		#endregion
	}
}
