/*
 * Signature of the Added and Removed events of IDocumentCollection.
 */
namespace MELMEREN.IDE.DocumentManagement
{
	public delegate void DocumentCollectionChangeEventHandler(object sender, DocumentCollectionChangeEventArgs e);
}
