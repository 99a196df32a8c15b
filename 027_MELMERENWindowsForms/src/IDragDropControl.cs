using System.Windows.Forms;
using MELMEREN.XUtility;
using System.Drawing;

namespace MELMEREN.Windows.Forms {
	/// <summary>
	/// Interface for all components to implement to give a simple means of controlling dragging
	/// </summary>
	public interface IDragDropControl: IWin32Window {
		#region Interface Properties - OVERRIDE
		/// <summary>
		/// Engine that runs drag and drop for this control.
		/// </summary>
		DragDropEngine DragDropEngine {
			get ;
		}
		bool Focus();
		Cursor Cursor {
			get ;
			set ;
		}
		/// <summary>
		/// Area in which dropping and hit testing take place.
		/// </summary>
		Rectangle DragDropClientRectangle {
			get ;
		}
		bool AllowDrop {
			get ;
		}

		// needed for automatic scrolling
		Size Size {
			get ;
		}
		Point AutoScrollPosition {
			get ;
			set ;
		}
		Size AutoScrollPage {
			get ;
			set ;
		}
		Size AutoScrollMaximum {
			get ;
			set ;
		}
		#endregion
	}
}
