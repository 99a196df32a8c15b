using System.Windows.Forms;
using System.Drawing;
using MELMEREN.Win32;

namespace MELMEREN.Windows.Forms {
	/// <summary>
	/// Exposes the scroll state needed for wheel-driven automatic scrolling.
	/// </summary>
	public interface IMouseWheelEnhancedScrollingControl {
		bool AutoScroll {
			get ;
		}
		Size AutoScrollPage {
			get ;
		}
		Size AutoScrollMaximum {
			get ;
		}
		Point InternalGetAutoScrollPosition();
		/// <summary>
		/// Sets the scroll position; the meaning of the two flags is left to the implementation.
		/// </summary>
		void InternalSetAutoScrollPosition(Point point, bool canChangeNewValue, bool force);
	}
	public delegate void AutoScrollEventHandler( object sender, AutoScrollEventArgs e );
	public delegate void AutoScrollConfirmationEventHandler( object sender, AutoScrollConfirmationEventArgs e );
}
