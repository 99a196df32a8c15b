/*
 * Handler type for the caret's CoordinatesChanging and CoordinatesChanged events.
 */
namespace MELMEREN.TextDocument {
    public delegate void TextCaretCoordinatesEventHandler(object sender, TextCaretCoordinatesEventArgs e);
}
