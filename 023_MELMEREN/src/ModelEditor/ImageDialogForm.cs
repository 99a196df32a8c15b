using System;
using System.Drawing;
using System.Windows.Forms;

namespace MELMEREN.ModelEditor
{
	/// <summary>
	/// A question about an image, shown with the image: the user answers Yes or No, which
	/// ShowDialog returns.
	/// </summary>
	public class ImageDialogForm : MELMEREN.Windows.Forms.FormBase
	{
		private PictureBox pictureBox;
		private Label lblQuestion;
		private Button btnYes;
		private Button btnNo;

		public ImageDialogForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Sets what the dialog shows.
		/// </summary>
		/// <param name="caption">The title of the dialog.</param>
		/// <param name="question">The question answered by Yes or No.</param>
		/// <param name="image">The image the question is about; the caller keeps and disposes it.</param>
		public void SetDialog(string caption, string question, Bitmap image)
		{
			Text = caption;
			lblQuestion.Text = question;
			pictureBox.Image = image;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.lblQuestion = new System.Windows.Forms.Label();
			this.btnYes = new System.Windows.Forms.Button();
			this.btnNo = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// pictureBox
			// 
			this.pictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox.Location = new System.Drawing.Point(12, 12);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(64, 64);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox.TabIndex = 0;
			this.pictureBox.TabStop = false;
			// 
			// lblQuestion
			// 
			this.lblQuestion.Location = new System.Drawing.Point(88, 12);
			this.lblQuestion.Name = "lblQuestion";
			this.lblQuestion.Size = new System.Drawing.Size(224, 64);
			this.lblQuestion.TabIndex = 1;
			// 
			// btnYes
			// 
			this.btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btnYes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnYes.Location = new System.Drawing.Point(156, 88);
			this.btnYes.Name = "btnYes";
			this.btnYes.TabIndex = 2;
			this.btnYes.Text = "&Yes";
			// 
			// btnNo
			// 
			this.btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
			this.btnNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnNo.Location = new System.Drawing.Point(237, 88);
			this.btnNo.Name = "btnNo";
			this.btnNo.TabIndex = 3;
			this.btnNo.Text = "&No";
			// 
			// ImageDialogForm
			// 
			this.AcceptButton = this.btnYes;
			this.CancelButton = this.btnNo;
			this.ClientSize = new System.Drawing.Size(324, 123);
			this.Controls.Add(this.pictureBox);
			this.Controls.Add(this.lblQuestion);
			this.Controls.Add(this.btnYes);
			this.Controls.Add(this.btnNo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImageDialogForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
