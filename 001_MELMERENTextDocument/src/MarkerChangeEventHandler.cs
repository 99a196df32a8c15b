/*
 * Handler type for marker add, remove, repaint and auto-remove events.
 */
namespace MELMEREN.TextDocument {
	public delegate void MarkerChangeEventHandler(object sender, MarkerChangeEventArgs e);
}
