/*
 * Declares the callback signature for structure document node changes: sender plus
 * StructureDocumentNodeChangeArgs.
 */
namespace MELMEREN.Windows.Forms
{
	public delegate void StructureDocumentNodeChangeHandler(object sender,
	                                                    StructureDocumentNodeChangeArgs e);
}
