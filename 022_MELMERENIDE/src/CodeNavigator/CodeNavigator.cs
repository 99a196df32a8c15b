/*
 * Resolves a file name or build source file plus a line and column to an open document editor,
 * asks that editor to navigate there, and activates it. The overloads funnel into two lookups.
 * GetBuildSourceFileFromFileName searches the project items of the current solution and otherwise
 * lets a BuildSourceFileResolutionFailed handler supply the file. GetBestEditorForLocation scores
 * the editors of open documents for that file and otherwise lets a BestDocumentEditorLookupFailed
 * handler supply one. Coordinate conversions reuse the same lookups and return (-1, -1) when no
 * file or editor is found. The only state is the IDEBackground passed in, and Dispose clears it.
 */
using System;
using System.Drawing;

using MELMEREN.IDE.DocumentManagement;
using MELMEREN.SourceCode.Project;
using MELMEREN.XUtility;

namespace MELMEREN.IDE.CodeNavigator
{
	internal class CodeNavigator : ICodeNavigator
	{
		/// <summary>
		/// Set by the constructor and cleared by Dispose; IsDisposed reports disposal by checking
		/// it for null.
		/// </summary>
		private IDEBackground ide;

		public IDEBackground IDE {get{return ide;}}

		public CodeNavigator(IDEBackground ide)
		{
			this.ide = ide;
		}

		#region Navigation
		public void NavigateTo(string filename)
		{
			NavigateTo(filename, 0, 0);
		}

		public void NavigateTo(string filename, int line)
		{
			NavigateTo(filename, line, 0);
		}

		/// <summary>
		/// A name that cannot be resolved, even after the resolution event, makes this return
		/// silently without showing a message. Navigation by file name always passes designMode
		/// false.
		/// </summary>
		public void NavigateTo(string filename, int line, int column)
		{
			IBuildSourceFile buildSourceFile = this.GetBuildSourceFileFromFileName(filename);
			if(buildSourceFile==null)
				return;
			// else
			NavigateTo(buildSourceFile, line, column, false);
		}

		public void NavigateTo(string filename, Point location)
		{
			NavigateTo(filename, location.Y, location.X);
		}

		public void NavigateTo(IBuildSourceFile buildSourceFile, bool designMode)
		{
			NavigateTo(buildSourceFile, 0, 0, designMode);
		}

		public void NavigateTo(IBuildSourceFile buildSourceFile, int line, bool designMode)
		{
			NavigateTo(buildSourceFile, line, 0, designMode);
		}

		public void NavigateTo(IBuildSourceFile buildSourceFile, Point location, bool designMode)
		{
			NavigateTo(buildSourceFile, location.Y, location.X, designMode);
		}

		#endregion


		#region Coordinate conversions
		/// <summary>
		/// These overloads find the best editor the same way as the out-editor overloads, but
		/// discard the editor that was found.
		/// </summary>
		public Point ConvertToLocalCoordinates(string filename)
		{
			IDocumentEditor editor;
			return this.ConvertToLocalCoordinates(filename, 0, 0, out editor);
		}

		public Point ConvertToLocalCoordinates(string filename, int line)
		{
			IDocumentEditor editor;
			return this.ConvertToLocalCoordinates(filename, line, 0, out editor);
		}

		public Point ConvertToLocalCoordinates(string filename, int line, int column)
		{
			IDocumentEditor editor;
			IBuildSourceFile buildSourceFile = this.GetBuildSourceFileFromFileName(filename);
			// (-1, -1) is the same result as when a file is found but no editor is.
			if(buildSourceFile==null)
				return new Point(-1, -1);
			// else
			return ConvertToLocalCoordinates(buildSourceFile, line, column, out editor, false);
		}

		public Point ConvertToLocalCoordinates(string filename, Point location)
		{
			IDocumentEditor editor;
			return this.ConvertToLocalCoordinates(filename, location.Y, location.X, out editor);
		}

		public Point ConvertToLocalCoordinates(IBuildSourceFile buildSourceFile, bool designMode)
		{
			IDocumentEditor editor;
			return ConvertToLocalCoordinates(buildSourceFile, 0, 0, out editor, designMode);
		}

		public Point ConvertToLocalCoordinates(IBuildSourceFile buildSourceFile, int line, bool designMode)
		{
			IDocumentEditor editor;
			return ConvertToLocalCoordinates(buildSourceFile, line, 0, out editor, designMode);
		}
		
		public Point ConvertToLocalCoordinates(IBuildSourceFile buildSourceFile, Point location, bool designMode)
		{
			IDocumentEditor editor;
			return ConvertToLocalCoordinates(buildSourceFile, location.Y, location.X, out editor, designMode);
		}

