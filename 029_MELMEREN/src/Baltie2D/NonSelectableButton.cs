/*
 * A Windows Forms button that cannot receive focus when clicked or tabbed to.
 */
using System.Windows.Forms;

namespace MELMEREN.Baltie2D
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    class NonSelectableButton : Button
    {
        public NonSelectableButton()
        {
            // Clearing Selectable keeps keyboard focus on whichever control held it before.
            this.SetStyle(ControlStyles.Selectable, false);
        }
    }
}
