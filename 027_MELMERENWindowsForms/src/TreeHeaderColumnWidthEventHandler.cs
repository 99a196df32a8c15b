/*
 * Declares the callback signature for column width events: sender plus
 * TreeHeaderColumnWidthEventArgs.
 */
using MELMEREN.Windows.Forms.TreeManagement;

namespace MELMEREN.Windows.Forms
{
	public delegate void TreeHeaderColumnWidthEventHandler(object sender, TreeHeaderColumnWidthEventArgs ea);
}
