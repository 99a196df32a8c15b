/*
 * Declares a breakpoint in a document editor at a line and column, which can be switched on and
 * off, reports a hit count and validity, and notifies changes.
 */
using System;

using MELMEREN.SourceCode;

using Db = MELMEREN.IDE.DocumentManagement;

namespace MELMEREN.IDE.Debugger
{
	public interface IBreakpoint : IDisposable, IChangeNotifier
	{
		Db.IDocumentEditor DocumentEditor { get; }
		bool Active
		{
			get;
			set;
		}

		int CurrentHits
		{
			get;
		}

		int EditorLine
		{
			get;
			set;
		}

		int EditorColumn
		{
			get;
			set;
		}

		bool IsDisposed
		{
			get;
		}

		bool IsValid
		{
			get;
		}

		void UpdateEditorCoordinates(int line, int column);
	}
}
