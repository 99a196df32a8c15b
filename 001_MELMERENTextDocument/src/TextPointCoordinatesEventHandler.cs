/*
 * Handler type for a text point's CoordinatesChanging and CoordinatesChanged events.
 */
namespace MELMEREN.TextDocument {
	public delegate void TextPointCoordinatesEventHandler(object sender, TextPointCoordinatesEventArgs e);
}
