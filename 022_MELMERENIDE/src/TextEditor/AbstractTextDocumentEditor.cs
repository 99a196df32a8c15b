/*
 * Base editor for text documents that adds debugger markup to the text. It places current-frame
 * and execution-point highlight markers, and it toggles breakpoint markers on a line. Each marker
 * change holds writer locks on the document, its text and its line collection, taken in that
 * order. Subclasses decide where a breakpoint may go through GetBreakpointTextRegion and may
 * supply another marker type through CreateBreakpointMarker. Disposing the editor removes the
 * debugger markers from the document.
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
	/// Summary description for AbstractTextDocumentEditor.
	/// </summary>
	public abstract class AbstractTextDocumentEditor : AbstractDocumentEditor
	{
		private readonly Document textDocument;

		/// <summary>
		/// Returns false when the line can hold no breakpoint; otherwise it gives the start and end
		/// of the new marker.
		/// </summary>
		protected abstract bool GetBreakpointTextRegion(int textLineIndex, out TextCoordinates start, out TextCoordinates end);

		public AbstractTextDocumentEditor(IDocument document, Document textDocument)
			: base(document)
		{
			if (textDocument == null)
				throw new ArgumentNullException("textDocument");

			this.textDocument = textDocument;
		}
		
		protected override void Dispose(bool disposing)
		{
			// Debugger markers are removed by type only on explicit disposal, not from a
			// finalizer.
			if (disposing)
				this.textDocument.Effects.Remove(typeof(DebuggerMarker));

			base.Dispose(disposing);
		}


		public Document TextDocument
		{
			get {return this.textDocument;}
		}

		public virtual IUndoRedoBufferController UndoRedoBufferController
		{
			get {return this.textDocument.UndoRedoBufferController;}
		}

		public override void UnmarkSelection(object uniqueHandle)
		{
			// The handles MarkSelection returns are the markers themselves; any other object,
			// including null, is ignored.
			DebuggerMarker marker = uniqueHandle as DebuggerMarker;
			if (marker != null)
				this.textDocument.Effects.Remove(marker);
		}

		public override object MarkSelection(Point pointStart, Point pointEnd, MarkSelectionStyle style)
		{
			using (this.textDocument.SyncLock.AcquireWriter())
			using (this.textDocument.Text.SyncLock.AcquireWriter())
			using (this.textDocument.Text.Lines.SyncLock.AcquireWriter())
			{
				// A Point carries X as column and Y as line, so the values are swapped into (line,
				// character) and clipped to the document before use.
				TextCoordinates start = this.textDocument.ClipCoordinates(new TextCoordinates(pointStart.Y, pointStart.X));
				TextCoordinates end   = this.textDocument.ClipCoordinates(new TextCoordinates(pointEnd.Y, pointEnd.X));

				switch (style)
				{
					case MarkSelectionStyle.DebuggerBreakpointCurrentFrame:
					case MarkSelectionStyle.DebuggerCurrentFrame:
						CurrentStackFrameMarker frameMarker = new CurrentStackFrameMarker(this.textDocument.MarkerGroup, start, end);
						this.textDocument.Effects.Add(frameMarker);
						return frameMarker;

					case MarkSelectionStyle.DebuggerBreakpointExecutionPoint:
					case MarkSelectionStyle.DebuggerExecutionPoint:
						ExecutionPointMarker executionMarker = new ExecutionPointMarker(this.textDocument.MarkerGroup, start, end);
						this.textDocument.Effects.Add(executionMarker);
						return executionMarker;

					// Active breakpoints get no highlight here, so null is returned, and passing
					// it to UnmarkSelection later does nothing.
					case MarkSelectionStyle.DebuggerBreakpointActive:
					default:
						return null;
				}
			}
		}

		public void ToggleBreakpoint(int textLineIndex)
		{
			using (this.textDocument.SyncLock.AcquireWriter())
			using (this.textDocument.Text.SyncLock.AcquireWriter())
			using (this.textDocument.Text.Lines.SyncLock.AcquireWriter())
			{
				TextCoordinates regionStart;
				TextCoordinates regionEnd;

				if (this.textDocument.FoldingManager.GetFoldAt(new TextCoordinates(textLineIndex, 0), out regionStart, out regionEnd) != null && regionStart.Line == textLineIndex)
				{
					regionStart.Character = 0;
					regionEnd = new TextCoordinates(regionEnd.Line + 1, 0);
				}
				else
				{
					regionStart = new TextCoordinates(textLineIndex, 0);
					regionEnd   = new TextCoordinates(regionStart.Line + 1, 0);
				}

				bool removed = false;
				IMarkerIndex index = this.textDocument.Effects.StartIndex;
				// Walks the start-ordered marker index from the entry FindNearest gives for
				// regionStart, and stops at the first marker starting at or after regionEnd.
				for (int i = index.FindNearest(regionStart, true); i < index.Count; i++)
				{
					AbstractMarker marker = index[i];
					if (marker.Start >= regionEnd)
						break;

					if (marker is BreakpointMarker)
					{
						this.textDocument.Effects.Remove(marker);
						removed = true;
					}
				}

				TextCoordinates bpStart;
				TextCoordinates bpEnd;
				// A breakpoint is added only when none was removed, which makes the call a toggle,
				// and only where the subclass reports a region for the line.
				if (!removed && this.GetBreakpointTextRegion(textLineIndex, out bpStart, out bpEnd))
				{
					BreakpointMarker breakpointMarker = this.CreateBreakpointMarker(bpStart, bpEnd, true);
					this.textDocument.Effects.Add(breakpointMarker);
				}
			}
		}

		/// <summary>
		/// Subclasses can override this to return a BreakpointMarker subtype; breakpoints made by
		/// toggling start enabled.
		/// </summary>
		protected virtual BreakpointMarker CreateBreakpointMarker(TextCoordinates bpStart, TextCoordinates bpEnd, bool enabled)
		{
			return new BreakpointMarker(this, this.textDocument.MarkerGroup, bpStart, bpEnd, enabled);
		}
	}
}
