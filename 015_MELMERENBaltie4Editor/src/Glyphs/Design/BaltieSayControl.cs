#region using
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

using MELMEREN;
using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;
using MELMEREN.IDE.Services;
#endregion

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	/// <summary>
	/// Summary description for BaltieSayControl.
	/// </summary>
	public class BaltieSayControl : MELMEREN.Windows.Forms.LocalizationUserControl
	{
		private System.Windows.Forms.TextBox tbMessage;
		private FlatButton btnOK;
		private FlatButton btnCancel;
		public event System.EventHandler OkClicked;
		public event System.EventHandler CancelClicked;

		public BaltieSayControl()
		{
			InitializeComponent();
			
			// The resource service may be absent, in which case the buttons keep no images and
			// construction still succeeds.
			IResourceService resourceService = (IResourceService)XServiceManager.Services.GetService(typeof(IResourceService));

			if (resourceService != null) 
			{
				this.btnCancel.Image = resourceService.GetBitmap("MELMEREN.Baltie4.Editor.Images.CancelImage");
				this.btnOK.Image = resourceService.GetBitmap("MELMEREN.Baltie4.Editor.Images.OKImage");
			}

			// Charset 238 is passed with the font so the message box uses that character set
			// rather than the default.
			this.tbMessage.Font = XFontUtility.CreateFont("Tahoma", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 238);
		}

		protected override void OnLocalizationChanged(System.EventArgs e)
		{
			base.OnLocalizationChanged(e);
			btnCancel.ToolTip = ModalFormEditor.ToolTipCancel;
			btnOK.ToolTip = ModalFormEditor.ToolTipOK;
		}

		public string Message 
		{
			get 
			{
				return this.tbMessage.Text;
			}

			set 
			{
				this.tbMessage.Text = value;
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tbMessage = new System.Windows.Forms.TextBox();
			this.btnOK = new MELMEREN.Windows.Forms.FlatButton();
			this.btnCancel = new MELMEREN.Windows.Forms.FlatButton();
			this.SuspendLayout();
			// 
			// tbMessage
			// 
			this.tbMessage.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.tbMessage.Location = new System.Drawing.Point(16, 8);
			this.tbMessage.Name = "tbMessage";
			this.tbMessage.Size = new System.Drawing.Size(344, 20);
			this.tbMessage.TabIndex = 0;
			this.tbMessage.Text = "";
			this.tbMessage.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbMessage_KeyDown);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(280, 40);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(32, 25);
			this.btnOK.TabIndex = 1;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(328, 40);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(32, 25);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// BaltieSayControl
			// 
			this.Controls.Add(this.tbMessage);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Name = "BaltieSayControl";
			this.Size = new System.Drawing.Size(368, 72);
			this.ResumeLayout(false);

		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if(OkClicked != null) 
			{
				OkClicked(sender, e);				
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			if(CancelClicked != null) 
			{
				CancelClicked(sender, e);				
			}
		}

		/// <summary>
		/// Focus goes to the text box each time the control is shown, so the user can type at once.
		/// </summary>
		protected override void OnVisibleChanged(System.EventArgs e) 
		{
			base.OnVisibleChanged (e);
			if(Visible) 
			{
				tbMessage.Focus();
			}
		}

		/// <summary>
		/// Enter and Escape raise the same events as the buttons; sender is the text box here, not
		/// a button.
		/// </summary>
		private void tbMessage_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) 
		{
			// KeyData includes modifiers, so Shift+Enter or Ctrl+Escape do not match.
			if(e.KeyData == Keys.Return) 
			{
				btnOK_Click(sender, e);
			}

			if(e.KeyData == Keys.Escape) 
			{
				btnCancel_Click(sender, e);
			}
		}
	}
}
