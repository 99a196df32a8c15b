/*
 * Declares the callback signature for conformable column width events: sender plus
 * TreeHeaderColumnWidthConformableEventArgs.
 */
using MELMEREN.Windows.Forms.TreeManagement;

namespace MELMEREN.Windows.Forms
{
	public delegate void TreeHeaderColumnWidthConformableEventHandler(object sender, TreeHeaderColumnWidthConformableEventArgs ea);
}
