/*
 * Declares the callback signature for nodes being deleted: sender plus
 * StructureDocumentNodesDeletingArgs.
 */
namespace MELMEREN.Windows.Forms
{
	public delegate void StructureDocumentNodesDeletingHandler(object sender, StructureDocumentNodesDeletingArgs e);
}
