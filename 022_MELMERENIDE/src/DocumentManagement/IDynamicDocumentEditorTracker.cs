/*
 * Exposes one document editor and a Changed event for code that follows it.
 */
using System;

using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Project;

namespace MELMEREN.IDE.DocumentManagement
{
	public interface IDynamicDocumentEditorTracker
	{
		IDocumentEditor DocumentEditor { get; }

		event EventHandler Changed;
	}
}
