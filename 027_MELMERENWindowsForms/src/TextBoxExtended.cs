using System;
using System.Drawing;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// A text box that can size itself to its text. The formatting rectangle gives the margins
	/// kept around the text: left (X), top (Y), right (Width) and bottom (Height).
	/// </summary>
	public class TextBoxExtended : TextBox
	{
		private bool autoResize;
		private Rectangle formattingRectangle;

		public TextBoxExtended()
		{
		}

		/// <summary>
		/// When set, the box measures itself again each time its text changes.
		/// </summary>
		public bool AutoResize
		{
			get {return this.autoResize;}
			set {this.autoResize = value;}
		}

		public Rectangle FormattingRectangle
		{
			get {return this.formattingRectangle;}
			set {this.formattingRectangle = value;}
		}

		/// <summary>
		/// Sizes the client area to the text plus the margins of the formatting rectangle, then
		/// calls <see cref="OnMeasured"/>.
		/// </summary>
		public void MeasureTextBox()
		{
			Size textSize = TextRenderer.MeasureText(this.Text, this.Font);
			textSize.Height = Math.Max(textSize.Height, this.Font.Height);

			Rectangle r = this.formattingRectangle;
			this.ClientSize = new Size(textSize.Width + r.X + r.Width, textSize.Height + r.Y + r.Height);

			this.OnMeasured();
		}

		protected virtual void OnMeasured()
		{
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);

			if (this.autoResize)
			{
				this.MeasureTextBox();
			}
		}
	}
}
