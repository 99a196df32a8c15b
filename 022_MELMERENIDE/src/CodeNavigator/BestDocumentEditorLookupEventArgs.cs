using System;

using MELMEREN.IDE.DocumentManagement;
using MELMEREN.SourceCode.Project;

namespace MELMEREN.IDE.CodeNavigator
{
	/// <summary>
	/// Carries the source file no open editor could show; a handler that opens one sets
	/// DocumentEditor, which the navigator then uses.
	/// </summary>
	public class BestDocumentEditorLookupEventArgs : EventArgs
	{
		private readonly IBuildSourceFile buildSourceFile;
		private IDocumentEditor documentEditor;

		public BestDocumentEditorLookupEventArgs(IBuildSourceFile buildSourceFile)
		{
			this.buildSourceFile = buildSourceFile;
		}

		public IBuildSourceFile BuildSourceFile
		{
			get { return buildSourceFile; }
		}

		public IDocumentEditor DocumentEditor
		{
			get { return documentEditor; }
			set { documentEditor = value; }
		}
	}
}
