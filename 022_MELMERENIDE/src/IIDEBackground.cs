/*
 * Declares the IDE's central service, a disposable solution service through which other code
 * reaches the debugger, the open documents, the fonts and colors, the code navigator, the main
 * window and the settable current solution.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows.Forms;

using MELMEREN.Localization;
using MELMEREN.TextDocument;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Data;
using MELMEREN.SourceCode.Project;
using MELMEREN.Tools.Utility;
using MELMEREN.XUtility;

using MELMEREN.IDE.CodeNavigator;
using MELMEREN.IDE.DocumentManagement;
using MELMEREN.IDE.Services;
using MELMEREN.IDE.Debugger;

namespace MELMEREN.IDE
{
	public interface IIDEBackground : ISolutionService, IXService, IDisposable
	{
		IDebugger Debugger { get; }
		IDocumentCollection Documents { get; }
		IFontsAndColorsService FontsAndColors { get; }
		ICodeNavigator CodeNavigator { get; }
		Form MainWindow { get; }
		MELMEREN.SourceCode.Project.Solution Solution { get; set; }
	}
}
