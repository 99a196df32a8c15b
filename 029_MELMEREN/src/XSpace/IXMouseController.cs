/*
 * Contract for handling Windows Forms mouse events; each handler returns a bool, and
 * LastMouseEventHandled exposes the handled state of the latest event.
 */
using SWF=System.Windows.Forms;

namespace MELMEREN.XSpace
{
	public interface IXMouseController
  {
    bool OnMouseDown(object sender, SWF.MouseEventArgs e);
    bool OnMouseUp(object sender, SWF.MouseEventArgs e);
    bool OnMouseMove(object sender, SWF.MouseEventArgs e);
    bool OnMouseWheel(object sender, SWF.MouseEventArgs e);
		bool LastMouseEventHandled {get;}
  }
}
