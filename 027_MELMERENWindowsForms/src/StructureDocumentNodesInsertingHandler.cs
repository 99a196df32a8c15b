/*
 * Declares the callback signature for nodes being inserted: sender plus
 * StructureDocumentNodesInsertingArgs.
 */
namespace MELMEREN.Windows.Forms
{
	public delegate void StructureDocumentNodesInsertingHandler(object sender, StructureDocumentNodesInsertingArgs e);
}
