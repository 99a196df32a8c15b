/*
 * Declares the callback signature for selection changes: sender plus
 * StructureDocumentSelectionChangeArgs.
 */
namespace MELMEREN.Windows.Forms
{
	public delegate void StructureDocumentSelectionChangeHandler(object sender, StructureDocumentSelectionChangeArgs e);
}
