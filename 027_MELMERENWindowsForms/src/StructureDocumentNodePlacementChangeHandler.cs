/*
 * Declares the callback signature for node placement changes: sender plus
 * StructureDocumentNodePlacementChangeArgs.
 */
namespace MELMEREN.Windows.Forms
{
	public delegate void StructureDocumentNodePlacementChangeHandler(object sender,
	                                                             StructureDocumentNodePlacementChangeArgs e);
}
