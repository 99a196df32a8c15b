/*
 * Handler type for IText's Changing event, which receives TextChangingEventArgs.
 */
namespace MELMEREN.TextDocument {
	public delegate void TextChangingEventHandler(object sender, TextChangingEventArgs e);
}
