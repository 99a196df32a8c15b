/*
 * Lets the user choose the horizontal and vertical alignment of drawn text and a multiline flag,
 * and previews the two alignments live. All six radio buttons share one CheckedChanged handler,
 * which invalidates the preview panel. The panel's Paint handler reads the Alignment and
 * LineAlignment getters into a StringFormat and draws sample text against a crosshair at the panel
 * centre. The OK and Cancel buttons only raise OkClicked and CancelClicked, so the host reads and
 * writes the three properties and decides what to commit.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	using System.Drawing.Drawing2D;
	using MELMEREN.Localization;
	using MELMEREN.Windows.Forms;
	using MELMEREN.XUtility;

	/// <summary>A control to edit the alignment and multiline format of a drawn text.</summary>
	public class DrawTextFormatControl : LocalizationUserControl
	{
		private ControlBase pictureBox1;
		private GroupBox gbAlignment;
		private GroupBox gbVerticalAlignment;
		private RadioButton rbLeft;
		private RadioButton rbCenter;
		private RadioButton rbRight;
		private RadioButton rbBottom;
		private RadioButton rbMiddle;
		private RadioButton rbTop;
		private FlatButton btnOK;
		private FlatButton btnCancel;
		private CheckBox cbMultiline;
		private System.ComponentModel.Container components = null;

		/// <summary>Occurs when the edit form is closed with an ok.</summary>
		private EventHandler okClicked;

		/// <summary>Occurs when the edit form is closed with cancel.</summary>
		private EventHandler cancelClicked;

		/// <summary>
		/// Sample text drawn in the preview panel; only the Paint handler reads it and nothing
		/// changes it.
		/// </summary>
		private string textValue = "Text Text Text Text Text";

		/// <summary>Initializes a new instance of the <see cref="DrawTextFormatControl"/> class.</summary>
		public DrawTextFormatControl()
		{
			InitializeComponent();

			// When no resource service is registered, the lookup gives null and the two buttons
			// are left without images.
			MELMEREN.IDE.Services.IResourceService resourceService = (MELMEREN.IDE.Services.IResourceService)MELMEREN.XUtility.XServiceManager.Services.GetService(typeof(MELMEREN.IDE.Services.IResourceService));
			if (resourceService != null)
			{
				this.btnCancel.Image = resourceService.GetBitmap("MELMEREN.Baltie4.Editor.Images.CancelImage");
				this.btnOK.Image = resourceService.GetBitmap("MELMEREN.Baltie4.Editor.Images.OKImage");
			}

			// The preview draws with the panel's own Font, so this setting decides how the sample
			// text looks.
			this.pictureBox1.Font = XFontUtility.CreateFont(
				"Tahoma",
				9.75f,
				FontStyle.Bold,
				GraphicsUnit.Point,
				238);
		}

		/// <summary>Called when the loaction has been changed.</summary>
		/// <param name="e">An empty argument.</param>
		protected override void OnLocalizationChanged(EventArgs e)
		{
			// The base call runs first, then each caption is replaced with its localized string.
			base.OnLocalizationChanged (e);

			this.gbAlignment.Text = this.GetString("gbAlignment.Text");
			this.gbVerticalAlignment.Text = this.GetString("gbVerticalAlignment.Text");
			this.rbBottom.Text = this.GetString("rbBottom.Text");
			this.rbCenter.Text = this.GetString("rbCenter.Text");
			this.rbLeft.Text = this.GetString("rbLeft.Text");
			this.cbMultiline.Text = this.GetString("cbMultiline.Text");
			this.rbMiddle.Text = this.GetString("rbMiddle.Text");
			this.rbRight.Text = this.GetString("rbRight.Text");
			this.rbTop.Text = this.GetString("rbTop.Text");

			// The tooltips come from static strings on ModalFormEditor, not from this control's
			// resource keys.
			this.btnCancel.ToolTip = ModalFormEditor.ToolTipCancel;
			this.btnOK.ToolTip = ModalFormEditor.ToolTipOK;
		}

		private string GetString(string value)
		{
			// Each key is prefixed with the full type name, so "rbTop.Text" is looked up as
			// "MELMEREN.Baltie4.Editor.Glyphs.Design.DrawTextFormatControl.rbTop.Text".
			return LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.DrawTextFormatControl." + value);
		}

		/// <summary>Releases all resources used by this control.</summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.pictureBox1 = new ControlBase();
			this.gbAlignment = new GroupBox();
			this.rbLeft = new RadioButton();
			this.rbCenter = new RadioButton();
			this.rbRight = new RadioButton();
			this.gbVerticalAlignment = new GroupBox();
			this.rbBottom = new RadioButton();
			this.rbMiddle = new RadioButton();
			this.rbTop = new RadioButton();
			this.btnOK = new FlatButton();
			this.btnCancel = new FlatButton();
			this.cbMultiline = new CheckBox();
			this.gbAlignment.SuspendLayout();
			this.gbVerticalAlignment.SuspendLayout();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
			this.pictureBox1.BackColor = SystemColors.ControlText;
			this.pictureBox1.BorderStyle = MELMEREN.Windows.Forms.BorderStyle.FixedSingle | MELMEREN.Windows.Forms.BorderStyle.FixedDouble;
			this.pictureBox1.Location = new Point(0, 64);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new Size(352, 96);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Paint += new PaintEventHandler(this.pictureBox1_Paint);
			// 
			// gbAlignment
			// 
			this.gbAlignment.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right;
			this.gbAlignment.Controls.Add(this.rbLeft);
			this.gbAlignment.Controls.Add(this.rbCenter);
			this.gbAlignment.Controls.Add(this.rbRight);
			this.gbAlignment.FlatStyle = FlatStyle.System;
			this.gbAlignment.Location = new Point(0, 0);
			this.gbAlignment.Name = "gbAlignment";
			this.gbAlignment.Size = new Size(352, 56);
			this.gbAlignment.TabIndex = 1;
			this.gbAlignment.TabStop = false;
			this.gbAlignment.Text = "Alignment";
			// 
			// rbLeft
			// 
			this.rbLeft.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
			this.rbLeft.Checked = true;
			this.rbLeft.FlatStyle = FlatStyle.System;
			this.rbLeft.Location = new Point(12, 24);
			this.rbLeft.Name = "rbLeft";
			this.rbLeft.Size = new Size(112, 24);
			this.rbLeft.TabIndex = 4;
			this.rbLeft.TabStop = true;
			this.rbLeft.Text = "Left";
			this.rbLeft.CheckedChanged += new EventHandler(this.rbBottom_CheckedChanged);
			// 
			// rbCenter
			// 
			this.rbCenter.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
			this.rbCenter.FlatStyle = FlatStyle.System;
			this.rbCenter.Location = new Point(124, 24);
			this.rbCenter.Name = "rbCenter";
			this.rbCenter.Size = new Size(112, 24);
			this.rbCenter.TabIndex = 5;
			this.rbCenter.Text = "Center";
			this.rbCenter.CheckedChanged += new EventHandler(this.rbBottom_CheckedChanged);
			// 
			// rbRight
			// 
			this.rbRight.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
			this.rbRight.FlatStyle = FlatStyle.System;
			this.rbRight.Location = new Point(236, 24);
			this.rbRight.Name = "rbRight";
			this.rbRight.Size = new Size(110, 24);
			this.rbRight.TabIndex = 6;
			this.rbRight.Text = "Right";
			this.rbRight.CheckedChanged += new EventHandler(this.rbBottom_CheckedChanged);
			// 
			// gbVerticalAlignment
			// 
			this.gbVerticalAlignment.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Right);
			this.gbVerticalAlignment.Controls.Add(this.rbBottom);
			this.gbVerticalAlignment.Controls.Add(this.rbMiddle);
			this.gbVerticalAlignment.Controls.Add(this.rbTop);
			this.gbVerticalAlignment.FlatStyle = FlatStyle.System;
			this.gbVerticalAlignment.Location = new Point(360, 0);
			this.gbVerticalAlignment.Name = "gbVerticalAlignment";
			this.gbVerticalAlignment.Size = new Size(176, 96);
			this.gbVerticalAlignment.TabIndex = 2;
			this.gbVerticalAlignment.TabStop = false;
			this.gbVerticalAlignment.Text = "Vertical alignment";
			// 
			// rbBottom
			// 
			this.rbBottom.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right;
			this.rbBottom.FlatStyle = FlatStyle.System;
			this.rbBottom.Location = new Point(16, 72);
			this.rbBottom.Name = "rbBottom";
			this.rbBottom.Size = new Size(152, 16);
			this.rbBottom.TabIndex = 2;
			this.rbBottom.Text = "Bottom";
			this.rbBottom.CheckedChanged += new EventHandler(this.rbBottom_CheckedChanged);
			// 
			// rbMiddle
			// 
			this.rbMiddle.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right;
			this.rbMiddle.FlatStyle = FlatStyle.System;
			this.rbMiddle.Location = new Point(16, 48);
			this.rbMiddle.Name = "rbMiddle";
			this.rbMiddle.Size = new Size(152, 24);
			this.rbMiddle.TabIndex = 1;
			this.rbMiddle.Text = "Middle";
			this.rbMiddle.CheckedChanged += new EventHandler(this.rbBottom_CheckedChanged);
			// 
			// rbTop
			// 
			this.rbTop.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right;
			this.rbTop.Checked = true;
			this.rbTop.FlatStyle = FlatStyle.System;
			this.rbTop.Location = new Point(16, 24);
			this.rbTop.Name = "rbTop";
			this.rbTop.Size = new Size(152, 24);
			this.rbTop.TabIndex = 0;
			this.rbTop.TabStop = true;
			this.rbTop.Text = "Top";
			this.rbTop.CheckedChanged += new EventHandler(this.rbBottom_CheckedChanged);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnOK.Location = new Point(456, 128);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(32, 25);
			this.btnOK.TabIndex = 3;
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnCancel.Location = new Point(504, 128);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(32, 25);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			// 
			// cbMultiline
			// 
			this.cbMultiline.FlatStyle = FlatStyle.System;
			this.cbMultiline.Location = new Point(360, 112);
			this.cbMultiline.Name = "cbMultiline";
			this.cbMultiline.Size = new Size(184, 16);
			this.cbMultiline.TabIndex = 5;
			this.cbMultiline.Text = "Multiline";
			// 
			// DrawTextFormatControl
			// 
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.cbMultiline);
			this.Controls.Add(this.gbAlignment);
			this.Controls.Add(this.gbVerticalAlignment);
			this.Controls.Add(this.pictureBox1);
			this.Name = "DrawTextFormatControl";
			this.Size = new Size(536, 160);
			this.gbAlignment.ResumeLayout(false);
			this.gbVerticalAlignment.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>Gets or sets a value indicating whether the text is multi line.</summary>
		public bool Multiline
		{
			get
			{
				return this.cbMultiline.Checked;
			}
			set
			{
				this.cbMultiline.Checked = value;
			}
		}

		/// <summary>Gets or sets a value indicating the vertical alignment of the text.</summary>
		public StringAlignment LineAlignment
		{
			get
			{
				// Bottom maps to Far and Top to Near; if neither is checked the result is Center,
				// so Middle needs no test of its own.
				if (this.rbBottom.Checked)
					return StringAlignment.Far;
				if (this.rbTop.Checked)
					return StringAlignment.Near;
				return StringAlignment.Center;
			}
			set
			{
				// Radio buttons in one group box uncheck each other, so checking one is enough; a
				// value outside the three enum members falls to default and leaves the selection
				// unchanged.
				switch (value)
				{
					case StringAlignment.Center:
						this.rbMiddle.Checked = true;
						break;

					case StringAlignment.Far:
						this.rbBottom.Checked = true;
						break;

					case StringAlignment.Near:
						this.rbTop.Checked = true;
						break;

					default:
						break;
				}
			}
		}

		/// <summary>Gets or sets a value indicating the alignment of the text.</summary>
		public StringAlignment Alignment
		{
			get
			{
				// Right maps to Far and Left to Near, with Center as the fallback when neither is
				// checked.
				if (this.rbRight.Checked)
					return StringAlignment.Far;
				if (this.rbLeft.Checked)
					return StringAlignment.Near;
				return StringAlignment.Center;
			}
			set
			{
				switch (value)
				{
					case StringAlignment.Center:
						this.rbCenter.Checked = true;
						break;

					case StringAlignment.Far:
						this.rbRight.Checked = true;
						break;

					case StringAlignment.Near:
						this.rbLeft.Checked = true;
						break;

					default:
						break;
				}
			}
		}

		/// <summary>Occurs when the edit form is closed with an ok.</summary>
		public event EventHandler OkClicked
		{
			// Synchronized locks the instance while the handler list changes, so two threads
			// subscribing at once do not lose a handler.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.okClicked += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.okClicked -= value;
			}
		}

		/// <summary>Occurs when the edit form is closed with cancel.</summary>
		public event EventHandler CancelClicked
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.cancelClicked += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.cancelClicked -= value;
			}
		}

		/// <summary>
		/// DrawString at a point with a StringFormat places the text relative to that point: Near
		/// starts the text there, Far ends it there and Center centres it. With a client area of
		/// 350 by 94 the anchor is (175, 47), and Right with Bottom puts the text above and to the
		/// left of it.
		/// </summary>
		private void pictureBox1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			using (StringFormat st = new StringFormat())
			{
				st.Alignment = this.Alignment;
				st.LineAlignment = this.LineAlignment;
				e.Graphics.DrawString(this.textValue, this.pictureBox1.Font, Brushes.White, this.pictureBox1.ClientSize.Width / 2, this.pictureBox1.ClientSize.Height / 2, st);
			}

			// Two 20-pixel yellow strokes cross at the same anchor, marking the point that the
			// alignment is measured from.
			e.Graphics.DrawLine(Pens.Yellow, this.pictureBox1.ClientSize.Width / 2, this.pictureBox1.ClientSize.Height / 2 - 10, this.pictureBox1.ClientSize.Width / 2, this.pictureBox1.ClientSize.Height / 2 + 10);
			e.Graphics.DrawLine(Pens.Yellow, this.pictureBox1.ClientSize.Width / 2 - 10, this.pictureBox1.ClientSize.Height / 2, this.pictureBox1.ClientSize.Width / 2 + 10, this.pictureBox1.ClientSize.Height / 2);
		}

		/// <summary>
		/// Shared by all six radio buttons; one change of selection can fire it for both the old
		/// and the new button, and each call only requests a repaint.
		/// </summary>
		private void rbBottom_CheckedChanged(object sender, EventArgs e)
		{
			this.pictureBox1.Invalidate();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// The delegate field is null when nobody has subscribed, so the event is raised only
			// if it has handlers.
			if (this.okClicked != null)
				this.okClicked(this, e);
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			if (this.cancelClicked != null)
				this.cancelClicked(this, e);
		}
	}
}
