/*
 * Holds the options for a show-text command on top of the say control: an optional X/Y position, a
 * text color, an optional background color and a font. The properties map straight onto the child
 * controls, so those controls hold the state. Two checkboxes enable their dependent inputs, and
 * clicking the font preview opens a font dialog. While a font or color dialog is open, a hosting
 * ModalFormEditor has SuspendAutoHide set, and the dialog is owned by the parent form's Owner when
 * one exists.
 */
namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	public class BaltieShowTextControl : BaltieSayControl
	{
		private System.Windows.Forms.CheckBox cbEnterLocation;
		private System.Windows.Forms.NumericUpDown nudX;
		private System.Windows.Forms.Label lblX;
		private System.Windows.Forms.Label lblY;
		private System.Windows.Forms.NumericUpDown nudY;
		private System.Windows.Forms.Label lblColor;
		private System.Windows.Forms.Label lblFont;
		private System.Windows.Forms.Label lblFontView;
		private MELMEREN.Windows.Forms.ColorPickerControl colorPickerControl1;
		private MELMEREN.Windows.Forms.ColorPickerControl colorPickerControl2;
		private System.Windows.Forms.CheckBox cbUseBackColor;
		protected System.ComponentModel.Container components = null;

		public BaltieShowTextControl()
		{
			this.InitializeComponent();
			// Runs the handler once by hand so the X/Y labels and spinners start disabled,
			// matching the unchecked box.
			this.cbEnterLocation_CheckedChanged(null, null);
			cbEnterLocation.Text = GetString("cbEnterLocation.Text");
			lblX.Text = GetString("lblX.Text");
			lblY.Text = GetString("lblY.Text");
			lblFont.Text = GetString("lblFont.Text");
			lblColor.Text = GetString("lblColor.Text");
			cbUseBackColor.Text = GetString("cbUseBackColor.Text");

			lblFontView.Text = lblFontView.Font.Name;
			
		}
		private string GetString(string value)
		{
			return Localization.LocalizationManager.GetString(
				"MELMEREN.Baltie4.ModeConjure.BaltieShowTextForm."+value);
		}

		public bool UseXY
		{
			get
			{
				return this.cbEnterLocation.Checked;
			}
			set
			{
				this.cbEnterLocation.Checked = value;
			}
		}

		public bool UseBackColor
		{
			get
			{
				return this.cbUseBackColor.Checked;
			}
			set
			{
				this.cbUseBackColor.Checked = value;
			}
		}

		public int MessageX
		{
			get
			{
				// Both spinners range from 0 to 2600; the getter truncates the decimal to int, and
				// setting a value outside that range makes NumericUpDown throw
				// ArgumentOutOfRangeException.
				return (int)this.nudX.Value;
			}
			set
			{
				this.nudX.Value = value;
			}
		}

		public int MessageY
		{
			get
			{
				return (int)this.nudY.Value;
			}
			set
			{
				this.nudY.Value = value;
			}
		}

		public System.Drawing.Color MessageColor
		{
			get
			{
                return this.colorPickerControl1.SelectedColor;
			}
			set
			{
                this.colorPickerControl1.SelectedColor = value;
			}
		}

		public System.Drawing.Color MessageBackColor
		{
			get
			{
                return this.colorPickerControl2.SelectedColor;
			}
			set
			{
				this.colorPickerControl2.SelectedColor = value;
			}
		}

		/// <summary>
		/// The preview label is the font's only store: the getter returns its Font, and the setter
		/// updates both the shown name and the font so the preview renders in it.
		/// </summary>
		public System.Drawing.Font MessageFont
		{
			get
			{
				return lblFontView.Font;
			}
			set
			{
				lblFontView.Text = value.Name;
				lblFontView.Font = value;
			}
		}
		private void InitializeComponent()
		{
			this.cbEnterLocation = new System.Windows.Forms.CheckBox();
			this.nudX = new System.Windows.Forms.NumericUpDown();
			this.lblX = new System.Windows.Forms.Label();
			this.lblY = new System.Windows.Forms.Label();
			this.nudY = new System.Windows.Forms.NumericUpDown();
			this.lblColor = new System.Windows.Forms.Label();
			this.lblFont = new System.Windows.Forms.Label();
			this.lblFontView = new System.Windows.Forms.Label();
			this.colorPickerControl1 = new MELMEREN.Windows.Forms.ColorPickerControl();
			this.colorPickerControl2 = new MELMEREN.Windows.Forms.ColorPickerControl();
			this.cbUseBackColor = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.nudX)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudY)).BeginInit();
			this.SuspendLayout();
			// 
			// cbEnterLocation
			// 
			this.cbEnterLocation.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbEnterLocation.Location = new System.Drawing.Point(16, 40);
			this.cbEnterLocation.Name = "cbEnterLocation";
			this.cbEnterLocation.TabIndex = 3;
			this.cbEnterLocation.Text = "Enter location :";
			this.cbEnterLocation.CheckedChanged += new System.EventHandler(this.cbEnterLocation_CheckedChanged);
			// 
			// nudX
			// 
			this.nudX.Location = new System.Drawing.Point(152, 40);
			this.nudX.Maximum = new System.Decimal(new int[] {
																 2600,
																 0,
																 0,
																 0});
			this.nudX.Name = "nudX";
			this.nudX.Size = new System.Drawing.Size(72, 20);
			this.nudX.TabIndex = 4;
			// 
			// lblX
			// 
			this.lblX.Location = new System.Drawing.Point(120, 40);
			this.lblX.Name = "lblX";
			this.lblX.Size = new System.Drawing.Size(32, 23);
			this.lblX.TabIndex = 5;
			this.lblX.Text = "X";
			this.lblX.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblY
			// 
			this.lblY.Location = new System.Drawing.Point(120, 64);
			this.lblY.Name = "lblY";
			this.lblY.Size = new System.Drawing.Size(32, 23);
			this.lblY.TabIndex = 6;
			this.lblY.Text = "Y";
			// 
			// nudY
			// 
			this.nudY.Location = new System.Drawing.Point(152, 64);
			this.nudY.Maximum = new System.Decimal(new int[] {
																 2600,
																 0,
																 0,
																 0});
			this.nudY.Name = "nudY";
			this.nudY.Size = new System.Drawing.Size(72, 20);
			this.nudY.TabIndex = 7;
			// 
			// lblColor
			// 
			this.lblColor.Location = new System.Drawing.Point(32, 88);
			this.lblColor.Name = "lblColor";
			this.lblColor.Size = new System.Drawing.Size(120, 23);
			this.lblColor.TabIndex = 9;
			this.lblColor.Text = "Color";
			this.lblColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblFont
			// 
			this.lblFont.Location = new System.Drawing.Point(32, 136);
			this.lblFont.Name = "lblFont";
			this.lblFont.Size = new System.Drawing.Size(120, 23);
			this.lblFont.TabIndex = 10;
			this.lblFont.Text = "Font";
			this.lblFont.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblFontView
			// 
			this.lblFontView.BackColor = System.Drawing.Color.White;
			this.lblFontView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblFontView.Location = new System.Drawing.Point(152, 136);
			this.lblFontView.Name = "lblFontView";
			this.lblFontView.Size = new System.Drawing.Size(208, 32);
			this.lblFontView.TabIndex = 11;
			this.lblFontView.Cursor = System.Windows.Forms.Cursors.Hand;
			this.lblFontView.Text = "label2";
			this.lblFontView.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblFontView.Click += new System.EventHandler(this.lblFontView_Click);
			// 
			// colorPickerControl1
			// 
			this.colorPickerControl1.Flat = false;
            this.colorPickerControl1.Location = new System.Drawing.Point(152, 88);
			this.colorPickerControl1.Name = "colorPickerControl1";
			this.colorPickerControl1.SelectedColor = System.Drawing.Color.White;
			this.colorPickerControl1.Size = new System.Drawing.Size(72, 24);
			this.colorPickerControl1.TabIndex = 12;
			this.colorPickerControl1.ActivatedColorDialogPicker += new System.EventHandler(this.colorPickerControl_ActivatedColorDialogPicker);
			this.colorPickerControl1.DeactivedColorDialogPicker += new System.EventHandler(this.colorPickerControl_DeactivedColorDialogPicker);
			// 
			// colorPickerControl2
			// 
			this.colorPickerControl2.Enabled = false;
			this.colorPickerControl2.Flat = false;
			this.colorPickerControl2.Location = new System.Drawing.Point(152, 112);
			this.colorPickerControl2.Name = "colorPickerControl2";
			this.colorPickerControl2.SelectedColor = System.Drawing.Color.Black;
			this.colorPickerControl2.Size = new System.Drawing.Size(72, 24);
			this.colorPickerControl2.TabIndex = 14;
			this.colorPickerControl2.ActivatedColorDialogPicker += new System.EventHandler(this.colorPickerControl_ActivatedColorDialogPicker);
			this.colorPickerControl2.DeactivedColorDialogPicker += new System.EventHandler(this.colorPickerControl_DeactivedColorDialogPicker);
			// 
			// cbUseBackColor
			// 
			this.cbUseBackColor.Location = new System.Drawing.Point(16, 112);
			this.cbUseBackColor.Name = "cbUseBackColor";
			this.cbUseBackColor.Size = new System.Drawing.Size(136, 24);
			this.cbUseBackColor.TabIndex = 15;
			this.cbUseBackColor.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbUseBackColor.Text = "Back Color";
			this.cbUseBackColor.CheckedChanged += new System.EventHandler(this.cbUseBackColor_CheckedChanged);
			// 
			// BaltieShowTextControl
			// 
			this.ClientSize = new System.Drawing.Size(368, 176);
			this.Controls.Add(this.cbUseBackColor);
			this.Controls.Add(this.colorPickerControl2);
			this.Controls.Add(this.colorPickerControl1);
			this.Controls.Add(this.lblFontView);
			this.Controls.Add(this.lblFont);
			this.Controls.Add(this.lblColor);
			this.Controls.Add(this.nudY);
			this.Controls.Add(this.lblY);
			this.Controls.Add(this.lblX);
			this.Controls.Add(this.nudX);
			this.Controls.Add(this.cbEnterLocation);
			this.Controls.SetChildIndex(this.cbEnterLocation, 0);
			this.Controls.SetChildIndex(this.nudX, 0);
			this.Controls.SetChildIndex(this.lblX, 0);
			this.Controls.SetChildIndex(this.lblY, 0);
			this.Controls.SetChildIndex(this.nudY, 0);
			this.Controls.SetChildIndex(this.lblColor, 0);
			this.Controls.SetChildIndex(this.lblFont, 0);
			this.Controls.SetChildIndex(this.lblFontView, 0);
			this.Controls.SetChildIndex(this.colorPickerControl1, 0);
			this.Controls.SetChildIndex(this.colorPickerControl2, 0);
			this.Controls.SetChildIndex(this.cbUseBackColor, 0);
			((System.ComponentModel.ISupportInitialize)(this.nudX)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudY)).EndInit();
			this.ResumeLayout(false);

		}

		private void cbEnterLocation_CheckedChanged(object sender, System.EventArgs e)
		{
			this.lblX.Enabled = this.lblY.Enabled = this.nudX.Enabled =
				this.nudY.Enabled = this.cbEnterLocation.Checked;
		}

		private void lblFontView_Click(object sender, System.EventArgs e)
		{
			// Seeds the dialog with the current preview font, hides effects, and on OK copies the
			// chosen font into the preview label.
			System.Windows.Forms.FontDialog fontDialog = new System.Windows.Forms.FontDialog();
			fontDialog.Font = lblFontView.Font;
			fontDialog.ShowEffects = false;
			try
			{
                System.Windows.Forms.Form form = this.ParentForm;
                if (form is ModalFormEditor)
                {
                    ((ModalFormEditor)form).SuspendAutoHide = true;
                }
                // Owns the dialog by the parent form's owner when there is one, otherwise by the
                // parent form, or by none when the control is not on a form.
                if (form != null && form.Owner != null)
                {
                    form = form.Owner;
                }
                
				if(fontDialog.ShowDialog(form) ==
					System.Windows.Forms.DialogResult.OK)
				{
					lblFontView.Text = fontDialog.Font.Name;
					lblFontView.Font = fontDialog.Font;
				}
                if (this.ParentForm is ModalFormEditor)
                {
                    ((ModalFormEditor)this.ParentForm).SuspendAutoHide = false;
                }
			}
			catch(System.Threading.ThreadAbortException)
			{
				// Thread abort and interrupt exceptions are rethrown so they keep propagating; any
				// other exception is reported through HandledExceptionForm instead of leaving the
				// click handler.
				throw;
			}
			catch(System.Threading.ThreadInterruptedException)
			{
				throw;
			}
			catch(MELMEREN.XUtility.XThreadAbortException)
			{
				throw;
			}
			catch(System.Exception ex)
			{
				MELMEREN.IDE.Controls.HandledExceptionForm.ShowHandledException(ex);
			}
		}

		private void cbUseBackColor_CheckedChanged(object sender, System.EventArgs e)
		{
			// The background picker starts disabled in the designer and is usable only while this
			// box is checked.
			this.colorPickerControl2.Enabled = this.cbUseBackColor.Checked;
		}

		/// <summary>
		/// Shared by both pickers: suspends auto-hide on a ModalFormEditor host and points both
		/// pickers' dialog owner at the same form the font dialog would use.
		/// </summary>
		private void colorPickerControl_ActivatedColorDialogPicker(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Form form = this.ParentForm;
			if (form is ModalFormEditor)
			{
				((ModalFormEditor)form).SuspendAutoHide = true;
			}
			if (form != null && form.Owner != null)
			{
				form = form.Owner;
			}
			this.colorPickerControl1.ColorDialogOwner =
				this.colorPickerControl2.ColorDialogOwner = form;
		}

		/// <summary>
		/// Runs when either picker's color dialog closes and restores auto-hide on a
		/// ModalFormEditor host.
		/// </summary>
		private void colorPickerControl_DeactivedColorDialogPicker(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Form form = this.ParentForm;
			if (form != null && form.Owner != null)
			{
				form = form.Owner;
			}
			if (this.ParentForm is ModalFormEditor)
			{
				((ModalFormEditor)this.ParentForm).SuspendAutoHide = false;
			}
		}
	}
}
