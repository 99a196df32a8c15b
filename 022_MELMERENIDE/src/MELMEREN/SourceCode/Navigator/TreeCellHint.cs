/*
 * Shows a fixed hint string in dark gray, in an italic monospace font at the tree control's font
 * size, without word wrap; moving the mouse over it with the left button held selects its row.
 */
using MELMEREN.Windows.Forms;
using System.Drawing;
using System.Windows.Forms;

namespace MELMEREN.SourceCode.Navigator
{
    public class TreeCellHint: TreeCellText
    {
        private string hintText;

        public TreeCellHint(string hintText)
        {
            this.hintText = hintText;
            base.WordWrap = false;
        }

        protected override Font GetFont()
        {
            TreeControl treeControl = Item.TreeControl;
            // Only the size is taken from the control font, and the base class caches the result
            // until OnControlFontChanged clears it.
            return treeControl.Fonts[FontFamily.GenericMonospace, treeControl.Font.SizeInPoints, FontStyle.Italic];
        }

        protected override string CurrentText
        {
            get
            {
                return hintText;
            }
        }

        protected override Color TextColor
        {
            get
            {
                return Color.DarkGray;
            }
        }
        protected internal override void OnMouseMove(MouseEventArgs e, int cellX, int cellY)
        {
            base.OnMouseMove(e, cellX, cellY);
            if (e.Button == MouseButtons.Left)
                Item.TreeControl.SelectedItem = Item;
        }
    }
}
