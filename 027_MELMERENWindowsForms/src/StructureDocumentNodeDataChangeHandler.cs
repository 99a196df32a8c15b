/*
 * Declares the callback signature for node data changes: sender plus
 * StructureDocumentNodeDataChangeArgs.
 */
namespace MELMEREN.Windows.Forms
{
	public delegate void StructureDocumentNodeDataChangeHandler(object sender,
	                                                        StructureDocumentNodeDataChangeArgs e);
}
