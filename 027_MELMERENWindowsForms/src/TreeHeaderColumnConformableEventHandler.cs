/*
 * Declares the callback signature for conformable header column events: sender plus
 * TreeHeaderColumnConformableEventArgs.
 */
using MELMEREN.Windows.Forms.TreeManagement;

namespace MELMEREN.Windows.Forms
{
	public delegate void TreeHeaderColumnConformableEventHandler(object sender, TreeHeaderColumnConformableEventArgs ea);
}
