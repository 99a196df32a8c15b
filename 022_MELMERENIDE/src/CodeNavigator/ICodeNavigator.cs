/*
 * Declares the IDE service that goes to, and locates, places in source files. A place is named by
 * a file name or by an IBuildSourceFile, and is given as a whole file, a line, a line and column,
 * or a Point; the IBuildSourceFile overloads add a designMode flag. NavigateTo goes to the place,
 * ConvertToLocalCoordinates turns it into a Point local to an editor, and ConvertToFileCoordinates
 * maps back from an editor. Helpers resolve file names to build source files, pick an editor for a
 * location and compare files, and two events cover failed resolution and failed editor lookup.
 */
using System.Drawing;

using MELMEREN.XUtility;
using MELMEREN.SourceCode.Project;


namespace MELMEREN.IDE.CodeNavigator
{
	public interface ICodeNavigator : IXService
	{
		// file coordinates
		void NavigateTo(string filename);
		void NavigateTo(string filename, int line);
		void NavigateTo(string filename, int line, int column);
		void NavigateTo(string filename, Point location);
		void NavigateTo(IBuildSourceFile projectItem, bool designMode);
		void NavigateTo(IBuildSourceFile projectItem, int line, bool designMode);
		void NavigateTo(IBuildSourceFile projectItem, int line, int column, bool designMode);
		void NavigateTo(IBuildSourceFile projectItem, Point location, bool designMode);
		
		// local coordinates
		Point ConvertToLocalCoordinates(string filename);
		Point ConvertToLocalCoordinates(string filename, int line);
		Point ConvertToLocalCoordinates(string filename, int line, int column);
		Point ConvertToLocalCoordinates(string filename, Point location);
		Point ConvertToLocalCoordinates(IBuildSourceFile projectItem, bool designMode);
		Point ConvertToLocalCoordinates(IBuildSourceFile projectItem, int line, bool designMode);
		Point ConvertToLocalCoordinates(IBuildSourceFile projectItem, int line, int column, bool designMode);
		Point ConvertToLocalCoordinates(IBuildSourceFile projectItem, Point location, bool designMode);

		/// <summary>
		/// Each of these also hands back, through the out parameter, the editor that the returned
		/// Point belongs to, so the caller needs no second lookup.
		/// </summary>
		Point ConvertToLocalCoordinates(string filename, out MELMEREN.IDE.DocumentManagement.IDocumentEditor documentEditor);
		Point ConvertToLocalCoordinates(string filename, int line, out MELMEREN.IDE.DocumentManagement.IDocumentEditor documentEditor);
		Point ConvertToLocalCoordinates(string filename, int line, int column, out MELMEREN.IDE.DocumentManagement.IDocumentEditor documentEditor);
		Point ConvertToLocalCoordinates(string filename, Point location, out MELMEREN.IDE.DocumentManagement.IDocumentEditor documentEditor);
		Point ConvertToLocalCoordinates(IBuildSourceFile projectItem, out MELMEREN.IDE.DocumentManagement.IDocumentEditor documentEditor, bool designMode);
		Point ConvertToLocalCoordinates(IBuildSourceFile projectItem, int line, out MELMEREN.IDE.DocumentManagement.IDocumentEditor documentEditor, bool designMode);
		Point ConvertToLocalCoordinates(IBuildSourceFile projectItem, int line, int column, out MELMEREN.IDE.DocumentManagement.IDocumentEditor documentEditor, bool designMode);
		Point ConvertToLocalCoordinates(IBuildSourceFile projectItem, Point location, out MELMEREN.IDE.DocumentManagement.IDocumentEditor documentEditor, bool designMode);
		/// <summary>
		/// Line and column are passed by ref, so the call can rewrite the caller's values, and the
		/// result is an array of points rather than a single one.
		/// </summary>
		Point[] ConvertToFileCoordinates(MELMEREN.IDE.DocumentManagement.IDocumentEditor documentEditor, ref int line, ref int column, bool designMode);
		IBuildSourceFile GetBuildSourceFileFromFileName(string filename);

		MELMEREN.IDE.DocumentManagement.IDocumentEditor GetBestEditorForLocation(IBuildSourceFile projectItem, int line, int column, bool designMode);
		MELMEREN.IDE.DocumentManagement.IDocumentEditor GetBestEditorForLocation(string filename, int line, int column);
		/// <summary>
		/// Whether two files are the same is asked of the navigator, against a file name or against
		/// a second build source file.
		/// </summary>
		bool IsBuildSourceFile(IBuildSourceFile buildSourceFile, string filename);
		bool IsBuildSourceFile(IBuildSourceFile buildSourceFile1, IBuildSourceFile buildSourceFile2);
		event BuildSourceFileResolutionEventHandler BuildSourceFileResolutionFailed;
		event BestDocumentEditorLookupEventHandler BestDocumentEditorLookupFailed;
	}
}
