/*
 * Shows one tip at a time in a dialog, from a string array passed in or from localized resources
 * read under numbered keys. ShowNextTip picks a random tip other than the current one and assigns
 * CurrentTipId, whose setter copies that tip's text into the markup label. ShowNextTip runs on
 * "Next tip" and whenever localization changes. The "Show next time" check box reads and writes
 * the per-user ShowTipsOnStartup setting.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Win32;
using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;

namespace MELMEREN.IDE.Controls
{
	[PersistFormKey("MELMEREN.IDE.Controls.TipOfDayForm")]
	public class TipOfDayForm : PersistForm
	{
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Button btnNextTip;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lblDidYouKnow;
		private System.Windows.Forms.CheckBox cbShowNextTime;
		private MarkupLabel lblTip;
		private System.ComponentModel.Container components;

		private string[] tips;

		internal TipOfDayForm()
		{
			InitializeComponent();
			lblDidYouKnow.Font = XUtility.XFontUtility.CreateFont("Times New Roman", (float)15.75, FontStyle.Bold, GraphicsUnit.Point, 238);
			// Setting Checked raises CheckedChanged only if the stored value differs from the
			// unchecked default, and the handler then writes that same value back to the settings.
			cbShowNextTime.Checked = ShowTipsOnStartup;
		}

		public TipOfDayForm(string[] tips) : this()
		{
			if (tips == null)
				throw new ArgumentNullException("tips");
			this.tips = tips;
		}

		public TipOfDayForm(Assembly assembly, string pattern) : this()
		{
			if (assembly == null)
				throw new ArgumentNullException("assembly");
			if (pattern == null)
				throw new ArgumentNullException("pattern");
			List<string> tips = new List<string>();
			// Keys are the pattern followed by 0, 1, 2 and so on, and loading stops at the first
			// key with no string, so with keys for 0, 1 and 3 only two tips load.
			for (int i = 0; ; i++)
			{
				string value = pattern + i.ToString(CultureInfo.InvariantCulture);
				string tip = Localization.LocalizationManager.GetString(assembly, value, false);
				if (tip == null)
					break;
				tips.Add(tip);
			}
			this.tips = tips.ToArray();
		}

		[Browsable(false)]
		public int CurrentTipId
		{
			get
			{
				return currentTipId;
			}
			set
			{
				// Assigning the current id again does nothing and leaves the label text as it is.
				if (currentTipId != value)
				{
					if (value >= TipCount)
						throw new ArgumentOutOfRangeException("value", value, string.Empty);
					currentTipId = value;
					lblTip.Text = CurrentTip;
				}
			}
		}

		private static bool showTipsOnStartupDefaultValue;

		[DefaultValue(false)]
		public static bool ShowTipsOnStartupDefaultValue
		{
			get
			{
				return showTipsOnStartupDefaultValue;
			}
			set
			{
				showTipsOnStartupDefaultValue = value;
			}
		}

		public static bool ShowTipsOnStartup
		{
			get
			{
				// Read from the user settings on every access; when no value is stored, the static
				// ShowTipsOnStartupDefaultValue is returned.
				return XUserSettings.OpenKey("MELMEREN.IDE.Controls.TipOfDayForm").GetBooleanValue("ShowTipsOnStartup", showTipsOnStartupDefaultValue);
			}
			set
			{
				XUserSettings.OpenKey("MELMEREN.IDE.Controls.TipOfDayForm").SetBooleanValue("ShowTipsOnStartup", value);
			}
		}

		[Browsable(false)]
		public string CurrentTip
		{
			get
			{
				// currentTipId is -1 until a tip is first chosen, and then an empty string is
				// returned.
				if (currentTipId < 0)
					return string.Empty;
				return tips[currentTipId];
			}
		}

		[Browsable(false)]
		public int TipCount
		{
			get
			{
				if (tips == null)
					return 0;
				return tips.Length;
			}
		}

		private int currentTipId = -1;
		private Random rand = new Random();

		protected override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged(e);
			this.Text = base.GetString("Text");
			cbShowNextTime.Text = base.GetString("cbShowNextTime.Text");
			lblDidYouKnow.Text = base.GetString("lblDidYouKnow.Text");
			btnClose.Text = base.GetString("btnClose.Text");
			btnNextTip.Text = base.GetString("btnNextTip.Text");
			// Picks a tip after the texts are refreshed, so the shown tip changes whenever the
			// localization does.
			ShowNextTip();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.btnClose = new System.Windows.Forms.Button();
			this.btnNextTip = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.lblTip = new MELMEREN.Windows.Forms.MarkupLabel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblDidYouKnow = new System.Windows.Forms.Label();
			this.cbShowNextTime = new System.Windows.Forms.CheckBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnClose
			// 
			this.btnClose.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnClose.Location = new System.Drawing.Point(296, 258);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(80, 23);
			this.btnClose.TabIndex = 0;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// btnNextTip
			// 
			this.btnNextTip.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnNextTip.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnNextTip.Location = new System.Drawing.Point(200, 258);
			this.btnNextTip.Name = "btnNextTip";
			this.btnNextTip.Size = new System.Drawing.Size(80, 23);
			this.btnNextTip.TabIndex = 1;
			this.btnNextTip.Text = "Next tip";
			this.btnNextTip.Click += new System.EventHandler(this.btnNextTip_Click);
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.panel1.BackColor = System.Drawing.SystemColors.Window;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this.lblTip);
			this.panel1.Controls.Add(this.pictureBox1);
			this.panel1.Controls.Add(this.lblDidYouKnow);
			this.panel1.Location = new System.Drawing.Point(8, 8);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(368, 232);
			this.panel1.TabIndex = 2;
			// 
			// lblTip
			// 
			this.lblTip.Location = new System.Drawing.Point(32, 80);
			this.lblTip.MarginBottomRight = new System.Drawing.Point(0, 0);
			this.lblTip.MarginTopLeft = new System.Drawing.Point(0, 0);
			this.lblTip.Name = "lblTip";
			this.lblTip.Size = new System.Drawing.Size(304, 152);
			this.lblTip.TabIndex = 2;
			this.lblTip.TabStop = false;
			this.lblTip.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.lblTip.WordWrap = true;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(40, 26);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.TabIndex = 1;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
			// 
			// lblDidYouKnow
			// 
			this.lblDidYouKnow.Location = new System.Drawing.Point(96, 24);
			this.lblDidYouKnow.Name = "lblDidYouKnow";
			this.lblDidYouKnow.Size = new System.Drawing.Size(256, 40);
			this.lblDidYouKnow.TabIndex = 0;
			this.lblDidYouKnow.Text = "Did you know...";
			this.lblDidYouKnow.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cbShowNextTime
			// 
			this.cbShowNextTime.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.cbShowNextTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbShowNextTime.Location = new System.Drawing.Point(8, 258);
			this.cbShowNextTime.Name = "cbShowNextTime";
			this.cbShowNextTime.Size = new System.Drawing.Size(192, 24);
			this.cbShowNextTime.TabIndex = 3;
			this.cbShowNextTime.Text = "Show next time";
			this.cbShowNextTime.CheckedChanged += new System.EventHandler(this.cbShowNextTime_CheckedChanged);
			// 
			// TipOfDayForm
			// 
			this.AcceptButton = this.btnClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(384, 288);
			this.Controls.Add(this.cbShowNextTime);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.btnNextTip);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TipOfDayForm";
			this.ShowInTaskbar = false;
			this.Text = "Tip of the day";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void pictureBox1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			e.Graphics.DrawIcon(SystemIcons.Information, 0, 0);
		}

		private void ShowNextTip()
		{
			if (TipCount > 0)
			{
				// Example with three tips and current id 2: a draw of 2 becomes 3, wraps to 0, and
				// tip 0 is shown. With one tip, the draw and the wrap both give 0, so the same tip
				// stays.
				int newTipId = rand.Next(0, TipCount);
				if (newTipId == CurrentTipId)
					newTipId++;
				if (newTipId >= TipCount)
					newTipId = 0;
				CurrentTipId = newTipId;
			}
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void btnNextTip_Click(object sender, System.EventArgs e)
		{
			ShowNextTip();
		}

		private void cbShowNextTime_CheckedChanged(object sender, System.EventArgs e)
		{
			ShowTipsOnStartup = cbShowNextTime.Checked;
		}
	}
}
