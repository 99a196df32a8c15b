using System;
using MELMEREN.Debugging;
using MELMEREN.IDE.DocumentManagement;

namespace MELMEREN.IDE.Debugger
{
	/// <summary>
	/// Shows where the debuggee stands: whenever the debugger stops or another frame becomes
	/// current, it opens the current frame's source and marks the frame's span (the execution point
	/// on the innermost frame, the current frame on a caller). The mark is removed when the
	/// debuggee goes on, terminates or is detached.
	/// </summary>
	public class CorDebuggerNavigator
	{
		private readonly CorDebugger corDebugger;
		private DebugThread preferDebugThread;
		private IDocumentEditor markedEditor;
		private object markHandle;

		internal CorDebuggerNavigator(CorDebugger corDebugger)
		{
			if (corDebugger == null)
				throw new ArgumentNullException("corDebugger");
			this.corDebugger = corDebugger;
			corDebugger.Stopped += new EventHandler(corDebugger_Stopped);
			corDebugger.CurrentStackFrameChanged += new EventHandler(corDebugger_CurrentStackFrameChanged);
			corDebugger.Started += new EventHandler(corDebugger_Left);
		}

		/// <summary>
		/// The thread to make current at the next stop (the one that finished a step or hit a
		/// breakpoint) instead of the first thread; used once.
		/// </summary>
		public DebugThread PreferDebugThread
		{
			get { return preferDebugThread; }
			set { preferDebugThread = value; }
		}

		/// <summary>
		/// Removes the mark of the current frame, if any.
		/// </summary>
		public void UnmarkSelection()
		{
			if (markedEditor != null)
			{
				markedEditor.UnmarkSelection(markHandle);
			}
			markedEditor = null;
			markHandle = null;
		}

		private void corDebugger_Stopped(object sender, EventArgs e)
		{
			if (preferDebugThread != null)
			{
				IThread thread = corDebugger.CorDebuggerController.FromDebugThread(preferDebugThread);
				preferDebugThread = null;
				if (thread != null)
				{
					// Setting the thread raises CurrentStackFrameChanged, which marks its frame.
					corDebugger.CurrentThread = thread;
					return;
				}
			}
			MarkCurrentFrame();
		}

		private void corDebugger_CurrentStackFrameChanged(object sender, EventArgs e)
		{
			MarkCurrentFrame();
		}

		private void corDebugger_Left(object sender, EventArgs e)
		{
			UnmarkSelection();
		}

		/// <summary>
		/// Opens the current frame's source and marks its span; a frame without symbols leaves
		/// nothing marked.
		/// </summary>
		private void MarkCurrentFrame()
		{
			UnmarkSelection();
			IStackFrame frame = corDebugger.CurrentStackFrame;
			if (frame == null || frame.IsDisposed || !frame.HasDebugInfo)
			{
				return;
			}
			frame.NavigateTo();
			IDocumentEditor editor = frame.DocumentEditor;
			if (editor == null)
			{
				return;
			}
			MarkSelectionStyle style = frame.IsOnTop ? MarkSelectionStyle.DebuggerExecutionPoint : MarkSelectionStyle.DebuggerCurrentFrame;
			markHandle = editor.MarkSelection(frame.EditorLocationStart, frame.EditorLocationEnd, style);
			markedEditor = editor;
		}
	}
}
