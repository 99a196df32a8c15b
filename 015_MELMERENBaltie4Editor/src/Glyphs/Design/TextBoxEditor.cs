using System;
using System.Drawing;
using System.Windows.Forms;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	/// <summary>
	/// Inline editor of a text glyph's value in a plain text box. Keys and text changes go on to the
	/// glyph, which ends the edit on Return and Escape.
	/// </summary>
	public class TextBoxEditor : TextBaseEditor
	{
		protected internal TextBox textBox;

		public TextBoxEditor() : base()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.textBox = new TextBox();
			this.SuspendLayout();
			// 
			// textBox
			// 
			this.textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox.Dock = DockStyle.Fill;
			this.textBox.Location = new System.Drawing.Point(0, 0);
			this.textBox.Name = "textBox";
			this.textBox.TabIndex = 0;
			this.textBox.KeyDown += new KeyEventHandler(textBox_KeyDown);
			this.textBox.KeyPress += new KeyPressEventHandler(textBox_KeyPress);
			this.textBox.KeyUp += new KeyEventHandler(textBox_KeyUp);
			this.textBox.TextChanged += new EventHandler(textBox_TextChanged);
			// 
			// TextBoxEditor
			// 
			this.Controls.Add(this.textBox);
			this.Name = "TextBoxEditor";
			this.Size = new System.Drawing.Size(200, this.textBox.Height);
			this.ResumeLayout(false);
		}

		#region Overlayable Plumbing
		public override Font EditFont
		{
			get { return textBox.Font; }
		}

		public override string Text
		{
			get { return textBox.Text; }
			set { textBox.Text = value; }
		}

		public override int SelectionLength
		{
			get { return textBox.SelectionLength; }
			set { textBox.SelectionLength = value; }
		}

		public override int SelectionStart
		{
			get { return textBox.SelectionStart; }
			set { textBox.SelectionStart = value; }
		}

		public override void Paste()
		{
			textBox.Paste();
		}

		/// <summary>
		/// Loads the glyph's value with the glyph's colours and font (scaled by the zoom, at least
		/// 3 points), all selected, and takes the focus.
		/// </summary>
		protected override void InitializeTextEditor()
		{
			textBox.BackColor = EditingGlyph.BackColor;
			textBox.ForeColor = EditingGlyph.ForeColor;
			if (EditingGlyph.Editor != null && EditingGlyph.Editor.Zoom != 1)
			{
				float size = EditingGlyph.Editor.Zoom * EditingTextGlyph.Font.Size;
				if (size < 3) size = 3;
				textBox.Font = XUtility.XFontUtility.CreateFont(EditingTextGlyph.Font.FontFamily, size, EditingTextGlyph.Font.Style);
			}
			else
			{
				textBox.Font = EditingTextGlyph.Font;
			}
			textBox.Text = EditingTextGlyph.GetEditingStringValue().Value;
			textBox.SelectAll();
			textBox.Focus();
		}

		/// <summary>
		/// The text box holds the value until the base class writes it to the glyph.
		/// </summary>
		protected override void FinalizeTextEditor()
		{
		}
		#endregion

		#region Forwarding to the glyph
		private void textBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (EditingTextGlyph != null)
				EditingTextGlyph.EditKeyDown(e);
		}

		private void textBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (EditingTextGlyph != null)
				EditingTextGlyph.EditKeyPress(e);
		}

		private void textBox_KeyUp(object sender, KeyEventArgs e)
		{
			if (EditingTextGlyph != null)
				EditingTextGlyph.EditKeyUp(e);
		}

		private void textBox_TextChanged(object sender, EventArgs e)
		{
			if (EditingTextGlyph != null)
				EditingTextGlyph.EditTextChanged();
		}
		#endregion
	}
}
