/*
 * Handler type for replacement events: IText's PriorityChanged and Changed, and FoldedChanged.
 */
namespace MELMEREN.TextDocument {
	public delegate void TextReplaceEventHandler(object sender, TextReplaceEventArgs e);
}
