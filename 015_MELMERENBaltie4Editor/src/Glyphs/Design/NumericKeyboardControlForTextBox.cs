/*
 * Applies numeric keypad presses to a TextBoxEditorWithNumericKeyboard by editing its Text around
 * the caret and selection, then placing the caret after the change. A selection is first deleted
 * through FlushBackspace, so typing replaces it. The texts "∞" and "-∞" count as placeholders: a
 * digit overwrites them and a decimal point turns them into "0." or "-0.".
 */
namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
  using System.Windows.Forms;

  public class NumericKeyboardControlForTextBox : NumericKeyboardControl
  {
    /// <summary>
    /// The editor whose Text, selection and caret every Flush method reads and rewrites.
    /// </summary>
    protected TextBoxEditorWithNumericKeyboard TextBoxEditor;

    public NumericKeyboardControlForTextBox(TextBoxEditorWithNumericKeyboard editor)
    {
      this.TextBoxEditor = editor;
    }

    /// <summary>
    /// With a selection, the selected text is removed and the caret stays at its start: "12345",
    /// start 1, length 2 gives "145" with the caret at 1. Without one, the character before the
    /// caret goes: "123" with the caret at 2 gives "13" and caret 1; at caret 0 nothing changes.
    /// </summary>
    public override void FlushBackspace()
    {
      int s = this.TextBoxEditor.SelectionStart;
      if (this.TextBoxEditor.SelectionLength > 0)
      {
        s = this.TextBoxEditor.SelectionStart;
        if (s < 0)
        {
          s = 0;
        }
        this.TextBoxEditor.Text = this.TextBoxEditor.Text.Substring(
                        0, this.TextBoxEditor.SelectionStart) +
                        this.TextBoxEditor.Text.Substring(
                              this.TextBoxEditor.SelectionStart +
                        this.TextBoxEditor.SelectionLength);
        this.TextBoxEditor.textBox.DeselectAll();
      }
      else if (this.TextBoxEditor.Text.Length > 0)
      {
        this.TextBoxEditor.Text = (this.TextBoxEditor.SelectionStart > 1 ?
                        this.TextBoxEditor.Text.Substring(0, this.TextBoxEditor.SelectionStart - 1) :
                        "") +
                        this.TextBoxEditor.Text.Substring(this.TextBoxEditor.SelectionStart);
        if (s > 0)
        {
          s--;
        }
      }
      // Setting Text may move the caret, so the computed position is restored last.
      this.TextBoxEditor.SelectionStart = s;
    }

    /// <summary>
    /// Insert '.' to the Text and present an adjustment on that.
    /// </summary>
    public override void FlushFraction()
    {
      // An empty or infinite value has no digits to extend, so "0." is written and the caret goes
      // after the point.
      if (this.TextBoxEditor.Text == "∞" ||
        this.TextBoxEditor.Text.Length == 0)
      {
        this.TextBoxEditor.Text = "0.";
        this.TextBoxEditor.SelectionStart = 2;
      }
      else if (this.TextBoxEditor.Text == "-∞" ||
        this.TextBoxEditor.Text == "-")
      {
        this.TextBoxEditor.Text = "-0.";
        this.TextBoxEditor.SelectionStart = 3;
      }
      else
      {
        FlushNumber(".");
      }
    }

    /// <summary>
    /// Insert a number to the Text and present an adjustment on that.
    /// </summary>
    public override void FlushNumber(string number)
    {
      // s is taken before any deletion; a selection's start stays the same after FlushBackspace,
      // so it is still the insertion point.
      int s = this.TextBoxEditor.SelectionStart;
      if (this.TextBoxEditor.Text == "∞" ||
          this.TextBoxEditor.Text == "-∞")
      {
        // The infinity placeholder is replaced whole: pressing 7 on "∞" gives "7" with the caret
        // at 1.
        this.TextBoxEditor.Text = number;
        s = 0;
      }
      else
      {
        if (this.TextBoxEditor.SelectionLength > 0)
        {
          FlushBackspace();
        }
        this.TextBoxEditor.Text = this.TextBoxEditor.Text.Substring(
          0, this.TextBoxEditor.SelectionStart) + number +
          this.TextBoxEditor.Text.Substring(
          this.TextBoxEditor.SelectionStart);
      }
      // The caret lands right after the inserted text: "12" with the caret at 1, inserting "5",
      // gives "152" and caret 2.
      this.TextBoxEditor.SelectionStart = s + number.Length;
    }

    /// <summary>
    /// Insert '-' to the Text's selection start and adjust.
    /// </summary>
    public override void FlushMinus()
    {
      base.FlushMinus();
      // After the base class applies the sign, the caret is moved to the end of the text.
      this.TextBoxEditor.SelectionStart = this.TextBoxEditor.Text.Length;
    }

    /// <summary>
    /// Insert '+' to the Text's selection start and adjust.
    /// </summary>
    public override void FlushPlus()
    {
      base.FlushPlus();
      this.TextBoxEditor.SelectionStart = this.TextBoxEditor.Text.Length;
    }
  }
}
