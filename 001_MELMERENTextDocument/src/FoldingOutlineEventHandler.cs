/*
 * Handler type for folding outline events, registered through
 * IFoldingStrategy.AddOutlinerListener.
 */
namespace MELMEREN.TextDocument {
	public delegate void FoldingOutlineEventHandler(object sender, FoldingOutlineEventArgs e);
}
