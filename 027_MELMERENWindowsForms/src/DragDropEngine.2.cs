using System.Windows.Forms;
using MELMEREN.XUtility;

namespace MELMEREN.Windows.Forms {
	/// <summary>
	/// Event-style variant of the drag-drop finish notification.
	/// </summary>
	public delegate void DragDropFinishedHandler(object sender, DragDropFinishedArgs e);
}
