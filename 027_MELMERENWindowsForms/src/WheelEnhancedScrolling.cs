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
		/// Sets the scroll position; canChangeNewValue lets the changing handlers replace it, and force
		/// updates the scroll bars even when the position is unchanged.
		/// </summary>
		void InternalSetAutoScrollPosition(Point point, bool canChangeNewValue, bool force);
	}
	public delegate void AutoScrollEventHandler( object sender, AutoScrollEventArgs e );
	public delegate void AutoScrollConfirmationEventHandler( object sender, AutoScrollConfirmationEventArgs e );
}
