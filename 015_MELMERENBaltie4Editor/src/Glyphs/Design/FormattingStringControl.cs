/*
 * Builds a fixed layout for choosing a formatting string: a tab control filling the whole control,
 * with a Numbers page and a Date And Time page that holds no controls. The Numbers page has two
 * radio buttons, a drop-down list for standard types and a black Courier New preview panel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	public class FormattingStringControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TabControl tbCategories;
		private System.Windows.Forms.TabPage tpNumbers;
		private System.Windows.Forms.TabPage tbDateAndTime;
		private System.Windows.Forms.Panel pnlNumbersPreview;
		private System.Windows.Forms.RadioButton rbPredefinedTypes;
		private System.Windows.Forms.RadioButton rbCustomFormatting;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cbStandardFormattings;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// All controls come from InitializeComponent; the constructor adds no items, handlers or
		/// state of its own.
		/// </summary>
		public FormattingStringControl( )
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent( );
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only when disposing are the designer's components released, and the null check
			// covers the case where none were registered.
			if ( disposing )
			{
				if ( components != null )
				{
					components.Dispose( );
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent( )
		{
			this.tbCategories = new System.Windows.Forms.TabControl( );
			this.tpNumbers = new System.Windows.Forms.TabPage( );
			this.tbDateAndTime = new System.Windows.Forms.TabPage( );
			this.pnlNumbersPreview = new System.Windows.Forms.Panel( );
			this.rbPredefinedTypes = new System.Windows.Forms.RadioButton( );
			this.rbCustomFormatting = new System.Windows.Forms.RadioButton( );
			this.label1 = new System.Windows.Forms.Label( );
			this.cbStandardFormattings = new System.Windows.Forms.ComboBox( );
			this.tbCategories.SuspendLayout( );
			this.tpNumbers.SuspendLayout( );
			this.SuspendLayout( );
			// 
			// tbCategories
			// 
			this.tbCategories.Controls.Add( this.tpNumbers );
			this.tbCategories.Controls.Add( this.tbDateAndTime );
			this.tbCategories.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbCategories.Location = new System.Drawing.Point( 0, 0 );
			this.tbCategories.Name = "tbCategories";
			this.tbCategories.SelectedIndex = 0;
			this.tbCategories.Size = new System.Drawing.Size( 344, 328 );
			this.tbCategories.TabIndex = 0;
			// 
			// tpNumbers
			// 
			this.tpNumbers.Controls.Add( this.cbStandardFormattings );
			this.tpNumbers.Controls.Add( this.label1 );
			this.tpNumbers.Controls.Add( this.rbPredefinedTypes );
			this.tpNumbers.Controls.Add( this.pnlNumbersPreview );
			this.tpNumbers.Controls.Add( this.rbCustomFormatting );
			this.tpNumbers.Location = new System.Drawing.Point( 4, 22 );
			this.tpNumbers.Name = "tpNumbers";
			this.tpNumbers.Size = new System.Drawing.Size( 336, 302 );
			this.tpNumbers.TabIndex = 0;
			this.tpNumbers.Text = "Numbers";
			this.tpNumbers.Click += new System.EventHandler( this.tpNumbers_Click );
			// 
			// tbDateAndTime
			// 
			this.tbDateAndTime.Location = new System.Drawing.Point( 4, 22 );
			this.tbDateAndTime.Name = "tbDateAndTime";
			this.tbDateAndTime.Size = new System.Drawing.Size( 336, 302 );
			this.tbDateAndTime.TabIndex = 1;
			this.tbDateAndTime.Text = "Date And Time";
			// 
			// pnlNumbersPreview
			// 
			this.pnlNumbersPreview.BackColor = System.Drawing.Color.Black;
			this.pnlNumbersPreview.Font = MELMEREN.XUtility.XFontUtility.CreateFont( "Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 238);
			this.pnlNumbersPreview.Location = new System.Drawing.Point( 8, 264 );
			this.pnlNumbersPreview.Name = "pnlNumbersPreview";
			this.pnlNumbersPreview.Size = new System.Drawing.Size( 320, 32 );
			this.pnlNumbersPreview.TabIndex = 0;
			// 
			// rbPredefinedTypes
			// 
			this.rbPredefinedTypes.Location = new System.Drawing.Point( 8, 8 );
			this.rbPredefinedTypes.Name = "rbPredefinedTypes";
			this.rbPredefinedTypes.Size = new System.Drawing.Size( 320, 24 );
			this.rbPredefinedTypes.TabIndex = 1;
			this.rbPredefinedTypes.Text = "Standard formatting";
			// 
			// rbCustomFormatting
			// 
			this.rbCustomFormatting.Location = new System.Drawing.Point( 8, 72 );
			this.rbCustomFormatting.Name = "rbCustomFormatting";
			this.rbCustomFormatting.Size = new System.Drawing.Size( 320, 24 );
			this.rbCustomFormatting.TabIndex = 1;
			this.rbCustomFormatting.Text = "Custom formatting";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point( 24, 40 );
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size( 136, 24 );
			this.label1.TabIndex = 2;
			this.label1.Text = "Standard formatting types";
			// 
			// cbStandardFormattings
			// 
			this.cbStandardFormattings.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbStandardFormattings.Location = new System.Drawing.Point( 160, 40 );
			this.cbStandardFormattings.Name = "cbStandardFormattings";
			this.cbStandardFormattings.Size = new System.Drawing.Size( 168, 21 );
			this.cbStandardFormattings.TabIndex = 3;
			// 
			// FormattingStringControl
			// 
			this.Controls.Add( this.tbCategories );
			this.Name = "FormattingStringControl";
			this.Size = new System.Drawing.Size( 344, 328 );
			this.tbCategories.ResumeLayout( false );
			this.tpNumbers.ResumeLayout( false );
			this.ResumeLayout( false );

		}
		#endregion

		private void tpNumbers_Click( object sender, System.EventArgs e )
		{
		
		}
	}
}
