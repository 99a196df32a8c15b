/*
 * Adapts a debugger-engine DebugThread to the IDE's Thread model, mapping its id, name, priority
 * and frozen state and keeping a lazily rebuilt list of stack-frame wrappers. UpdateFrames only
 * marks that list stale. The next read of CurrentStackFrames, StackFramesHasDebugInfo or
 * CurrentStackFrame rebuilds it by walking the engine's call chain through the debugger's
 * InvokeOnSafeThread. The rebuild reuses wrappers whose frames still match, disposes the rest and
 * creates new ones, so the list runs from outermost caller to innermost frame. The selected frame
 * defaults to the innermost one, and choosing another raises the debugger's change event when this
 * is the current thread.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Threading;
using MELMEREN.XUtility;
using MELMEREN.Debugging;
using System.Reflection;
using System.Runtime.InteropServices;

namespace MELMEREN.IDE.Debugger
{
	internal sealed class CorDebuggerThread: Thread
	{
		#region IThread Members

		public override ThreadState ThreadState
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");

				return threadState;
			}
			set
			{
				if (disposed)
					throw new ObjectDisposedException("this");

				// Only a real change touches the engine. AlwaysRunning is rejected, AlwaysFrozen
				// puts the engine thread on hold and Normal releases it, while any other value is
				// just stored.
				if (threadState != value)
				{
					if (value == ThreadState.AlwaysRunning)
						throw new NotImplementedException("ThreadState.AlwaysRunning is not implemented");

					threadState = value;
					switch (value)
					{
						case ThreadState.AlwaysFrozen:
							debugThread.DebugState = DebugThreadDebugState.Hold;
							break;
						case ThreadState.Normal:
							debugThread.DebugState = DebugThreadDebugState.Normal;
							break;
					}
				}
			}
		}
		#endregion


		private ThreadState threadState;
		private DebugThread debugThread;
		/// <summary>
		/// True once any frame in the rebuilt list has debug info; reset before each rebuild.
		/// </summary>
		private bool stackFramesHasDebugInfo;
		/// <summary>
		/// Set at construction and by UpdateFrames; the frame list is rebuilt on the next read only
		/// while this is set.
		/// </summary>
		private bool rebuildStackFrames;
		private StackFrameCollection currentStackFrames;
		private IStackFrame currentStackFrame;

		#region IDisposable Members

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			debugThread = null;
			currentStackFrame = null;

			if (currentStackFrames != null)
			{
				// Each frame wrapper is disposed before it leaves the list.
				while (currentStackFrames.Count > 0)
				{
					currentStackFrames[0].Dispose();
					currentStackFrames.RemoveAt(0);
				}
			}
			currentStackFrames = null;
		}

		#endregion

		internal void InternalSetCurrentStackFrame(IStackFrame stackFrame)
		{
			if (disposed)
				throw new ObjectDisposedException("this");

			currentStackFrame = stackFrame;
		}

		internal void UpdateFrames()
		{
			if (disposed)
				throw new ObjectDisposedException("this");

			rebuildStackFrames = true;
		}

		internal Debugging.Debugger CorDebuggerImpl
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");

				return ((CorDebugger) Debugger).CorDebuggerImpl;
			}
		}
		
		internal static MELMEREN.IDE.Debugger.Thread CreateThread(CorDebugger debugger, DebugThread debugThread)
		{
			if (debugger == null)
				throw new ArgumentNullException("debugger");
			if (debugThread == null)
				throw new ArgumentNullException("debugThrad");

			return new CorDebuggerThread(debugger, debugThread);
		}

		private CorDebuggerThread(CorDebugger debugger, DebugThread debugThread)
			: base(debugger)
		{
			if (debugThread == null)
				throw new ArgumentNullException("debugThread");

			this.debugThread = debugThread;
			this.rebuildStackFrames = true;
		}

		/// <summary>
		/// These are the exception types the engine may throw when a thread or frame is gone; they
		/// decide whether a wrapped TargetInvocationException counts as nonfatal.
		/// </summary>
		private bool CatchException(Exception exc)
		{
			return (exc is COMException || exc is ObjectDisposedException);
		}

		private void BuildCurrentStackFramesImpl()
		{
			DebugFrame currentDebugFrame;

			// A failed read of the current frame is logged and treated as an empty stack instead
			// of being thrown. A TargetInvocationException is absorbed only when it wraps one of
			// those same types.
			try
			{
				currentDebugFrame = debugThread.CurrentFrame;
			}
			catch (COMException exc)
			{
				ErrorReportingLogger.ReportNonfatalException(exc);
				currentDebugFrame = DebugFrame.Null;
			}
			catch (ObjectDisposedException exc)
			{
				ErrorReportingLogger.ReportNonfatalException(exc);
				currentDebugFrame = DebugFrame.Null;
			}
			catch (TargetInvocationException exc)
			{
				if (!CatchException(exc.InnerException))
					throw;
				ErrorReportingLogger.ReportNonfatalException(exc);
				currentDebugFrame = DebugFrame.Null;
			}


			// read the entire callstack
			List<DebugFrame> debugFrames = new List<DebugFrame>();
			// Walks outward through the callers and inserts each frame at the front, so
			// debugFrames ends up outermost first with the current frame last. A failing caller
			// lookup ends the walk with what was read so far.
			while (!currentDebugFrame.IsNull)
			{
				debugFrames.Insert(0, currentDebugFrame);
				try
				{
					currentDebugFrame = currentDebugFrame.CallerFrame;
				}
				catch (COMException exc)
				{
					ErrorReportingLogger.ReportNonfatalException(exc);
					currentDebugFrame = DebugFrame.Null;
				}
				catch (ObjectDisposedException exc)
				{
					ErrorReportingLogger.ReportNonfatalException(exc);
					currentDebugFrame = DebugFrame.Null;
				}
				catch (TargetInvocationException exc)
				{
					if (!CatchException(exc.InnerException))
						throw;
					currentDebugFrame = DebugFrame.Null;
					ErrorReportingLogger.ReportNonfatalException(exc);

				}

				// Caps the walk at 500 frames; since the walk starts at the current frame, these
				// are the 500 innermost ones.
				if (debugFrames.Count >= 500)
				{
					break;
				}
			}

			int index = 0;

			// update existing stack frames
			if (currentStackFrames.Count > 0)
			{
				while (index < debugFrames.Count && index < currentStackFrames.Count)
				{
					CorDebuggerStackFrame corDebuggerStackFrame = (CorDebuggerStackFrame) currentStackFrames[index];
					if (corDebuggerStackFrame.DebugFrame == debugFrames[index])
						corDebuggerStackFrame.Refresh();
					else
						break;
					if (!stackFramesHasDebugInfo && currentStackFrames[index].HasDebugInfo)
						stackFramesHasDebugInfo = true;
					++index;
				}

				// Everything after the first mismatch is disposed, since those wrappers belong to
				// a different call chain.
				while (index < currentStackFrames.Count)
				{
					currentStackFrames[index].Dispose();
					currentStackFrames.RemoveAt(index);
				}
			}

			// create the rest
			while (index < debugFrames.Count)
			{
				// index advances only after creation succeeds. On a recognised failure the list
				// keeps the frames built so far and the loop stops.
				try
				{
					IStackFrame stackFrame = CorDebuggerStackFrame.CreateStackFrame((CorDebugger) Debugger, this, debugFrames[index]);
					++index;
					currentStackFrames.Add(stackFrame);

					if (!stackFramesHasDebugInfo && stackFrame.HasDebugInfo)
						stackFramesHasDebugInfo = true;
				}
				catch (COMException exc)
				{
					ErrorReportingLogger.ReportNonfatalException(exc);
					break;
				}
				catch (ObjectDisposedException exc)
				{
					ErrorReportingLogger.ReportNonfatalException(exc);
					break;
				}
				catch (TargetInvocationException exc)
				{
					if (!CatchException(exc.InnerException))
					{
						throw;
					}
					ErrorReportingLogger.ReportNonfatalException(exc);
					break;
				}
			}
		}

		private void BuildCurrentStackFrames()
		{
			if (disposed)
				throw new ObjectDisposedException("this");

			if (!rebuildStackFrames)
				return;

			// Cleared before the walk, so a skipped or failed walk is not retried until
			// UpdateFrames is called again.
			rebuildStackFrames = false;
			stackFramesHasDebugInfo = false;

			if (currentStackFrames == null)
				currentStackFrames = new StackFrameCollection();

			// Dropping the selection makes the CurrentStackFrame getter pick the innermost frame
			// of the new list.
			this.currentStackFrame = null;

			// With a disposed engine thread nothing is walked and the existing list is kept as it
			// is.
			if (debugThread.IsDisposed)
				return;

			CorDebuggerImpl.InvokeOnSafeThread(new CodeDelegate(BuildCurrentStackFramesImpl));
		}

		#region IThread Members

		public override IStackFrameCollection CurrentStackFrames
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");

				if (rebuildStackFrames)
					BuildCurrentStackFrames();

				return currentStackFrames;
			}
		}

		public override bool StackFramesHasDebugInfo
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");

				if (rebuildStackFrames)
					BuildCurrentStackFrames();

				return stackFramesHasDebugInfo;
			}
		}

		public override IStackFrame CurrentStackFrame
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");

				if (rebuildStackFrames)
					BuildCurrentStackFrames();

				// The default selection is the last entry, which is the innermost frame.
				if (currentStackFrame == null &&
					currentStackFrames != null &&
					currentStackFrames.Count > 0)
				{
					currentStackFrame = currentStackFrames[currentStackFrames.Count - 1];
				}

				return currentStackFrame;
			}
			set
			{
				if (disposed)
					throw new ObjectDisposedException("this");

				if (currentStackFrame != value)
				{
					// Null is rejected only when it differs from the current selection, and the
					// new frame must be in this thread's rebuilt list.
					if (value == null)
						throw new ArgumentNullException("value");
					if (rebuildStackFrames)
						BuildCurrentStackFrames();

					if (!currentStackFrames.Contains(value))
						throw new ArgumentOutOfRangeException("Stack frame is not valid for this location");

					currentStackFrame = value;
					// The change event is raised only when this is the debugger's current thread.
					if (this == this.Debugger.CurrentThread)
						((CorDebugger) Debugger).OnCurrentStackFrameChanged(EventArgs.Empty);
				}
			}
		}

		public override int ThreadID
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");

				// A disposed engine thread reports 0 here, an empty name and Normal priority
				// rather than throwing.
				if (debugThread.IsDisposed)
					return 0;
				return debugThread.Id;
			}
		}

		public override string Name
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");

				if (debugThread.IsDisposed)
					return "";
				return debugThread.Name;
			}
		}
		
		public override ThreadPriority Priority
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");

				if (debugThread.IsDisposed)
					return ThreadPriority.Normal;
				// The engine's seven levels fold into five: Idle joins Lowest and TimeCritical
				// joins Highest; any other value throws.
				switch (debugThread.Priority)
				{
					case DebugThreadPriority.Idle:
					case DebugThreadPriority.Lowest:
						return ThreadPriority.Lowest;
					case DebugThreadPriority.BelowNormal:
						return ThreadPriority.BelowNormal;
					case DebugThreadPriority.Normal:
						return ThreadPriority.Normal;
					case DebugThreadPriority.AboveNormal:
						return ThreadPriority.AboveNormal;
					case DebugThreadPriority.Highest:
					case DebugThreadPriority.TimeCritical:
						return ThreadPriority.Highest;

					default:
						throw new ArgumentOutOfRangeException("value", debugThread.Priority.ToString());
				}
			}
		}

		#endregion

		internal DebugThread DebugThread
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");
				return debugThread;
			}
		}

		internal IStackFrame NextFrame(CorDebuggerStackFrame frame)
		{
			if (disposed)
				throw new ObjectDisposedException("this");
			if (frame == null)
				throw new ArgumentNullException("frame");

			// Reading the property rather than the field triggers a pending rebuild first.
			if (CurrentStackFrames == null)
				return null;

			int index = currentStackFrames.IndexOf(frame);
			// Because the list runs outermost to innermost, the next entry is the frame this one
			// called; at the innermost end the result is null.
			if (index + 1 >= currentStackFrames.Count)
				return null;

			return currentStackFrames[index + 1];
		}

		internal IStackFrame PrevFrame(CorDebuggerStackFrame frame)
		{
			if (disposed)
				throw new ObjectDisposedException("this");
			if (frame == null)
				throw new ArgumentNullException("frame");

			if (CurrentStackFrames == null)
				return null;

			int index = currentStackFrames.IndexOf(frame);
			// The previous entry is this frame's caller; at the outermost end the result is null.
			if (index - 1 < 0)
				return null;

			return currentStackFrames[index - 1];
		}
	}
}
