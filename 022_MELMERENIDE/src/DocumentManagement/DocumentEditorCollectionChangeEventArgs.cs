/*
 * Event data that carries one IDocumentEditor, fixed at construction; null is rejected with
 * ArgumentNullException, so handlers reading DocumentEditor never receive null.
 */
using System;

namespace MELMEREN.IDE.DocumentManagement
{
    public class DocumentEditorCollectionChangeEventArgs : EventArgs
    {
        private readonly IDocumentEditor documentEditor;

        public DocumentEditorCollectionChangeEventArgs(IDocumentEditor documentEditor)
        {
            if (documentEditor == null) throw new ArgumentNullException("documentEditor");
            this.documentEditor = documentEditor;
        }
        public IDocumentEditor DocumentEditor
        {
            get
            {
                return documentEditor;
            }
        }
    }
}