		#region with out Editor
		/// <summary>
		/// The overloads in this region also return the chosen editor, or null when none was found.
		/// </summary>
		public Point ConvertToLocalCoordinates(string filename, out IDocumentEditor editor)
		{
			return this.ConvertToLocalCoordinates(filename, 0, 0, out editor);
		}

		public Point ConvertToLocalCoordinates(string filename, int line, out IDocumentEditor editor)
		{
			return this.ConvertToLocalCoordinates(filename, line, 0, out editor);
		}

		public Point ConvertToLocalCoordinates(string filename, int line, int column, out IDocumentEditor editor)
		{
			IBuildSourceFile buildSourceFile = this.GetBuildSourceFileFromFileName(filename);
			// An out parameter must be assigned before the early return, so editor stays null when
			// the file name cannot be resolved.
			editor = null;
			if(buildSourceFile==null)
				return new Point(-1, -1);
			// else
			return ConvertToLocalCoordinates(buildSourceFile, line, column, out editor, false);
		}

		public Point ConvertToLocalCoordinates(string filename, Point location, out IDocumentEditor editor)
		{
			return this.ConvertToLocalCoordinates(filename, location.Y, location.X, out editor);
		}

		public Point ConvertToLocalCoordinates(IBuildSourceFile buildSourceFile, out IDocumentEditor editor, bool designMode)
		{
			return ConvertToLocalCoordinates(buildSourceFile, 0, 0, out editor, designMode);
		}

		public Point ConvertToLocalCoordinates(IBuildSourceFile buildSourceFile, int line, out IDocumentEditor editor, bool designMode)
		{
			return ConvertToLocalCoordinates(buildSourceFile, line, 0, out editor, designMode);
		}
		
		public Point ConvertToLocalCoordinates(IBuildSourceFile buildSourceFile, Point location, out IDocumentEditor editor, bool designMode)
		{
			return ConvertToLocalCoordinates(buildSourceFile, location.Y, location.X, out editor, designMode);
		}
		#endregion


		/// <summary>
		/// The call goes straight to the given editor; line and column are passed by ref, so the
		/// editor may rewrite the caller's values.
		/// </summary>
		public Point[] ConvertToFileCoordinates(IDocumentEditor documentEditor, ref int line, ref int column, bool designMode)
		{
			return documentEditor.ConvertToFileCoordinates(ref line, ref column, designMode);
		}
		#endregion

		/// <summary>
		/// A null or empty name returns null without raising the event. Otherwise the first project
		/// item, in project order, whose path matches by FileNameUtility.EqualsPath wins. If none
		/// matches, handlers of BuildSourceFileResolutionFailed may set e.BuildSourceFile, and
		/// whatever it holds afterwards is returned.
		/// </summary>
		public IBuildSourceFile GetBuildSourceFileFromFileName(string filename)
		{
			if(filename==null || filename.Length==0)
				return null;
			// else
			foreach(MELMEREN.SourceCode.Project.Project project in this.ide.Solution.Projects)
			{
				foreach(MELMEREN.SourceCode.Project.ProjectItem projectItem in project.ProjectItems)
				{
					if(this.IsBuildSourceFile(projectItem, filename))
					{
						return projectItem;
					}
				}
			}
			BuildSourceFileResolutionEventArgs e = new BuildSourceFileResolutionEventArgs(filename);
			this.FireBuildSourceFileResolutionFailed(e);
			return e.BuildSourceFile;
		}

		public event BuildSourceFileResolutionEventHandler BuildSourceFileResolutionFailed;
		private void FireBuildSourceFileResolutionFailed(BuildSourceFileResolutionEventArgs e)
		{
			// Copying the delegate to a local keeps the null check and the call on the same
			// handler list.
			BuildSourceFileResolutionEventHandler handler = this.BuildSourceFileResolutionFailed;
			if(handler!=null)
				handler(this, e);
		}

		/// <summary>
		/// The editor converts the file coordinates to its own local coordinates before navigating.
		/// If no editor is found or supplied, the user is informed through NoSourceCodeAvaiableForm
		/// instead.
		/// </summary>
		public void NavigateTo(IBuildSourceFile buildSourceFile, int line, int column, bool designMode)
		{
			IDocumentEditor documentEditor = GetBestEditorForLocation(buildSourceFile, line, column, designMode);
			if(documentEditor!=null)
			{
				documentEditor.NavigateTo(
					documentEditor.ConvertToLocalCoordinates(line, column, designMode));
				documentEditor.Activate();
			}
			else
			{
				NoSourceCodeAvaiableForm.Inform();
			}
		}

