/*
 * A fixed dialog shows the mesh's bounding-volume width, height and depth in three numeric fields
 * and keeps them in proportion. Editing any field, on value change or on focus loss, derives one
 * uniform scaling factor from that axis and writes the scaled sizes into the other two fields. The
 * new values are then stored as the last accepted ones. An edit that would divide by a zero size,
 * or shrink two axes below 0.001, is undone by restoring those values. OK applies the factor to
 * the mesh with Rescale, and Cancel closes without changing the mesh.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using MELMEREN;
using MELMEREN.Windows.Forms;
using MELMEREN.Localization;
using MELMEREN.XSpace;

namespace MELMEREN.ModelEditor
{
	public class MeshResizeDialogForm : MELMEREN.Windows.Forms.FormBase
	{
		/// <summary>
		/// Uniform factor from the latest accepted edit, relative to the mesh's bounding size; it
		/// starts at 1, so OK with no edits rescales by 1.
		/// </summary>
		private float scaling;

		/// <summary>
		/// Last accepted field values: each handler compares against them to ignore events its own
		/// writes raise, and RestoreLastValues writes them back to undo a rejected edit.
		/// </summary>
		private decimal lastWidth, lastHeight, lastDepth;

		private XMaterialMesh mesh;

		public XMaterialMesh Mesh
		{
			get { return mesh; }
		}

		protected override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged (e);
		
			btnCancel.Text = LocalizationManager.GetString ("MELMEREN.ModelEditor.MeshResizeDialogForm.btnCancel");

			lblWidth.Text = LocalizationManager.GetString ("MELMEREN.ModelEditor.MeshResizeDialogForm.Width");
			lblHeight.Text = LocalizationManager.GetString ("MELMEREN.ModelEditor.MeshResizeDialogForm.Height");
			lblDepth.Text = LocalizationManager.GetString ("MELMEREN.ModelEditor.MeshResizeDialogForm.Depth");

			lblWidthMeters.Text = LocalizationManager.GetString ("MELMEREN.ModelEditor.MeshResizeDialogForm.Meters");
			lblHeightMeters.Text = LocalizationManager.GetString ("MELMEREN.ModelEditor.MeshResizeDialogForm.Meters");
			lblDepthMeters.Text = LocalizationManager.GetString ("MELMEREN.ModelEditor.MeshResizeDialogForm.Meters");

		
			Text = LocalizationManager.GetString ("MELMEREN.ModelEditor.MeshResizeDialogForm.Title");
		}

		public MeshResizeDialogForm(XMaterialMesh mesh)
		{
            if (mesh == null)
            {
                throw new ArgumentNullException("mesh");
            }

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.mesh = mesh;
			scaling = 1;
			// Raised before the sizes are assigned, because a value above the designer's maximum
			// of 10000 would make the assignment throw.
			numWidth.Maximum = decimal.MaxValue;
			numHeight.Maximum = decimal.MaxValue;
			numDepth.Maximum = decimal.MaxValue;

			// Each assignment can raise ValueChanged while the last fields are still zero, so the
			// width handler may run with a factor near 1 and fill height and depth itself. The
			// lines below then record whatever the fields hold as the starting values.
			numWidth.Value = (decimal) mesh.BoundingVolume.Size.X;
			numHeight.Value = (decimal) mesh.BoundingVolume.Size.Y;
			numDepth.Value = (decimal) mesh.BoundingVolume.Size.Z;
			lastWidth = numWidth.Value;
			lastHeight = numHeight.Value;
			lastDepth = numDepth.Value;
		}

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && this.components !=  null ) {
				this.components.Dispose();
			}
			base.Dispose ( disposing );
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblWidth = new System.Windows.Forms.Label();
			this.lblWidthMeters = new System.Windows.Forms.Label();
			this.numWidth = new System.Windows.Forms.NumericUpDown();
			this.numHeight = new System.Windows.Forms.NumericUpDown();
			this.lblHeightMeters = new System.Windows.Forms.Label();
			this.lblHeight = new System.Windows.Forms.Label();
			this.numDepth = new System.Windows.Forms.NumericUpDown();
			this.lblDepthMeters = new System.Windows.Forms.Label();
			this.lblDepth = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.numWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numHeight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numDepth)).BeginInit();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(12, 88);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(90, 30);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "&OK";
			this.btnOK.Click += new System.EventHandler(this.btnOKClick);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(114, 88);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(90, 30);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancelClick);
			// 
			// lblWidth
			// 
			this.lblWidth.AutoSize = true;
			this.lblWidth.Location = new System.Drawing.Point(23, 10);
			this.lblWidth.Name = "lblWidth";
			this.lblWidth.Size = new System.Drawing.Size(36, 16);
			this.lblWidth.TabIndex = 5;
			this.lblWidth.Text = "Width:";
			// 
			// lblWidthMeters
			// 
			this.lblWidthMeters.AutoSize = true;
			this.lblWidthMeters.Location = new System.Drawing.Point(164, 10);
			this.lblWidthMeters.Name = "lblWidthMeters";
			this.lblWidthMeters.Size = new System.Drawing.Size(39, 16);
			this.lblWidthMeters.TabIndex = 6;
			this.lblWidthMeters.Text = "meters";
			// 
			// numWidth
			// 
			this.numWidth.CausesValidation = false;
			this.numWidth.DecimalPlaces = 3;
			this.numWidth.Increment = new System.Decimal(new int[] {
																	   1,
																	   0,
																	   0,
																	   196608});
			this.numWidth.Location = new System.Drawing.Point(74, 8);
			this.numWidth.Maximum = new System.Decimal(new int[] {
																	 10000,
																	 0,
																	 0,
																	 0});
			this.numWidth.Name = "numWidth";
			this.numWidth.Size = new System.Drawing.Size(86, 20);
			this.numWidth.TabIndex = 7;
			this.numWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numWidth.ThousandsSeparator = true;
			this.numWidth.LostFocus += new System.EventHandler(this.numWidthLostFocus);
			this.numWidth.ValueChanged += new System.EventHandler(this.numWidthValueChanged);
			// 
			// numHeight
			// 
			this.numHeight.CausesValidation = false;
			this.numHeight.DecimalPlaces = 3;
			this.numHeight.Increment = new System.Decimal(new int[] {
																		1,
																		0,
																		0,
																		196608});
			this.numHeight.Location = new System.Drawing.Point(74, 32);
			this.numHeight.Maximum = new System.Decimal(new int[] {
																	  10000,
																	  0,
																	  0,
																	  0});
			this.numHeight.Name = "numHeight";
			this.numHeight.Size = new System.Drawing.Size(86, 20);
			this.numHeight.TabIndex = 10;
			this.numHeight.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numHeight.ThousandsSeparator = true;
			this.numHeight.LostFocus += new System.EventHandler(this.numHeightLostFocus);
			this.numHeight.ValueChanged += new System.EventHandler(this.numHeightValueChanged);
			// 
			// lblHeightMeters
			// 
			this.lblHeightMeters.AutoSize = true;
			this.lblHeightMeters.Location = new System.Drawing.Point(164, 34);
			this.lblHeightMeters.Name = "lblHeightMeters";
			this.lblHeightMeters.Size = new System.Drawing.Size(39, 16);
			this.lblHeightMeters.TabIndex = 9;
			this.lblHeightMeters.Text = "meters";
			// 
			// lblHeight
			// 
			this.lblHeight.AutoSize = true;
			this.lblHeight.Location = new System.Drawing.Point(23, 34);
			this.lblHeight.Name = "lblHeight";
			this.lblHeight.Size = new System.Drawing.Size(40, 16);
			this.lblHeight.TabIndex = 8;
			this.lblHeight.Text = "Height:";
			// 
			// numDepth
			// 
			this.numDepth.CausesValidation = false;
			this.numDepth.DecimalPlaces = 3;
			this.numDepth.Increment = new System.Decimal(new int[] {
																	   1,
																	   0,
																	   0,
																	   196608});
			this.numDepth.Location = new System.Drawing.Point(74, 56);
			this.numDepth.Maximum = new System.Decimal(new int[] {
																	 10000,
																	 0,
																	 0,
																	 0});
			this.numDepth.Name = "numDepth";
			this.numDepth.Size = new System.Drawing.Size(86, 20);
			this.numDepth.TabIndex = 13;
			this.numDepth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numDepth.ThousandsSeparator = true;
			this.numDepth.LostFocus += new System.EventHandler(this.numDepthLostFocus);
			this.numDepth.ValueChanged += new System.EventHandler(this.numDepthValueChanged);
			// 
			// lblDepthMeters
			// 
			this.lblDepthMeters.AutoSize = true;
			this.lblDepthMeters.Location = new System.Drawing.Point(164, 58);
			this.lblDepthMeters.Name = "lblDepthMeters";
			this.lblDepthMeters.Size = new System.Drawing.Size(39, 16);
			this.lblDepthMeters.TabIndex = 12;
			this.lblDepthMeters.Text = "meters";
			// 
			// lblDepth
			// 
			this.lblDepth.AutoSize = true;
			this.lblDepth.Location = new System.Drawing.Point(23, 58);
			this.lblDepth.Name = "lblDepth";
			this.lblDepth.Size = new System.Drawing.Size(38, 16);
			this.lblDepth.TabIndex = 11;
			this.lblDepth.Text = "Depth:";
			// 
			// MeshResizeDialogForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(216, 130);
			this.ControlBox = false;
			this.Controls.Add(this.numDepth);
			this.Controls.Add(this.lblDepthMeters);
			this.Controls.Add(this.lblDepth);
			this.Controls.Add(this.lblHeightMeters);
			this.Controls.Add(this.lblHeight);
			this.Controls.Add(this.lblWidthMeters);
			this.Controls.Add(this.lblWidth);
			this.Controls.Add(this.numHeight);
			this.Controls.Add(this.numWidth);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "MeshResizeDialogForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Resize";
			((System.ComponentModel.ISupportInitialize)(this.numWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numHeight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numDepth)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
        #region Controls
		private Button btnOK;
		private Button btnCancel;
		private Label lblWidth;
		private Label lblWidthMeters;
		private NumericUpDown numWidth;
		private NumericUpDown numHeight;
		private Label lblHeightMeters;
		private Label lblHeight;
		private NumericUpDown numDepth;
		private Label lblDepthMeters;
		private Label lblDepth;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        #endregion

		private void btnOKClick(object sender, EventArgs e)
		{
			// The button's DialogResult of Yes is set on the form before Click runs; this handler
			// replaces it with OK after rescaling.
			mesh.Rescale(scaling);
			DialogResult = DialogResult.OK;
			Close ();
		}

		private void btnCancelClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close ();
		}

		/// <summary>
		/// Keeps a computed size within the field's range so that assigning Value cannot throw; a
		/// size above Maximum becomes Maximum.
		/// </summary>
		private decimal ApplyBorders(decimal v, decimal min, decimal max)
		{
			if (v < min)
				return min;
			if (v > max)
				return max;
			return v;
		}

		/// <summary>
		/// Called after both dependent fields are written to record the accepted values; the
		/// handlers set them before each write so the equality guards stop the raised events.
		/// </summary>
		private void RemeberLastValues()
		{
			lastWidth = numWidth.Value;
			lastHeight = numHeight.Value;
			lastDepth = numDepth.Value;
		}

		private void RestoreLastValues()
		{
			numWidth.Value = lastWidth;
			numHeight.Value = lastHeight;
			numDepth.Value = lastDepth;
		}

		/// <summary>
		/// Returns false when at least two of the three scaled sizes fall below 0.001, so a single
		/// flat axis is allowed. Sizes (2, 0.0005, 3) at factor 1 pass because only height is
		/// small; factor 0.0001 gives width 0.0002 and depth 0.0003, which fails.
		/// </summary>
		private bool WillBeMeshGreaterThanOneMM(float s)
		{
			decimal w = (decimal) (mesh.BoundingVolume.Size.X * s);
			decimal h = (decimal) (mesh.BoundingVolume.Size.Y * s);
			decimal d = (decimal) (mesh.BoundingVolume.Size.Z * s);

			bool iswb = w >= 0.001m;
			bool ishb = h >= 0.001m;
			bool isdb = d >= 0.001m;
			if ((!iswb && !ishb) || (!iswb && !isdb) || (!ishb && !isdb))
				return false;
			return true;
		}

		private void numWidthChanged()
		{
			// Stops re-entry: the other handlers and RestoreLastValues set lastWidth before
			// writing this field, so the ValueChanged they raise returns here.
			if (numWidth.Value == lastWidth) return;
			// A zero width would divide by zero, and the size check rejects factors that would
			// collapse the mesh; both cases fall through to RestoreLastValues.
			if (mesh.BoundingVolume.Size.X != 0 && WillBeMeshGreaterThanOneMM ((float) numWidth.Value / mesh.BoundingVolume.Size.X))
			{
				// With size (2, 1, 4) and width typed as 3, the factor is 1.5, so height becomes
				// 1.5 and depth 6.
				scaling = (float) numWidth.Value / mesh.BoundingVolume.Size.X;
				lastWidth = numWidth.Value;
				
				decimal f = (decimal) (mesh.BoundingVolume.Size.Y * scaling);
				lastHeight = ApplyBorders (f, numHeight.Minimum, numHeight.Maximum);
				numHeight.Value = lastHeight;

				f = (decimal) (mesh.BoundingVolume.Size.Z * scaling);
				lastDepth = ApplyBorders (f, numDepth.Minimum, numDepth.Maximum);
				numDepth.Value = lastDepth;

				RemeberLastValues ();
			}
			else
				RestoreLastValues ();
		}

		private void numHeightChanged()
		{
			// Same steps as the width handler, with height as the driving axis.
			if (numHeight.Value == lastHeight) return;
			if (mesh.BoundingVolume.Size.Y != 0 && WillBeMeshGreaterThanOneMM ((float) numHeight.Value / mesh.BoundingVolume.Size.Y))
			{
				scaling = (float) numHeight.Value / mesh.BoundingVolume.Size.Y;
				lastHeight = numHeight.Value;
				
				decimal f = (decimal) (mesh.BoundingVolume.Size.X * scaling);
				lastWidth = ApplyBorders (f, numWidth.Minimum, numWidth.Maximum);
				numWidth.Value = lastWidth;

				f = (decimal) (mesh.BoundingVolume.Size.Z * scaling);
				lastDepth = ApplyBorders (f, numDepth.Minimum, numDepth.Maximum);
				numDepth.Value = lastDepth;

				RemeberLastValues ();
			}
			else
				RestoreLastValues ();
		}

		private void numDepthChanged()
		{
			// Same steps as the width handler, with depth as the driving axis.
			if (numDepth.Value == lastDepth) return;
			if (mesh.BoundingVolume.Size.Z != 0 && WillBeMeshGreaterThanOneMM ((float) numDepth.Value / mesh.BoundingVolume.Size.Z))
			{
				scaling = (float) numDepth.Value / mesh.BoundingVolume.Size.Z;
				lastDepth = numDepth.Value;
				
				decimal f = (decimal) (mesh.BoundingVolume.Size.X * scaling);
				lastWidth = ApplyBorders (f, numWidth.Minimum, numWidth.Maximum);
				numWidth.Value = lastWidth;

				f = (decimal) (mesh.BoundingVolume.Size.Y * scaling);
				lastHeight = ApplyBorders (f, numHeight.Minimum, numHeight.Maximum);
				numHeight.Value = lastHeight;

				RemeberLastValues ();
			}
			else
				RestoreLastValues ();
		}

		private void numWidthValueChanged(object sender, System.EventArgs e)
		{
			numWidthChanged ();
		}

		private void numHeightValueChanged(object sender, System.EventArgs e)
		{
			numHeightChanged ();
		}

		private void numDepthValueChanged(object sender, System.EventArgs e)
		{
			numDepthChanged ();
		}

		/// <summary>
		/// Focus loss runs the same handler again; if ValueChanged already handled the value, the
		/// equality guard returns at once.
		/// </summary>
		private void numWidthLostFocus(object sender, EventArgs e)
		{
			numWidthChanged ();
		}

		private void numHeightLostFocus(object sender, EventArgs e)
		{
			numHeightChanged ();
		}

		private void numDepthLostFocus(object sender, EventArgs e)
		{
			numDepthChanged ();
		}
		
	}
}
