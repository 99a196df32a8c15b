/*
 * Declares the callback signature for deleted nodes: sender plus
 * StructureDocumentNodesDeletedArgs.
 */
namespace MELMEREN.Windows.Forms
{
	public delegate void StructureDocumentNodesDeletedHandler(object sender, StructureDocumentNodesDeletedArgs e);
}
