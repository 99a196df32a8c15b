using System;
using System.Drawing;
using System.Windows.Forms;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A window listing the models the resource folders hold, each with its preview image, from
	/// which the user picks one. Besides picking, a model can be asked to be edited: the window
	/// raises <see cref="EditModelRequest"/> for whoever opens the model editor.
	/// </summary>
	public class XModelViewerForm : Form
	{
		#region Fields

		/// <summary>
		/// Side of the preview images in the list, in pixels: the size the model editor saves
		/// them in.
		/// </summary>
		private const int PreviewSize = 39;

		private static bool closeOnEdit;
		private static EventHandler editModelRequest;

		private XModelFilter filter;
		private ListView listModels;
		private ImageList imagesModels;
		private Button btnOK;
		private Button btnCancel;
		private Button btnEdit;

		#endregion

		#region Construction

		/// <summary>
		/// Creates a window listing the models that pass <paramref name="filter"/>.
		/// </summary>
		public XModelViewerForm(XModelFilter filter)
		{
			this.filter = filter;
			InitializeComponent();
			FillModels();
		}

		#endregion

		#region Properties and events

		/// <summary>
		/// Whether the window closes when the user asks to edit a model, before
		/// <see cref="EditModelRequest"/> is raised; for all viewer windows.
		/// </summary>
		public static bool CloseOnEdit
		{
			get { return closeOnEdit; }
			set { closeOnEdit = value; }
		}

		/// <summary>
		/// Raised, with the window as sender, when the user asks to edit the selected model.
		/// </summary>
		public static event EventHandler EditModelRequest
		{
			add
			{
				lock (typeof(XModelViewerForm))
				{
					editModelRequest += value;
				}
			}
			remove
			{
				lock (typeof(XModelViewerForm))
				{
					editModelRequest -= value;
				}
			}
		}

		/// <summary>
		/// The kinds of models listed.
		/// </summary>
		public XModelFilter Filter
		{
			get { return filter; }
		}

		/// <summary>
		/// The model selected in the list; null when none is.
		/// </summary>
		public XModel SelectedModel
		{
			get
			{
				if (listModels.SelectedItems.Count == 0)
				{
					return null;
				}
				return (XModel)listModels.SelectedItems[0].Tag;
			}
			set
			{
				foreach (ListViewItem item in listModels.Items)
				{
					item.Selected = value != null && item.Tag == value;
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Lists the models that pass the filter, in name order, each with its preview image
		/// (an empty image when it has none).
		/// </summary>
		private void FillModels()
		{
			listModels.BeginUpdate();
			try
			{
				listModels.Items.Clear();
				imagesModels.Images.Clear();
				foreach (XModel model in XModel.GetModels(filter))
				{
					// Files the model factories could not read come back as null.
					if (model == null)
					{
						continue;
					}

					Image preview = model.PreviewImage;
					imagesModels.Images.Add(preview != null ? preview : new Bitmap(PreviewSize, PreviewSize));
					ListViewItem item = new ListViewItem(model.Name, imagesModels.Images.Count - 1);
					item.Tag = model;
					listModels.Items.Add(item);
				}
			}
			finally
			{
				listModels.EndUpdate();
			}
			UpdateButtons();
		}

		private void UpdateButtons()
		{
			btnOK.Enabled = btnEdit.Enabled = SelectedModel != null;
		}

		/// <summary>
		/// Asks for the selected model to be edited: the window closes first when
		/// <see cref="CloseOnEdit"/> is set, then <see cref="EditModelRequest"/> is raised.
		/// </summary>
		protected virtual void OnEditModelRequest(EventArgs e)
		{
			if (CloseOnEdit)
			{
				DialogResult = DialogResult.OK;
				Close();
			}

			EventHandler handler = editModelRequest;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		#endregion

		#region Event handlers

		private void listModelsSelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateButtons();
		}

		private void listModelsDoubleClick(object sender, EventArgs e)
		{
			if (SelectedModel != null)
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		// The window is not modal, so its buttons' DialogResult alone does not close it: OK picks
		// the selected model as a double click does, Cancel closes picking none.
		private void btnOKClick(object sender, EventArgs e)
		{
			listModelsDoubleClick(sender, e);
		}

		private void btnCancelClick(object sender, EventArgs e)
		{
			Close();
		}

		private void btnEditClick(object sender, EventArgs e)
		{
			if (SelectedModel != null)
			{
				OnEditModelRequest(EventArgs.Empty);
			}
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.listModels = new System.Windows.Forms.ListView();
			this.imagesModels = new System.Windows.Forms.ImageList();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnEdit = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// imagesModels
			// 
			this.imagesModels.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imagesModels.ImageSize = new System.Drawing.Size(PreviewSize, PreviewSize);
			// 
			// listModels
			// 
			this.listModels.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom |
				System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.listModels.HideSelection = false;
			this.listModels.LargeImageList = this.imagesModels;
			this.listModels.Location = new System.Drawing.Point(8, 8);
			this.listModels.MultiSelect = false;
			this.listModels.Name = "listModels";
			this.listModels.Size = new System.Drawing.Size(456, 312);
			this.listModels.TabIndex = 0;
			this.listModels.View = System.Windows.Forms.View.LargeIcon;
			this.listModels.SelectedIndexChanged += new System.EventHandler(this.listModelsSelectedIndexChanged);
			this.listModels.DoubleClick += new System.EventHandler(this.listModelsDoubleClick);
			// 
			// btnEdit
			// 
			this.btnEdit.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.btnEdit.Location = new System.Drawing.Point(8, 328);
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.TabIndex = 1;
			this.btnEdit.Text = "&Edit";
			this.btnEdit.Click += new System.EventHandler(this.btnEditClick);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(308, 328);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOKClick);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(389, 328);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancelClick);
			// 
			// XModelViewerForm
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(472, 360);
			this.Controls.Add(this.listModels);
			this.Controls.Add(this.btnEdit);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.MinimizeBox = false;
			this.Name = "XModelViewerForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
