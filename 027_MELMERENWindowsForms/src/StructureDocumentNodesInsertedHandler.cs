/*
 * Declares the callback signature for inserted nodes: sender plus
 * StructureDocumentNodesInsertedArgs.
 */
namespace MELMEREN.Windows.Forms
{
	public delegate void StructureDocumentNodesInsertedHandler(object sender, StructureDocumentNodesInsertedArgs e);
}
