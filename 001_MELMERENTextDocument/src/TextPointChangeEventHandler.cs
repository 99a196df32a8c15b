/*
 * Handler type for a text point's InformationChanged event.
 */
namespace MELMEREN.TextDocument {
	public delegate void TextPointChangeEventHandler(object sender, TextPointChangeEventArgs e);
}
