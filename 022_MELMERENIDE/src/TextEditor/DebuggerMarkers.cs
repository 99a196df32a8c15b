/*
 * Defines the colored text markers the debugger UI places in a document: yellow execution-point,
 * green current-frame and dark red breakpoint highlights, each with its own z-order.
 * BreakpointMarker keeps a debugger breakpoint in step with itself. Being added to the document's
 * effects installs a breakpoint in the IDebugger service, and being removed uninstalls it. When
 * the debugger drops the breakpoint, the marker is removed. Breakpoint changes move the marker and
 * copy its active state. The static GetBreakpointRegion helpers work out the span a breakpoint
 * covers on a line, from the first non-whitespace character to the line end.
 */
using System;
using System.Drawing;

using MELMEREN.SourceCode;
using MELMEREN.TextDocument;
using Document = MELMEREN.TextDocument.Document;

using MELMEREN.IDE.Debugger;
using MELMEREN.IDE.DocumentManagement;

namespace MELMEREN.IDE.TextEditor
{
	/// <summary>
	/// Summary description for DebuggerMarkers.
	/// </summary>
	public abstract class DebuggerMarker : ColorOverridingMarker
	{
		/// <summary>
		/// Shared base type, so the editor can strip every debugger highlight from a document by
		/// this one type.
		/// </summary>
		public DebuggerMarker(IMarkerGroup group, TextCoordinates start, TextCoordinates end, int zOrder, TextColorConfiguration configuration)
			: base(group, start, end, zOrder, configuration)
		{
		}
	} // class

	internal class ExecutionPointMarker : DebuggerMarker
	{
		private static readonly TextColorConfiguration DefaultTextConfiguration = new TextColorConfiguration(Color.Black, Color.Yellow);

		/// <summary>
		/// Z-order 50, between breakpoints at 45 and current-frame markers at 55.
		/// </summary>
		public ExecutionPointMarker(IMarkerGroup group, TextCoordinates start, TextCoordinates end)
			: base(group, start, end, 50, DefaultTextConfiguration)
		{
		}
	} // class

	internal class CurrentStackFrameMarker : DebuggerMarker
	{
		private static readonly TextColorConfiguration DefaultTextConfiguration = new TextColorConfiguration(Color.Black, Color.FromArgb(0, 255, 0));
		
		public CurrentStackFrameMarker(IMarkerGroup group, TextCoordinates start, TextCoordinates end)
			: base(group, start, end, 55, DefaultTextConfiguration)
		{
		}
	} // class

	public class BreakpointMarker : DebuggerMarker
	{
		private static readonly TextColorConfiguration EnabledTextConfiguration  = new TextColorConfiguration(Color.White, Color.DarkRed);
		/// <summary>
		/// A disabled breakpoint uses a transparent and light pink pair instead of white on dark
		/// red.
		/// </summary>
		private static readonly TextColorConfiguration DisabledTextConfiguration = new TextColorConfiguration(Color.Transparent, Color.LightPink);

		/// <summary>
		/// Clips against the whole document, from its start coordinates to its end coordinates.
		/// </summary>
		public static bool GetBreakpointRegion(Document document, TextCoordinates coords, out TextCoordinates markerStart, out TextCoordinates markerEnd)
		{
			if (document == null) throw new ArgumentNullException("document");
			bool result;
			using (document.SyncLock.AcquireWriter())
			{
				result = GetBreakpointRegion(document, document.StartCoordinates, document.EndCoordinates, coords, out markerStart, out markerEnd);
			}
			return result;
		}

