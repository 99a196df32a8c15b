/*
 * Hosts an options page for SDK documentation, where a radio pair chooses between a local
 * documentation path and a web source with a culture. ImportSettings copies the browser's
 * SdkDocPath into the path combo box, ExportSettings writes it back, and IsChanged compares the
 * two through the parent OptionsForm. The radio handlers keep each choice's controls enabled only
 * while its button is checked, and the constructor runs them once so the first state matches the
 * designer defaults.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using MELMEREN.Windows.Forms;

namespace MELMEREN.ObjectBrowser.Controls
{
	/// <summary>
	/// SDK Doc options at top level.
	/// </summary>
	public class SdkDocOptions : MELMEREN.Windows.Forms.UserControl, IOptionsForm
	{
		#region GUI fields
			protected System.ComponentModel.Container components = null;

			private System.Windows.Forms.Label lblHlp;
			private System.Windows.Forms.RadioButton rbLocalDocumentation;
			private System.Windows.Forms.RadioButton rbWebDoc;
			private System.Windows.Forms.ComboBox cbSDKLocal;
			private System.Windows.Forms.Label lblCulture;
			private System.Windows.Forms.ComboBox cbCulture;
		#endregion

		/// <summary>
		/// Set to false at construction and to true only by Initialize; IsInitialized reports it.
		/// </summary>
		protected bool _isInitialized;

		#region Properties
			/// <summary>
			/// Parent form of this control.
			/// </summary>
			public OptionsForm OptionsForm
            {
				// IsChanged, ImportSettings and ExportSettings all reach the object browser
				// through this, so they need the control to sit on an OptionsForm.
				get { return ParentForm as OptionsForm; }
				}

			protected string SdkDocPath
			{
				get{ return cbSDKLocal.Text; }
				set{ cbSDKLocal.Text = value; }
			}

			/// <summary>
			/// Gets the flag specifying whether the option has been changed.
			/// </summary>
			public bool IsChanged
			{
                // Plain string inequality, so any difference in the combo-box text, including
                // letter case, counts as a change.
                get { return SdkDocPath != OptionsForm.ObjectBrowser.SdkDocPath; }
            }
			#endregion

		#region Construction
			/// <summary>
			/// Initializes a new instance of the SdkDocOptions class.
			/// </summary>
			public SdkDocOptions(): base()
            {
				InitializeComponent();
				// The designer sets rbLocalDocumentation.Checked before hooking CheckedChanged, so
				// these calls set the enabled state: path controls on, culture controls off.
				rbLocalDocumentation_CheckedChanged(this, System.EventArgs.Empty);
				rbWebDoc_CheckedChanged(this, System.EventArgs.Empty);
				_isInitialized = false;

                // The webCultures field initializer runs before this constructor body, so the
                // array is ready here.
                foreach (System.Globalization.CultureInfo info in webCultures)
                    cbCulture.Items.Add(info.NativeName);
				} //ctor
		#endregion

		#region Methods

        /// <summary>
        /// Culture combo-box item indexes follow this array's order.
        /// </summary>
        private System.Globalization.CultureInfo[] webCultures = new System.Globalization.CultureInfo[] {
                new System.Globalization.CultureInfo("en"),
                new System.Globalization.CultureInfo("cs"),
                new System.Globalization.CultureInfo("cs")
            };

        #region IOptionsForm Members

        /// <summary>
        /// Imports settings from applications settings.
        /// </summary>
        public void ImportSettings() {
				// RefreshSettings has an empty body, so only the path is loaded.
				SdkDocPath = OptionsForm.ObjectBrowser.SdkDocPath;
				RefreshSettings();
			}

			/// <summary>
			/// Exports settings control settings to application settings.
			/// </summary>
			public void ExportSettings()
			{
            // Only the path is stored; the radio choice and culture combo box are not written
            // back.
            OptionsForm.ObjectBrowser.SdkDocPath = SdkDocPath;
			}

			/// <summary>
			/// Initializes the control.
			/// </summary>
			public void Initialize()
			{
				_isInitialized = true;
			}

		/// <summary>
		/// Gets the flag specifying whether the control is initialized.
		/// </summary>
		/// <remarks>A control should be initialized after the console features were initialized.</remarks>
		public bool IsInitialized
		{
			get { return _isInitialized; }
        }
        #endregion

            protected void RefreshSettings() {
            }
			/// <summary>
			/// Required method for Designer support - do not modify
			/// the contents of this method with the code editor.
			/// </summary>
			protected void InitializeComponent()
			{
				this.lblHlp = new System.Windows.Forms.Label();
				this.rbLocalDocumentation = new System.Windows.Forms.RadioButton();
				this.rbWebDoc = new System.Windows.Forms.RadioButton();
				this.cbSDKLocal = new System.Windows.Forms.ComboBox();
				this.lblCulture = new System.Windows.Forms.Label();
				this.cbCulture = new System.Windows.Forms.ComboBox();
				this.SuspendLayout();
				// 
				// lblHlp
				// 
				this.lblHlp.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
					| System.Windows.Forms.AnchorStyles.Right);
				this.lblHlp.Location = new System.Drawing.Point(32, 48);
				this.lblHlp.Name = "lblHlp";
				this.lblHlp.Size = new System.Drawing.Size(392, 48);
				this.lblHlp.TabIndex = 2;
				// 
				// rbLocalDocumentation
				// 
				this.rbLocalDocumentation.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
					| System.Windows.Forms.AnchorStyles.Right);
				this.rbLocalDocumentation.Checked = true;
				this.rbLocalDocumentation.FlatStyle = System.Windows.Forms.FlatStyle.System;
				this.rbLocalDocumentation.Location = new System.Drawing.Point(0, 0);
				this.rbLocalDocumentation.Name = "rbLocalDocumentation";
				this.rbLocalDocumentation.Size = new System.Drawing.Size(424, 24);
				this.rbLocalDocumentation.TabIndex = 3;
				this.rbLocalDocumentation.TabStop = true;
				this.rbLocalDocumentation.Text = "Local doc";
				this.rbLocalDocumentation.CheckedChanged += new System.EventHandler(this.rbLocalDocumentation_CheckedChanged);
				// 
				// rbWebDoc
				// 
				this.rbWebDoc.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
					| System.Windows.Forms.AnchorStyles.Right);
				this.rbWebDoc.FlatStyle = System.Windows.Forms.FlatStyle.System;
				this.rbWebDoc.Location = new System.Drawing.Point(0, 96);
				this.rbWebDoc.Name = "rbWebDoc";
				this.rbWebDoc.Size = new System.Drawing.Size(424, 24);
				this.rbWebDoc.TabIndex = 4;
				this.rbWebDoc.Text = "Web doc";
				this.rbWebDoc.CheckedChanged += new System.EventHandler(this.rbWebDoc_CheckedChanged);
				// 
				// cbSDKLocal
				// 
				this.cbSDKLocal.Location = new System.Drawing.Point(24, 24);
				this.cbSDKLocal.Name = "cbSDKLocal";
				this.cbSDKLocal.Size = new System.Drawing.Size(296, 21);
				this.cbSDKLocal.TabIndex = 8;
				// 
				// lblCulture
				// 
				this.lblCulture.Location = new System.Drawing.Point(24, 128);
				this.lblCulture.Name = "lblCulture";
				this.lblCulture.Size = new System.Drawing.Size(128, 24);
				this.lblCulture.TabIndex = 9;
				this.lblCulture.Text = "Culture";
				// 
				// cbCulture
				// 
				this.cbCulture.Location = new System.Drawing.Point(152, 128);
				this.cbCulture.Name = "cbCulture";
				this.cbCulture.Size = new System.Drawing.Size(168, 21);
				this.cbCulture.TabIndex = 10;
				// 
				// SdkDocOptions
				// 
				this.Controls.Add(this.cbCulture);
				this.Controls.Add(this.lblCulture);
				this.Controls.Add(this.cbSDKLocal);
				this.Controls.Add(this.rbWebDoc);
				this.Controls.Add(this.rbLocalDocumentation);
				this.Controls.Add(this.lblHlp);
				this.Name = "SdkDocOptions";
				this.Size = new System.Drawing.Size(424, 160);
				this.ResumeLayout(false);

			}

			#region Control Methods

			/// <summary>
			/// Replaces the designer captions with fixed English text each time localization
			/// changes.
			/// </summary>
			protected internal override void OnLocalizationChanged(EventArgs e)
			{
              		base.OnLocalizationChanged (e);
				lblHlp.Text = "SDK Documentation path is part of URL which begins with prefix \"ms-help:\". It is the base path of your SDK documentation.";
				rbLocalDocumentation.Text = "SDK Documentation path:";
				rbWebDoc.Text = "Web SDK Documentation URL:";
			}
        #endregion

		/// <summary>
		/// Releases all allocated resources.
		/// </summary>
		/// <param name="disposing">
		/// </param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                if( components != null )
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion Methods

		#region Private Methods
		private void rbWebDoc_CheckedChanged(object sender, System.EventArgs e)
		{
			// The two radio buttons share one container, so checking one unchecks the other and
			// both handlers run.
			cbCulture.Enabled = rbWebDoc.Checked;
			lblCulture.Enabled = rbWebDoc.Checked;
		}

		private void rbLocalDocumentation_CheckedChanged(object sender, System.EventArgs e)
		{
			lblHlp.Enabled = rbLocalDocumentation.Checked;
			cbSDKLocal.Enabled = rbLocalDocumentation.Checked;
		}
		#endregion
	} //class
} //namespace
