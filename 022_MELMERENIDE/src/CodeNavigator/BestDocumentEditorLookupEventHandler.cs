/*
 * Signature of handlers for the code navigator's BestDocumentEditorLookupFailed event.
 */
namespace MELMEREN.IDE.CodeNavigator
{
    public delegate void BestDocumentEditorLookupEventHandler(object sender, BestDocumentEditorLookupEventArgs e);
}
