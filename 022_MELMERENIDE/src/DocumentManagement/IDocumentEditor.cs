/*
 * Declares a document's editor, which navigates as an INavigatable and can be activated, made
 * read-only and shown compiler errors. It can also mark a range in a MarkSelectionStyle, returning
 * a handle that UnmarkSelection takes back.
 */
using System;
using System.Drawing;
using System.CodeDom.Compiler;

using MELMEREN.Localization;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Project;
using MELMEREN.TextDocument;
using MELMEREN.Tools.Utility;

using MELMEREN.IDE.Controls;
using MELMEREN.IDE.CodeNavigator;

namespace MELMEREN.IDE.DocumentManagement
{
	public enum MarkSelectionStyle
	{
		DebuggerBreakpointActive,
		DebuggerBreakpointInactive,
		DebuggerBreakpointExecutionPoint,
		DebuggerBreakpointCurrentFrame,
		DebuggerCurrentFrame,
		DebuggerExecutionPoint,
		Selection,
		// Names another version uses: a search result, the debugger's next statement and its
		// calling frame, each also with the editor's form brought to the front.
		SelectResult = Selection,
		/// <summary>
		/// Equals DebuggerExecutionPoint (5), and the next name equals DebuggerCurrentFrame (4), so
		/// a switch cannot list both names of a pair.
		/// </summary>
		NormalMarkingNextState = DebuggerExecutionPoint,
		RemovePreviousAndNormalMarkingCallingState = DebuggerCurrentFrame,
		/// <summary>
		/// Selection + 1 is 7, the first value that no other name shares; the member after it is 8.
		/// </summary>
		NormalMarkingNextStateAndBringFrontForm = Selection + 1,
		RemovePreviousAndNormalMarkingCallingStateAndBringFrontForm
	}

	public interface IDocumentEditor : INavigatable, IDisposable
	{
		void Activate();
		
		IDocument Document { get; }
        bool ReadOnly { get; set; }

        IBuildSourceFile BuildSourceFile { get; }

        ProjectItem ProjectItem { get; }
        
        void HighlightCompilerError(CompilerError[] error);
		object MarkSelection(Point pointStart, Point pointEnd, MarkSelectionStyle style);
		void UnmarkSelection(object uniqueHandle);
	}
}
