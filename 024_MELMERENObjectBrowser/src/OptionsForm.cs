/*
 * A settings dialog that hosts an SDK documentation options control, loading its settings when the
 * form opens and saving them only when the user confirms. On Load, the control is initialized and
 * its settings imported, unless it reports itself already initialized. The OK button exports the
 * settings, sets DialogResult to OK and closes. The other button closes with Cancel and never
 * exports. Localization refreshes only the form title and the OK caption.
 */
using MELMEREN.Localization;
using MELMEREN.Windows.Forms;

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace MELMEREN.ObjectBrowser
{
   /// <summary>
   /// Options form
   /// </summary>
   [PersistFormKey("MELMEREN.ObjectBrowser.OptionsForm")]
   public class OptionsForm : PersistForm
   {


      /// <summary>
      /// Required designer variable.
      /// </summary>
      protected System.ComponentModel.Container components = null;

      protected System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Button btnStorno;
		private MELMEREN.ObjectBrowser.Controls.SdkDocOptions sdkDocOptions1;
		private System.Windows.Forms.GroupBox gbSDKDoc;
		private System.Windows.Forms.CheckBox cbPublic;
		private System.Windows.Forms.CheckBox cbPrivate;
		private System.Windows.Forms.CheckBox cbProtected;
		private System.Windows.Forms.CheckBox cbInternal;
		private System.Windows.Forms.CheckBox cbInternalProtected;
		private System.Windows.Forms.GroupBox gbVisibility;


      /// <summary>
      /// This is null when the form has no owner or the owner is not an ObjectBrowserForm, because
      /// the lookup uses an "as" cast.
      /// </summary>
      public ObjectBrowserForm ObjectBrowser
      {
         get
         {
            return Owner as ObjectBrowserForm;
         }
      }


      public OptionsForm()
      {
         //
         // Designer support
         //
         InitializeComponent();

         //
         // Event plumbing
         //
			Load += new System.EventHandler(OnOptionsFormLoad);
		}


		/// <summary>
		/// This runs after InitializeComponent in the constructor, so sdkDocOptions1 already exists
		/// when it is passed on.
		/// </summary>
		private void OnOptionsFormLoad(object sender, System.EventArgs e)
		{
			DisplayOptions(sdkDocOptions1);
		}


		protected void DisplayOptions(IOptionsForm options)
		{
		   // Initialize must run before ImportSettings, and both are skipped once IsInitialized is
		   // true, so the settings are not re-imported over edits made on the control.
		   if ( ! options.IsInitialized )
			{
			   options.Initialize();
			   options.ImportSettings();
			}
		}


      private void btnClose_Click(object sender, System.EventArgs e)
      {
			// Settings are written back only on OK, and only while the control has not been
			// disposed.
			if ( ! sdkDocOptions1.IsDisposed )
				sdkDocOptions1.ExportSettings();

         // DialogResult is set before Close so that a caller of ShowDialog reads OK.
         DialogResult = DialogResult.OK;
         Close();
      }


      ///<summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      ///</summary>
		protected void InitializeComponent()
		{		
			this.btnClose = new System.Windows.Forms.Button();
			this.btnStorno = new System.Windows.Forms.Button();
			this.sdkDocOptions1 = new MELMEREN.ObjectBrowser.Controls.SdkDocOptions();
			this.gbSDKDoc = new System.Windows.Forms.GroupBox();
			this.gbVisibility = new System.Windows.Forms.GroupBox();
			this.cbInternalProtected = new System.Windows.Forms.CheckBox();
			this.cbInternal = new System.Windows.Forms.CheckBox();
			this.cbProtected = new System.Windows.Forms.CheckBox();
			this.cbPrivate = new System.Windows.Forms.CheckBox();
			this.cbPublic = new System.Windows.Forms.CheckBox();
			this.gbSDKDoc.SuspendLayout();
			this.gbVisibility.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnClose
			// 
			this.btnClose.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnClose.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnClose.Location = new System.Drawing.Point(392, 304);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(72, 23);
			this.btnClose.TabIndex = 4;
			this.btnClose.Text = "OK";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// btnStorno
			// 
			this.btnStorno.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.btnStorno.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnStorno.Location = new System.Drawing.Point(304, 304);
			this.btnStorno.Name = "btnStorno";
			this.btnStorno.TabIndex = 5;
			this.btnStorno.Text = "Storno";
			this.btnStorno.Click += new System.EventHandler(this.btnStorno_Click);
			// 
			// sdkDocOptions1
			// 
			this.sdkDocOptions1.AutoScroll = true;
			this.sdkDocOptions1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.sdkDocOptions1.Location = new System.Drawing.Point(3, 16);
			this.sdkDocOptions1.Name = "sdkDocOptions1";
			this.sdkDocOptions1.Size = new System.Drawing.Size(450, 181);
			this.sdkDocOptions1.TabIndex = 6;
			this.sdkDocOptions1.Text = "sdkDocOptions1";
			// 
			// gbSDKDoc
			// 
			this.gbSDKDoc.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.gbSDKDoc.Controls.Add(this.sdkDocOptions1);
			this.gbSDKDoc.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbSDKDoc.Location = new System.Drawing.Point(8, 96);
			this.gbSDKDoc.Name = "gbSDKDoc";
			this.gbSDKDoc.Size = new System.Drawing.Size(456, 200);
			this.gbSDKDoc.TabIndex = 7;
			this.gbSDKDoc.TabStop = false;
			this.gbSDKDoc.Text = "SDK documentation";
			// 
			// gbVisibility
			// 
			this.gbVisibility.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.gbVisibility.Controls.Add(this.cbInternalProtected);
			this.gbVisibility.Controls.Add(this.cbInternal);
			this.gbVisibility.Controls.Add(this.cbProtected);
			this.gbVisibility.Controls.Add(this.cbPrivate);
			this.gbVisibility.Controls.Add(this.cbPublic);
			this.gbVisibility.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbVisibility.Location = new System.Drawing.Point(8, 8);
			this.gbVisibility.Name = "gbVisibility";
			this.gbVisibility.Size = new System.Drawing.Size(456, 80);
			this.gbVisibility.TabIndex = 8;
			this.gbVisibility.TabStop = false;
			this.gbVisibility.Text = "Visibility";
			// 
			// cbInternalProtected
			// 
			this.cbInternalProtected.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbInternalProtected.Location = new System.Drawing.Point(176, 48);
			this.cbInternalProtected.Name = "cbInternalProtected";
			this.cbInternalProtected.Size = new System.Drawing.Size(136, 24);
			this.cbInternalProtected.TabIndex = 4;
			this.cbInternalProtected.Text = "Internal Protected";
			// 
			// cbInternal
			// 
			this.cbInternal.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbInternal.Location = new System.Drawing.Point(24, 48);
			this.cbInternal.Name = "cbInternal";
			this.cbInternal.Size = new System.Drawing.Size(136, 24);
			this.cbInternal.TabIndex = 3;
			this.cbInternal.Text = "Internal";
			// 
			// cbProtected
			// 
			this.cbProtected.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbProtected.Location = new System.Drawing.Point(176, 24);
			this.cbProtected.Name = "cbProtected";
			this.cbProtected.Size = new System.Drawing.Size(136, 24);
			this.cbProtected.TabIndex = 2;
			this.cbProtected.Text = "Protected";
			// 
			// cbPrivate
			// 
			this.cbPrivate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbPrivate.Location = new System.Drawing.Point(312, 24);
			this.cbPrivate.Name = "cbPrivate";
			this.cbPrivate.Size = new System.Drawing.Size(128, 24);
			this.cbPrivate.TabIndex = 1;
			this.cbPrivate.Text = "Private";
			// 
			// cbPublic
			// 
			this.cbPublic.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbPublic.Location = new System.Drawing.Point(24, 24);
			this.cbPublic.Name = "cbPublic";
			this.cbPublic.Size = new System.Drawing.Size(144, 24);
			this.cbPublic.TabIndex = 0;
			this.cbPublic.Text = "Public";
			// 
			// OptionsForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(472, 334);
			this.Controls.Add(this.gbVisibility);
			this.Controls.Add(this.gbSDKDoc);
			this.Controls.Add(this.btnStorno);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionsForm";
			this.ShowInTaskbar = false;
			this.gbSDKDoc.ResumeLayout(false);
			this.gbVisibility.ResumeLayout(false);
			this.ResumeLayout(false);

		}


      protected override void OnLocalizationChanged(System.EventArgs e)
      {
         base.OnLocalizationChanged (e);

			// Only the title and the OK caption are looked up by key; every other caption keeps
			// its designer text.
			Text = base.GetString("Text");
         btnClose.Text = base.GetString("btnClose.Text");
      }


      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         // The container is released only on explicit disposal; when disposing is false, managed
         // members are left alone.
         if (disposing)
         {
            if (components != null)
            {
               components.Dispose();
            }
         }
         base.Dispose(disposing);
      }


		private void btnStorno_Click(object sender, System.EventArgs e)
		{
			// Closing this way skips ExportSettings, so changes made in sdkDocOptions1 are not
			// saved.
			DialogResult = DialogResult.Cancel;
			Close();
		}



   }


}
