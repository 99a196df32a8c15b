/*
 * Declares the callback signature for header column events: sender plus TreeHeaderColumnEventArgs.
 */
using MELMEREN.Windows.Forms.TreeManagement;

namespace MELMEREN.Windows.Forms
{
	public delegate void TreeHeaderColumnEventHandler(object sender, TreeHeaderColumnEventArgs ea);
}
