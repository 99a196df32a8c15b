/*
 * Displays an animation index, time and duration, each as a caption label on the left paired with
 * a right-aligned value label. Callers read and write the value text through three string
 * properties. Caption text is loaded from the localization manager whenever the localization
 * changes.
 */
namespace MELMEREN.ModelEditor
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Provides the user control for handling animation info.
	/// </summary>
	public class AnimationInfoControl : MELMEREN.Windows.Forms.UserControl
	{
		/// <summary>
		/// Stays null because InitializeComponent never assigns it, so Dispose skips the components
		/// branch.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label lblAnimationTime;
		private System.Windows.Forms.Label lblAnimationDuration;
		private System.Windows.Forms.Label lblAnimationIndex;
		/// <summary>
		/// Value labels are anchored top-right at x 185, so they follow the control's right edge
		/// when it is resized.
		/// </summary>
		private System.Windows.Forms.Label lblAnimationTimeValue;
		private System.Windows.Forms.Label lblAnimationDurationValue;
		private System.Windows.Forms.Label lblAnimationIndexValue;

		/// <summary>
		/// Initializes an instance of thist class.
		/// </summary>
		public AnimationInfoControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Handles changes to the current localization.
		/// </summary>
		/// <param name="e">An EventArgs object that contains the event data.</param>
		protected internal override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged(e);

			// Only the caption labels are localized, so the current values survive a language
			// switch.
			lblAnimationDuration.Text = MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.ModelEditor.AnimationInfoControl.lblAnimationDuration.Text");
			lblAnimationIndex.Text = MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.ModelEditor.AnimationInfoControl.lblAnimationIndex.Text");
			lblAnimationTime.Text = MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.ModelEditor.AnimationInfoControl.lblAnimationTime.Text");
		}

		/// <summary>
		/// Gets or sets the animation time string.
		/// </summary>
		public string AnimationTime
		{
			get
			{
				return lblAnimationTimeValue.Text;
			}

			set
			{
				// The string is shown exactly as given, with no formatting or validation.
				lblAnimationTimeValue.Text = value;
			}
		}

		/// <summary>
		/// Gets or sets the duration time string.
		/// </summary>
		public string AnimationDuration
		{
			get
			{
				return lblAnimationDurationValue.Text;
			}

			set
			{
				lblAnimationDurationValue.Text = value;
			}
		}

		/// <summary>
		/// Gets or sets the animation index string;
		/// </summary>
		public string AnimationIndex
		{
			get
			{
				return lblAnimationIndexValue.Text;
			}

			set
			{
				lblAnimationIndexValue.Text = value;
			}
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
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

		#region Designer Generated Code

		/// <summary>
		/// Rows are 18 pixels apart inside a 261 by 58 control: index at y 0, time at 18 and
		/// duration at 36.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblAnimationTime = new System.Windows.Forms.Label();
			this.lblAnimationDuration = new System.Windows.Forms.Label();
			this.lblAnimationIndex = new System.Windows.Forms.Label();
			this.lblAnimationTimeValue = new System.Windows.Forms.Label();
			this.lblAnimationDurationValue = new System.Windows.Forms.Label();
			this.lblAnimationIndexValue = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//
			// lblAnimationTime
			//
			this.lblAnimationTime.Location = new System.Drawing.Point(3, 18);
			this.lblAnimationTime.Name = "lblAnimationTime";
			this.lblAnimationTime.Size = new System.Drawing.Size(135, 18);
			this.lblAnimationTime.TabIndex = 0;
			this.lblAnimationTime.Text = "label1";
			this.lblAnimationTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// lblAnimationDuration
			//
			this.lblAnimationDuration.Location = new System.Drawing.Point(3, 36);
			this.lblAnimationDuration.Name = "lblAnimationDuration";
			this.lblAnimationDuration.Size = new System.Drawing.Size(135, 18);
			this.lblAnimationDuration.TabIndex = 1;
			this.lblAnimationDuration.Text = "label2";
			this.lblAnimationDuration.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// lblAnimationIndex
			//
			this.lblAnimationIndex.Location = new System.Drawing.Point(3, 0);
			this.lblAnimationIndex.Name = "lblAnimationIndex";
			this.lblAnimationIndex.Size = new System.Drawing.Size(163, 18);
			this.lblAnimationIndex.TabIndex = 2;
			this.lblAnimationIndex.Text = "label3";
			this.lblAnimationIndex.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// lblAnimationTimeValue
			//
			this.lblAnimationTimeValue.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.lblAnimationTimeValue.Location = new System.Drawing.Point(185, 18);
			this.lblAnimationTimeValue.Name = "lblAnimationTimeValue";
			this.lblAnimationTimeValue.Size = new System.Drawing.Size(76, 18);
			this.lblAnimationTimeValue.TabIndex = 3;
			this.lblAnimationTimeValue.Text = "label4";
			this.lblAnimationTimeValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			//
			// lblAnimationDurationValue
			//
			this.lblAnimationDurationValue.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.lblAnimationDurationValue.Location = new System.Drawing.Point(185, 36);
			this.lblAnimationDurationValue.Name = "lblAnimationDurationValue";
			this.lblAnimationDurationValue.Size = new System.Drawing.Size(76, 18);
			this.lblAnimationDurationValue.TabIndex = 4;
			this.lblAnimationDurationValue.Text = "label5";
			this.lblAnimationDurationValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			//
			// lblAnimationIndexValue
			//
			this.lblAnimationIndexValue.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.lblAnimationIndexValue.Location = new System.Drawing.Point(185, 0);
			this.lblAnimationIndexValue.Name = "lblAnimationIndexValue";
			this.lblAnimationIndexValue.Size = new System.Drawing.Size(76, 18);
			this.lblAnimationIndexValue.TabIndex = 5;
			this.lblAnimationIndexValue.Text = "label6";
			this.lblAnimationIndexValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			//
			// AnimationInfoControl
			//
			this.Controls.Add(this.lblAnimationIndexValue);
			this.Controls.Add(this.lblAnimationDurationValue);
			this.Controls.Add(this.lblAnimationTimeValue);
			this.Controls.Add(this.lblAnimationIndex);
			this.Controls.Add(this.lblAnimationDuration);
			this.Controls.Add(this.lblAnimationTime);
			this.Name = "AnimationInfoControl";
			this.Size = new System.Drawing.Size(261, 58);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
