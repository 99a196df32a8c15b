/*
 * Handler type for a marker set's Moved event, which receives MarkerMoveEventArgs.
 */
namespace MELMEREN.TextDocument {
	public delegate void MarkerMoveEventHandler(object sender, MarkerMoveEventArgs e);
}
