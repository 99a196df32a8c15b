/*
 * Shows a small modal dialog where the user picks a line number with a spin box, and the choice is
 * read from CurrentLineNumber after OK. Both properties read and write the NumericUpDown directly,
 * so setting MaximumLineNumber first lets a later CurrentLineNumber be clamped against it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.Localization;

namespace MELMEREN.Baltie4.Editor
{
	/// <summary>
	/// Asks for a line to go to, between 1 and <see cref="MaximumLineNumber"/>.
	/// </summary>
	public class GoToLineForm : Form
	{
		private Label lblLine;
		private NumericUpDown nudLine;
		private Button btnOK;
		private Button btnCancel;

		public GoToLineForm()
		{
			InitializeComponent();
			this.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.GoToLineForm.Text");
			btnOK.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.GoToLineForm.btnOK.Text");
			btnCancel.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.GoToLineForm.btnCancel.Text");
			// Going through the property, not the field, also fills the label text with the
			// maximum.
			MaximumLineNumber = 1;
		}

		/// <summary>
		/// Gets or sets the last line that can be chosen; the chosen line never exceeds it.
		/// </summary>
		public uint MaximumLineNumber
		{
			get { return (uint)nudLine.Maximum; }
			set
			{
				// Keeps the maximum at or above the spin box's minimum of 1, so a document with 0
				// lines still gives a maximum of 1.
				nudLine.Maximum = Math.Max(value, 1u);
				lblLine.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.GoToLineForm.lblLine.Text", nudLine.Maximum);
			}
		}

		/// <summary>
		/// Gets or sets the chosen line (1-based), kept between 1 and the maximum.
		/// </summary>
		public uint CurrentLineNumber
		{
			get { return (uint)nudLine.Value; }
			// Clamps before assigning, because NumericUpDown.Value throws outside
			// Minimum..Maximum; with a maximum of 120, 0 becomes 1 and 500 becomes 120.
			set { nudLine.Value = Math.Min(Math.Max(value, 1u), (uint)nudLine.Maximum); }
		}

		private void InitializeComponent()
		{
			this.lblLine = new Label();
			this.nudLine = new NumericUpDown();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			((System.ComponentModel.ISupportInitialize)(this.nudLine)).BeginInit();
			this.SuspendLayout();
			// 
			// lblLine
			// 
			this.lblLine.AutoSize = true;
			this.lblLine.Location = new Point(8, 8);
			this.lblLine.Name = "lblLine";
			// 
			// nudLine
			// 
			this.nudLine.Location = new Point(8, 28);
			this.nudLine.Minimum = 1;
			this.nudLine.Name = "nudLine";
			this.nudLine.Size = new Size(232, 20);
			this.nudLine.TabIndex = 0;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Location = new Point(84, 60);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(75, 23);
			this.btnOK.TabIndex = 1;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(165, 60);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 23);
			this.btnCancel.TabIndex = 2;
			// 
			// GoToLineForm
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(248, 92);
			this.Controls.Add(this.lblLine);
			this.Controls.Add(this.nudLine);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GoToLineForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			((System.ComponentModel.ISupportInitialize)(this.nudLine)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
