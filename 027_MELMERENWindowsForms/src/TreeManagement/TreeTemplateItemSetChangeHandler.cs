/*
 * Declares the callback signature for tree template item set changes: sender plus
 * TreeTemplateItemSetChangeEventArgs.
 */
namespace MELMEREN.Windows.Forms.TreeManagement
{
	public delegate void TreeTemplateItemSetChangeEventHandler(object sender, TreeTemplateItemSetChangeEventArgs e);
}
