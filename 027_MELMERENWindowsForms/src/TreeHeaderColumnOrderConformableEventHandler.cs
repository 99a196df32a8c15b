/*
 * Declares the callback signature for conformable column order events: sender plus
 * TreeHeaderColumnOrderConformableEventArgs.
 */
using MELMEREN.Windows.Forms.TreeManagement;

namespace MELMEREN.Windows.Forms
{
	public delegate void TreeHeaderColumnOrderConformableEventHandler(object sender, TreeHeaderColumnOrderConformableEventArgs ea);
}