		/// <summary>
		/// Returns true only when coords already lay inside the clip range. Otherwise coords move
		/// to the nearer bound and the region is still worked out, so both out values are always
		/// set.
		/// </summary>
		public static bool GetBreakpointRegion(Document document, TextCoordinates docClipStart, TextCoordinates docClipEnd, TextCoordinates coords, out TextCoordinates markerStart, out TextCoordinates markerEnd)
		{
			if (document == null) throw new ArgumentNullException("document");
			if (docClipEnd < docClipStart) throw new ArgumentOutOfRangeException("docClipEnd");

			bool result = false;
			
			using (document.SyncLock.AcquireWriter())
			using (document.Text.SyncLock.AcquireWriter())
			{
				ITextLineCollection lines = document.Text.Lines;
				using (lines.SyncLock.AcquireWriter())
				{
					docClipStart = document.ClipCoordinates(docClipStart);
					docClipEnd = document.ClipCoordinates(docClipEnd);

					if (coords < docClipStart)
						coords = docClipStart;
					else if (coords > docClipEnd)
						coords = docClipEnd;
					else
						result = true;

					// The line index is clamped to existing lines; with no lines it ends at 0 and
					// line stays null, which gives a region ending at (0,0).
					if (coords.Line >= lines.Count)
						coords.Line = lines.Count - 1;

					if (coords.Line < 0)
						coords.Line = 0;

					ITextLine line = (coords.Line < lines.Count) ? document.Text.Lines[coords.Line] : null;
					// Only on the first clip line does the scan begin at the clip start's
					// character; other lines begin at column 0.
					int textStart  = (coords.Line != docClipStart.Line) ? 0 : docClipStart.Character;
					int textEnd    = (line != null) ? line.Length : 0;

					// Skips leading whitespace; for the line "    x = 1;" the region runs from
					// character 4 to 10, and on a blank line start equals end.
					for (; textStart < textEnd && Char.IsWhiteSpace(line[textStart]); textStart++)
					{}

					markerStart = new TextCoordinates(coords.Line, textStart);
					markerEnd   = new TextCoordinates(coords.Line, textEnd);
				}
			}

			return result;
		}

		private static TextColorConfiguration GetTextConfiguration(bool enabled)
		{
			if (!enabled)
			{
				return DisabledTextConfiguration;
			}
			return EnabledTextConfiguration;
		}
		
		private readonly IDocumentEditor documentEditor;
		
		/// <summary>
		/// The debugger breakpoint is not created here; it is created only when the document
		/// reports this marker as added.
		/// </summary>
		public BreakpointMarker(AbstractTextDocumentEditor docEditor, IMarkerGroup group, TextCoordinates start, TextCoordinates end, bool enabled)
			: base(group, start, end, 45, GetTextConfiguration(enabled))
		{
			if (docEditor == null) throw new ArgumentNullException("docEditor");
			this.documentEditor = TransformDocumentEditorOnConstruction(docEditor);

			this.enabled = enabled;
			this.Configuration = GetTextConfiguration(this.enabled);

			this.Group.Document.Effects.Added   += new MarkerChangeEventHandler(manager_Added);
			this.Group.Document.Effects.Removed += new MarkerChangeEventHandler(manager_Removed);
		}

		private bool enabled;
		/// <summary>
		/// Changing the value recolors the marker and, once a breakpoint is installed, sets its
		/// Active flag to match.
		/// </summary>
		public bool Enabled
		{
			get
			{
                bool result;
                using (SyncLock.AcquireReader())
				{
					result = this.enabled;
				}
				return result;
			}
			set
			{
                using (SyncLock.AcquireWriter())
				{
					if (value != this.enabled)
					{
						this.enabled = value;
						this.Configuration = GetTextConfiguration(this.enabled);
						
						if (this.breakpoint != null)
						{
							this.breakpoint.Active = this.enabled;
						}
					}
				} // lock
			} // set
		}

		private bool unresolved;
		public bool Unresolved
		{
			get
			{
				bool result;
				using (SyncLock.AcquireReader())
				{
					result = this.unresolved;
				}
				return result;
			}
		}

		/// <summary>
		/// Debugger breakpoint mirrored by this marker; null while the marker is not installed or
		/// no IDebugger service exists.
		/// </summary>
		private IBreakpoint breakpoint;

		protected IDocumentEditor DocumentEditor
		{
			get {return this.documentEditor;}
		}

		/// <summary>
		/// Lets subclasses substitute the editor that breakpoints are registered against.
		/// </summary>
		protected virtual IDocumentEditor TransformDocumentEditorOnConstruction(AbstractTextDocumentEditor documentEditor)
		{
			return documentEditor;
		}

		/// <summary>
		/// Identity mapping here; subclasses override it when editor and document coordinates
		/// differ.
		/// </summary>
		protected virtual TextCoordinates EditorCoordinatesToDocumentCoordinates(TextCoordinates editorCoords)
		{
			return editorCoords;
		}

		protected virtual TextCoordinates DocumentCoordinatesToEditorCoordinates(TextCoordinates documentCoords)
		{
			return documentCoords;
		}

		protected virtual bool GetBreakpointMarkerRegion(TextCoordinates coords, out TextCoordinates markerStart, out TextCoordinates markerEnd)
		{
			return GetBreakpointRegion(this.Group.Document, coords, out markerStart, out markerEnd);
		}

