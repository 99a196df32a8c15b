namespace MELMEREN.IDE.TextEditor
{
    using System;
    using System.IO;

    using MELMEREN.CSharpParser.CodeCompletion;
    using MELMEREN.IDE.DocumentManagement;
    using MELMEREN.SourceCode.Project;
    using MELMEREN.SourceCode.UserData;

    /// <summary>
    /// The document editor of a C# source file: the file's text is held in a TextCode, and a
    /// TextCodeEditor shows it through a TextEditorDocumentEditorSlot on its standard gutter bar.
    /// </summary>
    public class SourceFileDocumentEditor : TextCodeDocumentEditor
    {
        #region Construction

        /// <summary>
        /// Reads the file into a new document of a project item that names the file, and adds the
        /// editor to the document's editors.
        /// </summary>
        public static SourceFileDocumentEditor Open(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            // The file is the text of the root namespace of the one item of a project of its own,
            // so code completion finds above it the project's references, mscorlib among them.
            Project project = new Project(null, Path.GetFileNameWithoutExtension(fileName) + ".proj");
            RootNamespace rootNamespace = new RootNamespace(null);
            ProjectItem projectItem = new ProjectItem(project, rootNamespace);
            project.ProjectItems.Add(projectItem);
            projectItem.Properties.BuildSourceFile = Path.GetFullPath(fileName);
            DirectNamespaceContent content = new DirectNamespaceContent(rootNamespace, string.Empty);
            rootNamespace.Members.Add(content);

            TextCode textCode = (TextCode)content.DirectCodeValue.Value;
            // A file is parsed as a whole compilation unit, not as the statements of a body.
            textCode.Updater.Area = CodeCompletionArea.CompilationUnit;

            IDocument document = new Document(projectItem);
            SourceFileDocumentEditor editor = new SourceFileDocumentEditor(document, textCode);
            document.Editors.Add(editor);

            // The text comes in once the editor listens, so the parse of it reaches the editor.
            textCode.Text = File.ReadAllText(fileName);
            // Loading the file is not a step the user can undo.
            textCode.Document.UndoRedoBufferController.Clear();

            return editor;
        }

        public SourceFileDocumentEditor(IDocument document, TextCode textCode) : base(document, textCode)
        {
            this.textCodeEditor = new TextCodeEditor();
            this.slot = new TextEditorDocumentEditorSlot(this.textCodeEditor.StandardGutterBar);
            this.slot.DocumentEditor = this;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.slot.Dispose();
                this.textCodeEditor.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        public TextCodeEditor TextCodeEditor
        {
            get
            {
                return this.textCodeEditor;
            }
        }

        #region Private Fields

        private readonly TextCodeEditor textCodeEditor;

        private readonly TextEditorDocumentEditorSlot slot;
        #endregion
    }
}
