/*
 * A TextBox that swallows typed characters listed by Path.GetInvalidPathChars, while letting
 * control characters such as Backspace and Ctrl shortcuts through.
 */
namespace MELMEREN.Windows.Forms
{
    #region using

    using System.IO;
    using System.Windows.Forms;

    #endregion

    public class PathTextBox : TextBox
    {
        public PathTextBox()
        {
        }

        private bool IsValidChar(char ch)
        {
            // Linear scan of the platform's invalid-path set on each keystroke.
            foreach (char invalidCh in Path.GetInvalidPathChars())
            {
                if (ch == invalidCh)
                {
                    return false;
                }
            }
            return true;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            // A KeyPress handler that already handled the key wins.
            if (e.Handled)
            {
                return;
            }

            if (!char.IsControl(e.KeyChar) && !this.IsValidChar(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
