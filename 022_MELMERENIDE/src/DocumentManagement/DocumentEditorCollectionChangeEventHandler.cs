/*
 * Signature of the Added and Removed events of IDocumentEditorCollection.
 */
namespace MELMEREN.IDE.DocumentManagement
{
	public delegate void DocumentEditorCollectionChangeEventHandler(object sender, DocumentEditorCollectionChangeEventArgs e);
}
