/*
 * Lets the user pick a color for Baltie while a small Baltie2D panel previews it, and reports the
 * choice through OkClicked and CancelClicked rather than closing anything itself. Each picker
 * change is copied to the preview Baltie, and Default color resets both picker and preview to
 * BaltieBitmapCoatColor. Callers read the result through Color, which wraps the picker. Button
 * images are loaded only when a resource service is registered.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	public class SetBaltie2DsColorsControl : MELMEREN.Windows.Forms.UserControl
	{
		private MELMEREN.Windows.Forms.ColorPickerControl colorPickerControl1;
		private System.Windows.Forms.Button btnDefaultColor;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private MELMEREN.Windows.Forms.FlatButton btnCancel;
		private System.Windows.Forms.Panel panel1;
		private MELMEREN.Baltie2D.Baltie2DPanel baltiePanel1;

		private MELMEREN.Windows.Forms.FlatButton btnOK;

		#region CustomEvents
		public event EventHandler OkClicked;

		public event EventHandler CancelClicked;
		#endregion

		#region Properties
		/// <summary>
		/// Reads the picker, not the preview. "Default color" sets the picker as well, so this
		/// value follows it.
		/// </summary>
		public Color Color
		{
			get { return colorPickerControl1.SelectedColor; }
			// The setter writes only to the picker; the preview follows only if the picker raises
			// SelectedColorChanged, which is wired to colorPickerControl1_Click.
			set { colorPickerControl1.SelectedColor = value; }
		}
		#endregion

		#region Constructors
		public SetBaltie2DsColorsControl( )
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent( );

			MELMEREN.IDE.Services.IResourceService resSvc = (MELMEREN.IDE.Services.IResourceService) MELMEREN.XUtility.XServiceManager.Services.GetService( typeof(MELMEREN.IDE.Services.IResourceService) );
			// Without an IResourceService both flat buttons simply stay without images and
			// construction still completes.
			if (resSvc != null)
			{
				btnCancel.Image = resSvc.GetBitmap("MELMEREN.Baltie4.Editor.Images.CancelImage");
				btnOK.Image = resSvc.GetBitmap("MELMEREN.Baltie4.Editor.Images.OKImage");
			}

			btnDefaultColor.Text = Localization.LocalizationManager.GetString( "MELMEREN.Baltie4.Editor.Glyphs.Design.SetBaltie2DsColorsControl.btnDefaultColor.Text" );

			// Baltie
			baltiePanel1.Baltie.Visible = true;

			// Set the dimensions of the field.
			baltiePanel1.BaltieArea.SetFieldCount(2, baltiePanel1.BaltieArea.FieldCountY);
			// This call sets both axes to 2, replacing the Y count the previous call kept, so the
			// preview is a 2 by 2 field.
			baltiePanel1.BaltieArea.SetFieldCount(2, 2);
		}
		#endregion

		#region Framework
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Methods
		protected void OnOkClicked( EventArgs e )
		{
			// With no subscribers the click is ignored, so a host must handle OkClicked for OK to
			// have any effect.
			if ( OkClicked != null )
			{
				OkClicked( this, e );
			}
		}

		protected void OnCancelClicked( EventArgs e )
		{
			if ( CancelClicked != null )
			{
				CancelClicked( this, e );
			}
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent( )
		{
			this.colorPickerControl1 = new MELMEREN.Windows.Forms.ColorPickerControl();
			this.btnDefaultColor = new System.Windows.Forms.Button();
			this.btnCancel = new MELMEREN.Windows.Forms.FlatButton();
			this.btnOK = new MELMEREN.Windows.Forms.FlatButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.baltiePanel1 = new MELMEREN.Baltie2D.Baltie2DPanel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// colorPickerControl1
			// 
			this.colorPickerControl1.Flat = false;
			this.colorPickerControl1.Location = new System.Drawing.Point(168, 16);
			this.colorPickerControl1.Name = "colorPickerControl1";
			this.colorPickerControl1.SelectedColor = System.Drawing.Color.FromArgb(0, 0, 192);
			this.colorPickerControl1.Size = new System.Drawing.Size(88, 24);
			this.colorPickerControl1.TabIndex = 0;
			this.colorPickerControl1.SelectedColorChanged += new System.EventHandler(this.colorPickerControl1_Click);
			// 
			// btnDefaultColor
			// 
			this.btnDefaultColor.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDefaultColor.Location = new System.Drawing.Point(168, 48);
			this.btnDefaultColor.Name = "btnDefaultColor";
			this.btnDefaultColor.Size = new System.Drawing.Size(88, 24);
			this.btnDefaultColor.TabIndex = 1;
			this.btnDefaultColor.Text = "Default color";
			this.btnDefaultColor.Click += new System.EventHandler(this.btnDefaultColor_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnCancel.Location = new System.Drawing.Point(232, 104);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(32, 24);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnOK.Location = new System.Drawing.Point(184, 104);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(32, 24);
			this.btnOK.TabIndex = 3;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.baltiePanel1);
			this.panel1.Location = new System.Drawing.Point(8, 8);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(136, 112);
			this.panel1.TabIndex = 4;
			// 
			// baltiePanel1
			// 
			this.baltiePanel1.BackColor = System.Drawing.Color.Black;
			this.baltiePanel1.FullScreen = false;
			this.baltiePanel1.FullScreenSize = new System.Drawing.Size(0, 0);
			this.baltiePanel1.InputEnabled = true;
			this.baltiePanel1.Location = new System.Drawing.Point(8, 8);
			this.baltiePanel1.Name = "baltiePanel1";
			this.baltiePanel1.Size = new System.Drawing.Size(120, 96);
			this.baltiePanel1.TabIndex = 0;
			// 
			// SetBaltie2DsColorsControl
			// 
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.btnDefaultColor);
			this.Controls.Add(this.colorPickerControl1);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Name = "SetBaltie2DsColorsControl";
			this.Size = new System.Drawing.Size(264, 128);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		
		#region Event Handlers

		private void btnCancel_Click( object sender, System.EventArgs e )
		{
			OnCancelClicked( e );
		}

		private void btnOK_Click( object sender, System.EventArgs e )
		{
			OnOkClicked( e );
		}
		#endregion

		#region Overriden Framework Methods
		protected internal override void OnLocalizationChanged( EventArgs e )
		{
			base.OnLocalizationChanged( e );

			btnCancel.ToolTip = Glyphs.Design.ModalFormEditor.ToolTipCancel;
			btnOK.ToolTip = Glyphs.Design.ModalFormEditor.ToolTipOK;
		}

		private void btnDefaultColor_Click( object sender, System.EventArgs e )
		{
			// Picker and preview are both set directly, so the preview matches even if assigning
			// SelectedColor raises no change event.
			colorPickerControl1.SelectedColor = Baltie2D.Baltie2D.BaltieBitmapCoatColor;
			baltiePanel1.Baltie.Color = Baltie2D.Baltie2D.BaltieBitmapCoatColor; 
		}

		/// <summary>
		/// Despite its name this handles SelectedColorChanged, copying every picked color to the
		/// preview Baltie.
		/// </summary>
		private void colorPickerControl1_Click( object sender, System.EventArgs e )
		{
			baltiePanel1.Baltie.Color = colorPickerControl1.SelectedColor;
		}

		#endregion
	}
}
