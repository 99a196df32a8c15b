/*
 * Handler type for massive-change notifications, which receive MassiveChangesEventArgs.
 */
namespace MELMEREN.TextDocument {
	public delegate void MassiveChangesEventHandler(object sender, MassiveChangesEventArgs e);
}
