/*
 * Declares a disposable document with its editors and the build source file and project item it
 * belongs to.
 */
using System;

using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Project;

namespace MELMEREN.IDE.DocumentManagement
{
	public interface IDocument : IDisposable
	{
		IDocumentEditorCollection Editors { get; }
        	IBuildSourceFile BuildSourceFile { get; }
        	ProjectItem ProjectItem { get; }
	}
}