		/// <summary>
		/// Only editors of open documents whose path matches are scored, and a score of 0 or less
		/// is ignored. A strictly higher score replaces the current best, so ties keep the earlier
		/// editor: scores 2, 5, 5 select the second editor. If no editor scores above 0, handlers
		/// of BestDocumentEditorLookupFailed may set e.DocumentEditor, and that value, possibly
		/// null, is returned.
		/// </summary>
		public IDocumentEditor GetBestEditorForLocation(IBuildSourceFile buildSourceFile, int line, int column, bool designMode)
		{
			int maxInterestingLevel=0;
			IDocumentEditor bestMatch=null;

			int interestingLevel;
			foreach(IDocument document in this.ide.Documents)
			{
				// IsBuildSourceFile throws ArgumentNullException if either the document's file or
				// the requested file is null.
				if(this.IsBuildSourceFile(document.BuildSourceFile, buildSourceFile))
				{
					foreach(IDocumentEditor editor in document.Editors)
					{
						interestingLevel = editor.GetInterestingLevel(line, column, designMode);
						if(interestingLevel>0)
						{
							if(bestMatch==null || interestingLevel>maxInterestingLevel)
							{
								maxInterestingLevel = interestingLevel;
								bestMatch = editor;
							}
						}
					}
				}
			}

			if(bestMatch!=null)
				return bestMatch;
			// else
			{
				// Fire event that we need to create a new editor
				BestDocumentEditorLookupEventArgs e = new BestDocumentEditorLookupEventArgs(buildSourceFile);
				FireBestDocumentEditorLookupFailed(e);
				return e.DocumentEditor;
			}
		}

		public event BestDocumentEditorLookupEventHandler BestDocumentEditorLookupFailed;
		private void FireBestDocumentEditorLookupFailed(BestDocumentEditorLookupEventArgs e)
		{
			BestDocumentEditorLookupEventHandler handler = this.BestDocumentEditorLookupFailed;
			if(handler!=null)
				handler(this, e);
		}

		/// <summary>
		/// Returns null when the name cannot be resolved; otherwise it looks up with designMode
		/// false.
		/// </summary>
		public IDocumentEditor GetBestEditorForLocation(string filename, int line, int column)
		{
			IBuildSourceFile buildSourceFile = this.GetBuildSourceFileFromFileName(filename);
			if(buildSourceFile==null)
				return null;
			// else
			return GetBestEditorForLocation(buildSourceFile, line, column, false);
		}

		/// <summary>
		/// Files are matched by comparing paths with FileNameUtility.EqualsPath, so two distinct
		/// objects for the same path count as the same file.
		/// </summary>
		public bool IsBuildSourceFile(IBuildSourceFile buildSourceFile, string filename)
		{
			if(buildSourceFile==null)
				throw new ArgumentNullException("buildSourceFile");
			// else
			return MELMEREN.IDE.Utilities.FileNameUtility.EqualsPath(buildSourceFile.FileName, filename);
		}

		/// <summary>
		/// A null second argument throws here; a null first argument throws in the string overload.
		/// </summary>
		public bool IsBuildSourceFile(IBuildSourceFile buildSourceFile1, IBuildSourceFile buildSourceFile2)
		{
			if(buildSourceFile2==null)
				throw new ArgumentNullException("buildSourceFile2");
			// else
			return this.IsBuildSourceFile(buildSourceFile1, buildSourceFile2.FileName);
		}

		public Point ConvertToLocalCoordinates(IBuildSourceFile buildSourceFile, int line, int column, bool designMode)
		{
			IDocumentEditor editor;
			return this.ConvertToLocalCoordinates(buildSourceFile, line, column, out editor, designMode);
		}

		/// <summary>
		/// editor receives the lookup result even when it is null, in which case (-1, -1) is
		/// returned.
		/// </summary>
		public Point ConvertToLocalCoordinates(IBuildSourceFile buildSourceFile, int line, int column, out IDocumentEditor editor, bool designMode)
		{
			editor = this.GetBestEditorForLocation(buildSourceFile, line, column, designMode);
			if(editor!=null)
				return editor.ConvertToLocalCoordinates(line, column, designMode);
			// else
			return new Point(-1, -1);
		}

		#region IService Members
		/// <summary>
		/// InitializeService does nothing and IsInitialized is always true, so the service is ready
		/// as soon as it is constructed.
		/// </summary>
		public bool IsDisposed {get{return this.ide==null;}}

		public void InitializeService()
		{
		}

		public bool IsInitialized {get{return true;}}

		public void Dispose()
		{
			this.ide=null;
		}
		#endregion
	}
}
