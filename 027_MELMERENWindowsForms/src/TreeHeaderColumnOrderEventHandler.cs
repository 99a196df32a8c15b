/*
 * Declares the callback signature for column order events: sender plus
 * TreeHeaderColumnOrderEventArgs.
 */
using MELMEREN.Windows.Forms.TreeManagement;

namespace MELMEREN.Windows.Forms
{
	public delegate void TreeHeaderColumnOrderEventHandler(object sender, TreeHeaderColumnOrderEventArgs ea);
}
