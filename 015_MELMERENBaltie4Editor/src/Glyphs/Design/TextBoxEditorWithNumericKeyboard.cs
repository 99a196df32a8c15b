/*
 * Edits a glyph's value in a text box with an on-screen numeric keyboard shown below it, and keeps
 * the typed text and the keyboard's editing value in step both ways. The constructor builds the
 * keyboard and fixes the control's height. InitializeTextEditor binds a fresh keyboard value to
 * the current text, then places and sizes both parts from the glyph's width and the editor zoom.
 * Each text change removes a stray infinity sign, resizes, and pushes the text to the keyboard. OK
 * ends the glyph's edit with false and Cancel with true.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using MELMEREN.SourceCode.UserData;
using MELMEREN.SourceCode;
using System.ComponentModel;
using MELMEREN.Baltie4.Editor.Glyphs;
using MELMEREN.Baltie4.Editor;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
    public class TextBoxEditorWithNumericKeyboard : TextBoxEditor
    {
        NumericKeyboardControlForTextBox numericKeyboardControl;
        /// <summary>
        /// Text box height plus keyboard height plus a 3 pixel gap, computed once at construction
        /// and reused by every later resize, so the control's height never changes afterwards.
        /// </summary>
        int initHeight = 0;
        /// <summary>
        /// Shared by all instances and overwritten with the keyboard width each time one is
        /// constructed.
        /// </summary>
        internal static int MinWidth;

        public TextBoxEditorWithNumericKeyboard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The text box is undocked and starts at zero width; its real width comes from the glyph
        /// once editing starts.
        /// </summary>
        private void InitializeComponent()
        {
            this.numericKeyboardControl = new NumericKeyboardControlForTextBox(this);
            this.numericKeyboardControl.EditingValue = new StringValue(null, this.Text);
            this.numericKeyboardControl.EnableInfinity = true;
            this.numericKeyboardControl.EnablePlusMinus = true;
            this.numericKeyboardControl.EnableFraction = true;
            this.numericKeyboardControl.EnableZero = true;
            this.numericKeyboardControl.Digits = int.MaxValue;
            this.numericKeyboardControl.AllowEmpty = true;
            this.numericKeyboardControl.Size = new System.Drawing.Size(198, 141);
            this.numericKeyboardControl.BackColor = Color.FromArgb(255, 150, 0);
            this.numericKeyboardControl.OkClicked += new EventHandler(numericKeyboardControl_OkClicked);
            this.numericKeyboardControl.CancelClicked += new EventHandler(numericKeyboardControl_CancelClicked);
            this.textBox.TextChanged += new EventHandler(textBox_TextChanged);

            this.textBox.Dock = DockStyle.None;
            this.textBox.Location = new Point(0, 0);
            this.textBox.Size = new Size(0, textBox.Height);

            this.Controls.Add(numericKeyboardControl);
            this.numericKeyboardControl.Show();
            this.numericKeyboardControl.BringToFront();
            this.initHeight = this.textBox.Height + this.numericKeyboardControl.Height + 3;
            this.Size = new System.Drawing.Size(this.numericKeyboardControl.Width, this.initHeight);
            MinWidth = numericKeyboardControl.Width;
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // The IsDisposed check keeps the keyboard from being disposed a second time.
            if (disposing && (numericKeyboardControl != null) && !numericKeyboardControl.IsDisposed)
            {
                numericKeyboardControl.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Control Specific

        /// <summary>
        /// Left empty, so no background is drawn behind the text box and keyboard.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Color.Transparent);
            this.numericKeyboardControl.Invalidate();
            // Only the glyph-wide strip of the text box is repainted, e.g. a glyph 3 cells wide on
            // a 20 pixel grid gives ceil(2 * 20) - 8 = 32 pixels.
            int width = (int)Math.Ceiling((EditingGlyph.Width - 1.0d) * EditingGlyph.editor.EditorGridWidth) - 8;
            this.textBox.Invalidate(new Rectangle(0, 0, width, this.textBox.Height));
        }

        protected override void InitializeTextEditor()
        {
            base.InitializeTextEditor();

            // numeric keyboard positioning
            this.numericKeyboardControl.EditingValue = new StringValue(null, this.Text);
            // Keyboard changes reach the text only through this subscription, so the value created
            // in the constructor never writes back.
            this.numericKeyboardControl.EditingValue.Changed += new ChangeEventHandler(numericKeyboardEditingValueChanged);
            // The keyboard sits 20 pixels down scaled by zoom, e.g. zoom 1.5 puts it at y = 30.
            this.numericKeyboardControl.Location = new Point(0, (int)Math.Ceiling(20.0f * this.EditingGlyph.Editor.Zoom));

            // how long texboxedior should be
            int width = (int)Math.Ceiling((EditingGlyph.Width - 1.0d) * EditingGlyph.editor.EditorGridWidth) - 5;
            // The control is as wide as the larger of the glyph width and the keyboard width, so
            // the keyboard is never cut off; TextChanged later recomputes the width with 8 instead
            // of 5.
            this.Size = new Size((width > this.numericKeyboardControl.Width) ? width : this.numericKeyboardControl.Width, this.initHeight);

            // textbox width
            this.textBox.Size = new Size(width, this.textBox.Size.Height);

            // dirty trick, because the control cannot clip itself
            GraphicsPath p = new GraphicsPath();
            // The two rectangles become separate figures of one path, and the region built from it
            // limits painting and mouse input to just the text box and keyboard.
            p.AddRectangle(new Rectangle(this.numericKeyboardControl.Location, this.numericKeyboardControl.Size));
            p.CloseFigure();
            p.StartFigure();
            p.AddRectangle(this.textBox.Bounds);
            p.CloseFigure();
            this.Region = new Region(p);
        }

        /// <summary>
        /// Colour is forwarded to the text box because the control paints no background of its own.
        /// </summary>
        public override Color BackColor
        {
            get
            {
                return this.textBox.BackColor;
            }
            set
            {
                this.textBox.BackColor = value;
            }
        }
        #endregion

        #region Event Handlers

        private void numericKeyboardControl_OkClicked(object sender, EventArgs e)
        {
            if (EditingGlyph != null)
            {
                EditingGlyph.EndEdit(false);
            }
        }

        private void numericKeyboardControl_CancelClicked(object sender, EventArgs e)
        {
            if (EditingGlyph != null)
            {
                // Our editing glyph can be null, when user clicks RMB, 
                // engine will dispose the glyph and our editor instance
                // and then serve OnDeselect, we cant handle it very good :/
                EditingGlyph.EndEdit(true);
            }
        }

        // EditingGlyph can be null when the editor
        // tries to resize itself.
        
        // Problem is that in this TextChanged method we must resize this.Size 
        // too, in case that its numericKeyboardControl is wider than EditingGlyph is
        private void textBox_TextChanged(object sender, EventArgs e)
        {
            // Hack: Sanitize the string to protect the infinity symbol mistake
            int indexOfInf, lengthToRemove;
            if (this.Text != null)
            {
                // Only exactly "∞" or "-∞" may hold the sign; otherwise the first "∞" is removed,
                // along with the character before it when "-∞" appears, e.g. "5∞" becomes "5" and
                // "-∞3" becomes "3".
                if ((indexOfInf = this.Text.IndexOf("∞")) != -1 && Text != "-∞" && Text != "∞")
                {
                    lengthToRemove = 1;
                    if (Text.IndexOf("-∞") != -1)
                    {
                        indexOfInf--;
                        lengthToRemove++;
                        if (indexOfInf < 0)
                        {
                            // Clamped so Remove never gets a negative start index.
                            indexOfInf = 0;
                        }
                    }
                    this.Text = this.Text.Remove(indexOfInf, lengthToRemove);
                    // Moves the caret to the end after the text was shortened.
                    this.SelectionStart = Text.Length;
                }
            }

            // Fallback width while no glyph is being edited.
            int width = 32;
            if (EditingGlyph != null)
            {
                width = (int)Math.Ceiling((EditingGlyph.Width - 1.0d) * EditingGlyph.editor.EditorGridWidth) - 8;
            }

            // Same sizing and clipping as InitializeTextEditor, redone because the width must
            // follow the glyph on every change.
            this.Size = new Size((width > this.numericKeyboardControl.Width) ? width : this.numericKeyboardControl.Width, this.initHeight);
            this.textBox.Size = new Size(width, this.textBox.Size.Height);

            // dirty trick, because the control cannot clip itself
            GraphicsPath p = new GraphicsPath();
            p.AddRectangle(new Rectangle(this.numericKeyboardControl.Location, this.numericKeyboardControl.Size));
            p.CloseFigure();
            p.StartFigure();
            p.AddRectangle(this.textBox.Bounds);
            p.CloseFigure();
            this.Region = new Region(p);

            // only if non-null numericKeyboard
            if (numericKeyboardControl != null)
            {
                // Nothing is pushed when the keyboard holds no value.
                if (numericKeyboardControl.EditingValue == null)
                {
                    return;
                }
                // Copies the text into the keyboard value, whose Changed event runs
                // numericKeyboardEditingValueChanged.
                numericKeyboardControl.EditingValue.Value = this.Text;
            }
        }

        private void numericKeyboardEditingValueChanged(object sender,
                                                                ChangeEventArgs e)
        {
            // Copies the keyboard's value back into the text box.
            if (numericKeyboardControl != null && numericKeyboardControl.EditingValue != null)
            {
                this.Text = numericKeyboardControl.EditingValue.Value;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// This and the properties below read and write the keyboard's own settings, so they only
        /// change which keys it offers and its limits.
        /// </summary>
        public bool EnableInfinity
        {
            get { return this.numericKeyboardControl.EnableInfinity; }
            set { this.numericKeyboardControl.EnableInfinity = value; }
        }

        public int Digits
        {
            get { return this.numericKeyboardControl.Digits; }
            set { this.numericKeyboardControl.Digits = value; }
        }

        public bool EnablePlusMinus
        {
            get { return this.numericKeyboardControl.EnablePlusMinus; }
            set { this.numericKeyboardControl.EnablePlusMinus = value; }
        }

        public bool EnableFraction
        {
            get { return this.numericKeyboardControl.EnableFraction; }
            set { this.numericKeyboardControl.EnableFraction = value; }
        }

        public bool EnableZero
        {
            get { return this.numericKeyboardControl.EnableZero; }
            set { this.numericKeyboardControl.EnableZero = value; }
        }

        public bool AllowEmpty
        {
            get { return this.numericKeyboardControl.AllowEmpty; }
            set { this.numericKeyboardControl.AllowEmpty = value; }
        }

        #endregion

        public override void ResetValue()
        {
            base.ResetValue();
            // Clears the keyboard too, so it does not keep the previous value.
            this.numericKeyboardControl.ResetValue();
        }

        public override void EditValue(Glyph value)
        {
            base.EditValue(value);
        }

        public override void Close()
        {
            base.Close();
        }
    }
}