		private void InstallBreakpoint()
		{
			// Does nothing if a breakpoint is already installed, and makes none when no debugger
			// service is found.
			if (this.breakpoint == null)
			{
				IDebugger debugger = (IDebugger)XUtility.XServiceManager.Services.GetService(typeof(IDebugger));
				if (debugger != null)
				{
					lock (debugger.Breakpoints.SyncRoot)
					{
						debugger.Breakpoints.Removed += new CollectionChangeHandler(this.breakpoints_Removed);

						TextCoordinates docCoords = this.EditorCoordinatesToDocumentCoordinates(this.Start);

						// The breakpoint goes at the marker's start, the first non-whitespace
						// character of the line, after mapping to document coordinates.
						this.breakpoint = Breakpoint.FromCodeLocation(this.documentEditor, docCoords.Line, docCoords.Character);
						this.breakpoint.Active = this.enabled;
						this.breakpoint.Changed += new ChangeEventHandler(this.breakpoint_Changed);

						debugger.Breakpoints.Add(this.breakpoint);

						// Unresolved means a debug session is running but the breakpoint is not
						// valid in it; outside debugging this sets it to false.
						this.unresolved = !this.breakpoint.IsValid && debugger.IsDebugging;
					}
				}
			}
		}

		private void UninstallBreakpoint()
		{
			if (this.breakpoint != null)
			{
				IDebugger debugger = (IDebugger)XUtility.XServiceManager.Services.GetService(typeof(IDebugger));
				if (debugger != null)
				{
					lock (debugger.Breakpoints.SyncRoot)
					{
						debugger.Breakpoints.Removed -= new CollectionChangeHandler(this.breakpoints_Removed);
						
						this.breakpoint.Changed -= new ChangeEventHandler(this.breakpoint_Changed);

						// Checked because the debugger may already have dropped the breakpoint, as
						// when breakpoints_Removed leads here.
						if (debugger.Breakpoints.Contains(this.breakpoint))
						{
							debugger.Breakpoints.Remove(this.breakpoint);
						}
						this.breakpoint = null;
						this.unresolved = false;
					}
				}
			}
		}
		
		private void manager_Added(object sender, MarkerChangeEventArgs e)
		{
			// Effects events fire for every marker in the document, so each handler acts only on
			// this one.
			if (e.Marker == this)
			{
                using (SyncLock.AcquireWriter())
				{
					InstallBreakpoint();
				}
			}
		}

		private void manager_Removed(object sender, MarkerChangeEventArgs e)
		{
			if (e.Marker == this)
			{
                using (SyncLock.AcquireWriter())
				{
					UninstallBreakpoint();
				}
			}
		}

		private void breakpoints_Removed(object sender, CollectionChangeArgs e)
		{
            using (SyncLock.AcquireWriter())
			{
				if (e.Item == this.breakpoint)
				{
					// If the Removed event has already uninstalled the breakpoint, the next call
					// finds breakpoint null and does nothing.
					this.Group.Document.Effects.Remove(this);
					UninstallBreakpoint();
				}
			}
		}

		private void breakpoint_Changed(object sender, ChangeEventArgs e)
		{
            using (SyncLock.AcquireWriter())
			{
				if (this.breakpoint != null)
				{
					TextCoordinates bpStart = new TextCoordinates(this.breakpoint.EditorLine, this.breakpoint.EditorColumn);
					TextCoordinates bpEnd;
					// The breakpoint's editor line and column are mapped and snapped again to the
					// code on that line, and the marker then moves there.
					this.GetBreakpointMarkerRegion(this.DocumentCoordinatesToEditorCoordinates(bpStart), out bpStart, out bpEnd);
					this.Move(bpStart, bpEnd);
					// Enabled writes back to the breakpoint only when its value changes, and then
					// writes the same value it just read.
					this.Enabled = this.breakpoint.Active;
				}

				IDebugger debugger = (IDebugger)XUtility.XServiceManager.Services.GetService(typeof(IDebugger));
				// Worked out again on each change, whether or not a breakpoint is still attached.
				this.unresolved = (this.breakpoint != null) && !this.breakpoint.IsValid && debugger.IsDebugging;
			}

			// The repaint is requested after the lock is released, once the marker may have moved
			// or changed color.
			this.InvokeRepaintRequest();
		}
	} // class BreakpointMarker
} // namespace
