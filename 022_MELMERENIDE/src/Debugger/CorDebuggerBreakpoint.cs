/*
 * Ties one editor breakpoint position to the runtime debug code breakpoints bound for it.
 * InitializeCorBreakpoint converts the stored editor line and column to one or more file
 * locations, snaps each to a nearby line that has a sequence point, writes any moved position
 * back, and creates a DebugCodeBreakpoint per location. The debugCodeBreakpoints list is the
 * shared state. AddBreakpoint and RemoveBreakpoint register or unregister its entries with a
 * CorDebugger, Active is pushed down to them, and IsValid asks them. When an entry is disposed
 * elsewhere, its Disposed handler removes it from the list and raises a change event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using MELMEREN.Debugging;
using System.Drawing;
using MELMEREN.XUtility;
using MELMEREN.IDE.CodeNavigator;
using MELMEREN.IDE.DocumentManagement;
using System.Runtime.InteropServices;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.SourceCode.Project;

namespace MELMEREN.IDE.Debugger
{
	/// <summary>
	/// Each XMLAttribute pairs a stored attribute name with a property; active carries Default =
	/// true.
	/// </summary>
	[
	XMLAttribute("active", "Active", Default = true),
	XMLAttribute("line", "Line"),
	XMLAttribute("column", "Column"),
	XMLAttribute("editorLine", "EditorLine"),
	XMLAttribute("editorColumn", "EditorColumn")
	]
	internal sealed class CorDebuggerBreakpoint : Breakpoint
	{
		#region Fields

		/// <summary>
		/// Holds one entry per file location created by InitializeCorBreakpoint, and entries leave
		/// it when disposed; a non-empty list is what ValidateBreakpointState treats as
		/// initialized.
		/// </summary>
		private List<DebugBreakpoint> debugCodeBreakpoints;
		private IDocumentEditor documentEditor;
		private bool active;
		/// <summary>
		/// Incremented by AddHit and set back to 0 by ResetHit.
		/// </summary>
		private int currentHits;
		/// <summary>
		/// Editor position; InitializeCorBreakpoint may move it to the closest line that has a
		/// sequence point.
		/// </summary>
		private int editorLine;
		private int editorColumn;

		#endregion

		#region Construction and Destruction

		/// <summary>
		/// Only the list is created here; documentEditor stays null on this path.
		/// </summary>
		private CorDebuggerBreakpoint(XmlLoaderInfo info)
			: base(info)
		{
			this.debugCodeBreakpoints = new List<DebugBreakpoint>();
		}

		internal bool ContainsDebugCodeBreakpoint(DebugBreakpoint dbgCodeBreakpoint)
		{
			if(disposed == true)
				throw new ObjectDisposedException("this");

			return debugCodeBreakpoints.Contains(dbgCodeBreakpoint);
		}

		/// <summary>
		/// Fields are assigned directly, so setting the initial position raises no change event.
		/// </summary>
		public static Breakpoint FromCodeLocation(IDocumentEditor documentEditor, int editorLine, int editorColumn)
		{
			CorDebuggerBreakpoint breakpoint = new CorDebuggerBreakpoint(documentEditor);
			breakpoint.editorColumn = editorColumn;
			breakpoint.editorLine = editorLine;
			return breakpoint;
		}

		private CorDebuggerBreakpoint(IDocumentEditor documentEditor)
			: base((DataObject)null)
		{
			if(documentEditor == null)
				throw new NullReferenceException("documentEditor");

			this.documentEditor = documentEditor;
			this.currentHits = 0;
			this.active = true; //ideally should be initialized by the Project when required
			this.debugCodeBreakpoints = new List<DebugBreakpoint>();
		}

		/// <summary>
		/// Runs the base dispose first, then disposes every runtime breakpoint without broadcasting
		/// and drops the editor reference.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			DisposeCorBreakpoint(false);
			documentEditor = null;
		}

		/// <summary>
		/// Unhooks the Disposed handler before disposing so the handler does not call back into
		/// this method for the same breakpoint.
		/// </summary>
		internal void DisposeCorBreakpoint(
			DebugCodeBreakpoint dbgCodeBreakpoint,
			bool broadcastEvents)
		{
			if(dbgCodeBreakpoint != null)
			{
				//unhook event
				dbgCodeBreakpoint.Disposed -= debugCodeBreakpoint_Disposed;

				try
				{
					if(!dbgCodeBreakpoint.IsDisposing)
						//no need to remove debug breakpoint in case the application is exiting
						//this is important as the unmanaged code might not be able to handle this

						//calling dispose before the***Changed event calls is IMPORTANT because Dispose changes the debugCodeBreakpoints collection
						dbgCodeBreakpoint.Dispose();
				}
				catch(COMException error)
				{
					ErrorReportingLogger.ReportNonfatalException(error);
					//ignore dispose error, just dump it into the log file
				}
			}

			// The entry is removed even when Dispose threw a COMException or was skipped, so the
			// list never keeps a breakpoint it has let go.
			debugCodeBreakpoints.Remove(dbgCodeBreakpoint);

			if(broadcastEvents)
				OnChanged(new SuppressDirtyChangeEventArgs(this));
		}

		/// <summary>
		/// Walks from the end and re-reads Count after each call instead of using foreach, because
		/// each call shrinks the list; with 3 entries it disposes index 2, then 1, then 0, and
		/// raises at most one event at the end.
		/// </summary>
		internal void DisposeCorBreakpoint(bool broadcastEvents)
		{
			int breakpointsCount = debugCodeBreakpoints.Count;
			while(breakpointsCount > 0)
			{
				DisposeCorBreakpoint((DebugCodeBreakpoint)debugCodeBreakpoints[breakpointsCount - 1], false);
				breakpointsCount = debugCodeBreakpoints.Count; //resynchronize
			}

			if(broadcastEvents)
				OnChanged(new SuppressDirtyChangeEventArgs(this));
		}

		/// <summary>
		/// Scans downward from y, at most 50 lines, until a method contains the line, then returns
		/// the start line of the first sequence point whose range covers y; e.g. y=10 with no
		/// method at 10 or 11 and a point spanning 12–14 returns 12.
		/// </summary>
		private int FindClosestSPLine(DebugDocument document, int y)
		{
			if(document == null)
				throw new ArgumentNullException("document");

			DebugMethod debugMethod = null;

			int yStart = y;

			if(document.Module == null)
				return y;

			while(debugMethod == null)
			{
				// After 50 unsuccessful steps y is put back to its starting value.
				if(yStart + 50 == y) //limit for the number of lines to check (HACK: should check till EOF)
				{
					y = yStart; //meaning there is NO sequence point within these 50 lines
					break; 
				}
				debugMethod = document.GetMethodFromDocumentPosition((uint)y, 0);
				if(debugMethod == null)
				{
					y += 1;
					continue;
				}

				DebugMethodSequencePoints methodSP = debugMethod.SequencePoints;
				// With no sequence points the current, possibly advanced, y is returned.
				if(methodSP == null)
					break;

				int length = (int)methodSP.Count;
				for(int i=0; i<length; ++i)
				{
					if(methodSP.LineNum[i] <= y && methodSP.LineNumEnd[i] >= y)
					{
						return (int)methodSP.LineNum[i];
					}
				}
			}

			return y;
		}

		/// <summary>
		/// Snaps each file location of the breakpoint to a sequence-point line, updates the editor
		/// position if it moved, and creates a runtime breakpoint there.
		/// </summary>
		internal void InitializeCorBreakpoint(
			DebugDocument document)
		{
			if(disposed == true)
				throw new ObjectDisposedException("this");

			if(document == null)
				throw new ArgumentNullException("document");

			int editorLine = this.editorLine;
			int editorColumn = this.editorColumn;

			#region Get lines, columns in file coordinates.
			// One editor position can map to several file locations, or to none when null comes
			// back.
			Point[] fileCoordinates = DocumentEditor.ConvertToFileCoordinates(ref editorLine, ref editorColumn, false);
			#endregion

			if(fileCoordinates != null)
			{
				#region Iterate through all locations corresponding to this breakpoint
				int count = fileCoordinates.Length;
				for(int i=0; i<count; ++i)
				{
					Point coordinate = fileCoordinates[i];

					#region Synchronize cordebugger breakpoint position with refactored code.
					if(coordinate != new Point(-1, -1)) //only if the document is parsed properly
					{
						//come to the closest line with a sequence point (if no "real" file line for this sequence point there will be no sequence point; like in e.g. refactored code; just use the next line which has a SP)
						int previousLine = -1; //only used for comparison, OK not to set to something valid
						
						// Repeats snapping and converting back to the editor, and stops when the
						// line no longer moves, repeats, or maps to the same editor position.
						while(previousLine != coordinate.Y)
						{
							int newLine;
							try
							{
								newLine = FindClosestSPLine(document, coordinate.Y);
							}
							catch(COMException error)
							{
								ErrorReportingLogger.ReportNonfatalException(error);
								// A COMException ends the whole method, so no runtime breakpoint
								// is created for this or any later location.
								return;
							}
							if(newLine == 0 || //there was no sp
								newLine == coordinate.Y)
							{
								break;
							}

							#region Check entire range from to...
							coordinate.Y = newLine;
							// Column 0 binds the breakpoint at the start of the snapped line.
							coordinate.X = 0;

							if(newLine == previousLine) //prevent infinite recursion
								break;
							previousLine = newLine;

							#region Get editor coordinates based on file coordinates.
							int line, column;
							Point editorCoordinate = DocumentEditor.ConvertToLocalCoordinates(coordinate.Y, coordinate.X, false, out line, out column);
							#endregion

							if(editorCoordinate != new Point(-1, -1))
							{
								if(editorLine == editorCoordinate.Y && editorColumn == editorCoordinate.X)
									break; //HACK: should iterate through range

								editorLine = editorCoordinate.Y;
								editorColumn = editorCoordinate.X;
								coordinate = new Point(column, line);
							}
							#endregion
						}
					}
					#endregion

					#region Update breakpoint position to new calculated values.
					// Uses ChangeEventArgs rather than SuppressDirtyChangeEventArgs, so a moved
					// position is reported as a real change, as the editor setters do.
					if(editorLine != this.editorLine ||
						editorColumn != this.editorColumn)
					{
						//update breakpoint position to new calculated values.
						this.editorColumn = editorColumn;
						this.editorLine = editorLine;
						OnChanged(new ChangeEventArgs(this));
					}
					#endregion

					#region Create a new cor debug breakpoint based on file coordinates.
					DebugCodeBreakpoint dbgCodeBreakpoint = null;
					try
					{
						DebugDocumentPosition documentPosition = new DebugDocumentPosition(document, (uint)coordinate.Y, (uint)coordinate.X);
						dbgCodeBreakpoint = new DebugCodeBreakpoint(documentPosition);
						// Hooked before the entry is added so disposal from elsewhere removes it
						// from the list.
						dbgCodeBreakpoint.Disposed += debugCodeBreakpoint_Disposed;
						dbgCodeBreakpoint.Active = this.active;
						debugCodeBreakpoints.Add(dbgCodeBreakpoint);
					}
						#region catch(COMException)
					catch(COMException error)
					{
						ErrorReportingLogger.ReportNonfatalException(error);
						// Undoes the add and the hook; the handler is unhooked before Dispose so
						// the Disposed event does not run DisposeCorBreakpoint.
						if(dbgCodeBreakpoint != null)
						{
							debugCodeBreakpoints.Remove(dbgCodeBreakpoint);
							dbgCodeBreakpoint.Disposed -= debugCodeBreakpoint_Disposed;
							dbgCodeBreakpoint.Dispose();
						}
					}
					#endregion
					#endregion
				}
				#endregion
			}
		}

		/// <summary>
		/// Unregisters each entry from the debugger but leaves the list intact; a COMException
		/// stops the loop for the remaining entries, yet the event is still raised.
		/// </summary>
		internal void RemoveBreakpoint(CorDebugger corDebugger)
		{
			if(disposed == true)
				throw new ObjectDisposedException("this");

			if(corDebugger == null)
				throw new ArgumentNullException("corDebugger");

			try
			{
				foreach(DebugCodeBreakpoint dbgCodeBrkpt in debugCodeBreakpoints)
				{
					corDebugger.CorDebuggerImpl.RemoveBreakpoint(dbgCodeBrkpt);
				}
			}
			catch(COMException error)
			{
				ErrorReportingLogger.ReportNonfatalException(error);
			}

			OnChanged(new SuppressDirtyChangeEventArgs(this));
		}

		/// <summary>
		/// Registers each entry and then copies the current Active state onto it; a COMException
		/// skips the remaining entries.
		/// </summary>
		internal void AddBreakpoint(CorDebugger corDebugger)
		{
			if(disposed == true)
				throw new ObjectDisposedException("this");

			if(corDebugger == null)
				throw new ArgumentNullException("corDebugger");

			try
			{
				foreach(DebugCodeBreakpoint dbgCodeBrkpt in debugCodeBreakpoints)
				{
					corDebugger.CorDebuggerImpl.AddBreakpoint(dbgCodeBrkpt);
					dbgCodeBrkpt.Active = this.Active;
				}
			}
			catch(COMException error)
			{
				ErrorReportingLogger.ReportNonfatalException(error);
			}

			OnChanged(new SuppressDirtyChangeEventArgs(this));
		}

		#endregion

		#region Properties

		/// <summary>
		/// Indicates whether the breakpoint is valid or not.
		/// </summary>
		/// <remarks> A valid breakpoint is one that has a corresponding managed instruction in code. </remarks>
		/// <value> true if breakpoint is bindable to code during execution, false otherwise. </value>
		public override bool IsValid
		{
			get
			{
				if(disposed == true)
					throw new ObjectDisposedException("this");

				// True as soon as any one location is bound; an empty list gives false.
				foreach(DebugCodeBreakpoint dbgCodeBrkpt in debugCodeBreakpoints)
				{
					if(dbgCodeBrkpt.IsValid)
						return true;
				}
				
				return false;
			}
		}

		/// <summary>
		/// Gets the number of hits this breakpoint has been encountered thus far, cleared on re-process.
		/// </summary>
		public override int CurrentHits
		{
			get
			{
				if(disposed == true)
					throw new ObjectDisposedException("this");

				return currentHits;
			}
		}

		/// <summary>
		/// Gets the line where this breakpoint can be at.
		/// </summary>
		public override int EditorLine
		{
			get
			{
				if(disposed == true)
					throw new ObjectDisposedException("this");

				return editorLine;
			}
			set
			{
				if(disposed == true)
					throw new ObjectDisposedException("this");

				// The event is raised only when the value actually changes.
				if(editorLine != value)
				{
					editorLine = value;
					OnChanged(new ChangeEventArgs(this));
				}
			}
		}

		public override int EditorColumn
		{
			get
			{
				if(disposed == true)
					throw new ObjectDisposedException("this");
				return editorColumn;
			}
			set
			{
				if(disposed == true)
					throw new ObjectDisposedException("this");

				// The event is raised only when the value actually changes.
				if(editorColumn != value)
				{
					editorColumn = value;
					OnChanged(new ChangeEventArgs(this));
				}
			}
		}

		/// <summary>
		/// Throws once any runtime breakpoint exists, since their positions were computed from the
		/// current editor coordinates.
		/// </summary>
		private void ValidateBreakpointState()
		{
			if(disposed == true)
				throw new ObjectDisposedException("this");

			if(debugCodeBreakpoints.Count > 0)
				throw new InvalidOperationException("Cannot change breakpoint information when cor-debugger breakpoint is initialized.");
		}

		public override IDocumentEditor DocumentEditor
		{
			get
			{
				if(disposed == true)
					throw new ObjectDisposedException("this");

				return documentEditor;
			}
		}

		public override bool Active
		{
			get
			{
				if(disposed == true)
					throw new ObjectDisposedException("this");
				return this.active;
			}
			set
			{
				if(disposed == true)
					throw new ObjectDisposedException("this");

				// The field is set before propagation, so a COMException part way leaves the flag
				// and later entries out of step while the change event still fires.
				if(this.active != value)
				{
					this.active = value;
					try
					{
						foreach(DebugCodeBreakpoint dbgCodeBrkpt in debugCodeBreakpoints)
						{
							dbgCodeBrkpt.Active = value;
						}
					}
					catch(COMException error)
					{
						ErrorReportingLogger.ReportNonfatalException(error);
					}
					OnChanged(new ChangeEventArgs(this));
				}
			}
		}

		#endregion

		#region Hits and Coordinates

		/// <summary>
		/// Raises a plain change event, whereas ResetHit suppresses the dirty flag.
		/// </summary>
		internal override void AddHit()
		{
			if(disposed == true)
				throw new ObjectDisposedException("this");

			currentHits++;
			OnChanged(new ChangeEventArgs(this));
		}

		internal override void ResetHit()
		{
			if(disposed == true)
				throw new ObjectDisposedException("this");

			currentHits = 0;
			OnChanged(new SuppressDirtyChangeEventArgs(this));
		}

		/// <summary>
		/// Sets both coordinates and raises a single event, unlike setting EditorLine and
		/// EditorColumn separately, which can raise two.
		/// </summary>
		public override void UpdateEditorCoordinates(int line, int column)
		{
			if(disposed == true)
				throw new ObjectDisposedException("this");

			if(editorColumn != column || editorLine != line)
			{
				editorLine = line;
				editorColumn = column;
				OnChanged(new ChangeEventArgs(this));
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// The sender is cast directly, so a non-DebugCodeBreakpoint sender throws; the handler
		/// unhooks itself and then removes the entry with broadcasting.
		/// </summary>
		private void debugCodeBreakpoint_Disposed(object sender, EventArgs e)
		{
			DebugCodeBreakpoint dbgCodeBreakpoint = (DebugCodeBreakpoint)sender;
			if(dbgCodeBreakpoint != null)
				dbgCodeBreakpoint.Disposed -= debugCodeBreakpoint_Disposed;

			DisposeCorBreakpoint(dbgCodeBreakpoint, true);
		}

		#endregion
	}
}
