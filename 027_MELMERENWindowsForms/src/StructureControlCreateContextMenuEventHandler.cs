/*
 * Declares the callback signature for structure control context-menu creation: sender plus
 * StructureControlCreateContextMenuEventArgs.
 */
namespace MELMEREN.Windows.Forms
{
	public delegate void StructureControlCreateContextMenuEventHandler(object sender,
		StructureControlCreateContextMenuEventArgs e);
}
