/*
 * Base for a debugger stack frame that maps its source-file position onto an open editor.
 * Subclasses supply the method, module, file and position data. The first read of DocumentEditor,
 * made directly or through the editor location properties, runs Refresh once. Refresh asks the
 * code navigator service to convert the file coordinates to editor coordinates, and NavigateTo
 * then moves that editor to the frame's start position. IsOnTop and IsCurrent compare the frame
 * with the owning debugger's frame list and its selection.
 */
using System;
using System.Drawing;
using MELMEREN.IDE.CodeNavigator;

namespace MELMEREN.IDE.Debugger
{
	public abstract class StackFrame: DisposableObject, IStackFrame
	{
		// Constants

		public static readonly Point EmptyPoint = new Point(-1, -1);


		// Fields

		private Point editorLocationStart;
		private Point editorLocationEnd;
		private MELMEREN.IDE.DocumentManagement.IDocumentEditor documentEditor;
		/// <summary>
		/// Set by Refresh, so the editor lookup runs once unless Refresh is called again.
		/// </summary>
		private bool loaded;
		private IDebugger debugger;


		// Contruction

		protected StackFrame(IDebugger debugger)
		{
			if (debugger == null)
				throw new ArgumentNullException("debugger");

			this.debugger = debugger;
		}


		// Methods

		public void NavigateTo()
		{
			if (disposed)
				throw new ObjectDisposedException("this");
			if (HasDebugInfo)
			{
				DocumentManagement.IDocumentEditor editor = this.DocumentEditor;
				
				if (editor != null)
				{
					System.Drawing.Point startLocation = this.EditorLocationStart;
				
					if (startLocation != EmptyPoint)
					{
						editor.NavigateTo(startLocation);
						editor.Activate();
					}
				}
			}
		}

		// Properties

		public abstract string MethodName
		{
			get;
		}
		public abstract string MethodFullName
		{
			get;
		}
		public abstract string ModuleName
		{
			get;
		}
		public abstract string Module
		{
			get;
		}

		public Point EditorLocationStart
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");
				// The property is read only while the field is null, which loads the editor on
				// first use. If no editor is found, the start is reported as EmptyPoint.
				if (documentEditor == null && this.DocumentEditor == null)
					return EmptyPoint;
				return editorLocationStart;
			}
		}
		public Point EditorLocationEnd
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");
				if (documentEditor == null && this.DocumentEditor == null)
					return EmptyPoint;
				return editorLocationEnd;
			}
		}

		public abstract IValueExpressionCollection ExecuteExpression(string statement);

		public virtual void Refresh()
		{
			// Marked loaded before the lookup, so a source file that cannot be found is not looked
			// up again on every read.
			loaded = true;

			ICodeNavigator navigator = (ICodeNavigator) XUtility.XServiceManager.Services[typeof(ICodeNavigator)];
			SourceCode.Project.IBuildSourceFile buildSourceFile = navigator.GetBuildSourceFileFromFileName(FileName);
			if (buildSourceFile != null)
			{
				// Both conversions write documentEditor, and the end conversion's editor is the
				// one kept. If the file is not part of the build, the locations and editor stay as
				// they were.
				editorLocationStart = navigator.ConvertToLocalCoordinates(buildSourceFile, FileLocationStart, out documentEditor, false);
				editorLocationEnd = navigator.ConvertToLocalCoordinates(buildSourceFile, FileLocationEnd, out documentEditor, false);
			}
		}

		public DocumentManagement.IDocumentEditor DocumentEditor
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");
				// Frames without debug info never trigger the navigator lookup.
				if (!HasDebugInfoCore)
					return null;

				if (!loaded)
					Refresh();
				return documentEditor;
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);

			debugger = null;
			documentEditor = null;

			loaded = false;
		}

		// Properties

		public IDebugger Debugger
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");
				return debugger;
			}
		}
		public abstract Point FileLocationStart
		{
			get;
		}
		public abstract Point FileLocationEnd
		{
			get;
		}
		public bool IsOnTop
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");
				// The top frame is the last entry of the debugger's frame list, the innermost one.
				return debugger.CurrentStackFrames != null &&
					debugger.CurrentStackFrames.Count > 0 &&
					debugger.CurrentStackFrames[debugger.CurrentStackFrames.Count - 1] == this;
			}
		}
		public abstract IValueExpressionCollection Arguments
		{
			get;
		}
		public abstract IValueExpressionCollection CurrentInstance
		{
			get;
		}
		public abstract IValueExpressionCollection Locals
		{
			get;
		}
		public bool IsCurrent
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");
				return debugger.CurrentStackFrame == this;
			}
		}
		public abstract string FileName
		{
			get;
		}
		public abstract string Language
		{
			get;
		}
		public abstract uint ILOffset
		{
			get;
		}
		protected abstract bool HasDebugInfoCore
		{
			get;
		}
		public abstract bool HasDebugInfo
		{
			get;
		}
		public abstract IThread Thread
		{
			get;
		}

		public abstract IStackFrame CalleeStackFrame
		{
			get;
		}
		public abstract IStackFrame CallerStackFrame
		{
			get;
		}
	}
}
