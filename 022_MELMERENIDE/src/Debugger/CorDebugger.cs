/*
 * Wraps a debugger controller and its debugging engine behind the IDE's debugger service, and
 * keeps the IDE's view of whether the target is in break mode. InitializeService builds the
 * controller, breakpoint collection and output listeners. Until then, and again after Dispose, the
 * object counts as disposed, so public actions throw and internal notifications are ignored. Run,
 * step and break commands are forwarded to the engine, and a failure is reported in a localized
 * message box. The internal On* methods set the shared stopped flag and raise the matching events.
 * RunProcess starts a target either under the engine or as a plain process.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Microsoft.Win32;
using System.Collections.Specialized;
using MELMEREN;
using MELMEREN.XUtility;
using MELMEREN.Localization;
using MELMEREN.Windows.Forms;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Project;
using MELMEREN.IDE.Services;
using MELMEREN.IDE.Controls;

namespace MELMEREN.IDE.Debugger
{
	#region CorDebugger

	/// <summary>
	/// This class is responsible for the debugger.
	/// </summary>
    internal sealed class CorDebugger : MELMEREN.SourceCode.UserData.DataObject, IDebugger, IXService, IDisposable
	{
		/// <summary>
		/// Set once in the constructor and never null. It supplies the current solution and the
		/// SolutionChanged event that InitializeService subscribes to.
		/// </summary>
		private IIDEBackground ideBackground;
		public IIDEBackground IdeBackground
		{
			get
			{
				return this.ideBackground;
			}
		}

		/// <summary>
		/// Is 'true' if the debugger is stopped and 'false' if it's running.
		/// </summary>
		private bool stopped;
        /// <summary>
        /// Is 'true' if the debugger is stopped and 'false' if it is running.
        /// </summary>
        public bool IsStopped
        {
            get
            {
                return this.stopped;
            }
        }

        private System.EventHandler Terminated_EventHandler; // used for example when the 'stop' or 'detach' button is pushed or when the debugging detaches or stops.
        private System.EventHandler Detached_EventHandler; // used for example when the 'detach' button is pushed or when the debugging detaches (not stops), and realeases all resources, which includes breakpoints etc.
        /// <summary>
        /// These backing delegates are written under the instance lock by the event accessors
        /// below. The On* methods read them without that lock and invoke them on the caller's
        /// thread.
        /// </summary>
        private System.EventHandler Starting_EventHandler;
        private System.EventHandler HexDisplayModeChanged_EventHandler;
        private System.EventHandler HexInputModeChanged_EventHandler;
        private System.EventHandler Stopped_EventHandler;
        private System.EventHandler Started_EventHandler;
        private System.EventHandler CurrentStackFrameChanged_EventHandler;
        private System.EventHandler CurrentThreadChanged_EventHandler;

        /// <summary>
        /// MethodImplOptions.Synchronized on an instance accessor locks on this object. That is the
        /// same monitor Dispose takes, so subscribing and disposing do not interleave.
        /// </summary>
        public event System.EventHandler Terminated
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.Terminated_EventHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.Terminated_EventHandler -= value;
            }
        }

        /// <summary>
        /// This function is called from CorDebuggerImpl when the debugger has terminated.
        /// </summary>
        /// <param name="e"></param>
        internal void OnTerminate(System.EventArgs e)
        {
            // After disposal nothing is raised. Otherwise the session has ended, so IsStopped is
            // cleared before listeners run and they see the debugger as not in break mode.
            if (this.IsDisposed) return;

            this.stopped = false;
            if (this.Terminated_EventHandler != null)
            {
                Terminated_EventHandler(this, e);
            }
        }

        public event System.EventHandler Detached
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.Detached_EventHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.Detached_EventHandler -= value;
            }
        }

        /// <summary>
        /// This function is called from CorDebuggerImpl when it has detached to something that has been running.
        /// </summary>
        /// <param name="e"></param>
        internal void OnDetach(System.EventArgs e)
        {
            // Mirrors OnTerminate: it is ignored after disposal, clears the stopped flag, then
            // raises Detached.
            if (this.IsDisposed) return;

            this.stopped = false;
            if (this.Detached_EventHandler != null)
            {
                Detached_EventHandler(this, e);
            }
        }

        public event System.EventHandler Starting
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.Starting_EventHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.Starting_EventHandler -= value;
            }
        }

        /// <summary>
        /// Resets BreakReason to FirstThreadCreate, the same value a fresh instance starts with, so
        /// a new session does not report the previous session's reason. RunProcess calls this
        /// before it looks for an engine.
        /// </summary>
        private void OnDebuggerStarting(EventArgs e)
        {
            if (this.IsDisposed) return;

            this.stopped = false;
            this.breakReason = BreakReason.FirstThreadCreate;
            if (this.Starting_EventHandler != null)
            {
                this.Starting_EventHandler(this, e);
            }
        }

        public event System.EventHandler HexDisplayModeChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.HexDisplayModeChanged_EventHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.HexDisplayModeChanged_EventHandler -= value;
            }
        }

        public event System.EventHandler HexInputModeChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.HexInputModeChanged_EventHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.HexInputModeChanged_EventHandler -= value;
            }
        }

        public event System.EventHandler CurrentStackFrameChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.CurrentStackFrameChanged_EventHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.CurrentStackFrameChanged_EventHandler -= value;
            }
        }

        internal void OnCurrentStackFrameChanged(EventArgs e)
        {
            // The e argument is not passed on. Subscribers always receive EventArgs.Empty.
            if (IsDisposed) return;

            if (this.CurrentStackFrameChanged_EventHandler != null)
            {
                this.CurrentStackFrameChanged_EventHandler(this, EventArgs.Empty);
            }
        }

        public event System.EventHandler CurrentThreadChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.CurrentThreadChanged_EventHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.CurrentThreadChanged_EventHandler -= value;
            }
        }

        internal void OnCurrentThreadChanged(EventArgs e)
        {
            // Like the stack frame notification, this ignores e and raises the event with
            // EventArgs.Empty.
            if (IsDisposed) return;

            if (this.CurrentThreadChanged_EventHandler != null)
            {
                this.CurrentThreadChanged_EventHandler(this, EventArgs.Empty);
            }
        }

		/// <summary>
		/// Created for the current solution by InitializeService and replaced on each solution
		/// change. It is null while no solution is open.
		/// </summary>
		private SolutionIsDirtyTracker solutionIsDirtyTracker;

        /// <summary>
        /// The old tracker is released before the disposal check. After Dispose, a solution change
        /// therefore still frees the tracker but does not create a new one.
        /// </summary>
        private void ideBackground_SolutionChanged(object sender, EventArgs e)
        {
            if (this.solutionIsDirtyTracker != null)
            {
                this.solutionIsDirtyTracker.Dispose(); 
                this.solutionIsDirtyTracker = null;
            }

            if (IsDisposed) return;

            // A change to no solution leaves the tracker null.
            if (this.ideBackground.Solution != null)
            {
                this.solutionIsDirtyTracker = new SolutionIsDirtyTracker(this.ideBackground.Solution);
            }
        }

		private OutputListeners outputListeners;

        public OutputListeners OutputListeners
        {
            get
            {
                return this.outputListeners;
            }
        }

		/// <summary>
		/// The setter throws once disposed, and raises HexDisplayModeChanged only on a real change.
		/// Setting false twice raises nothing the second time.
		/// </summary>
		private bool hexDisplayMode;
        public bool HexDisplayMode
        {
            get
            {
                return this.hexDisplayMode;
            }
            set
            {
                CheckIsDisposed();

                if (value != this.hexDisplayMode)
                {
                    this.hexDisplayMode = value;
                    this.OnHexDisplayModeChanged(System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Same rules as hexDisplayMode: the setter checks disposal and raises HexInputModeChanged
        /// only when the value actually differs.
        /// </summary>
        private bool hexInputMode;

        public bool HexInputMode
        {
            get
            {
                return this.hexInputMode;
            }
            set
            {
                CheckIsDisposed();

                if (value != this.hexInputMode)
                {
                    this.hexInputMode = value;
                    this.OnHexInputModeChanged(System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The field is internal so other classes in this assembly can record why the target broke.
        /// This class only writes it when a session starts.
        /// </summary>
        internal BreakReason breakReason = BreakReason.FirstThreadCreate;
        public BreakReason BreakReason
        {
            get
            {
                return this.breakReason;
            }
        }

        /// <summary>
        /// Null until InitializeService runs. The collection is built with this debugger as its
        /// owner.
        /// </summary>
        private BreakpointCollection breakpoints;

        /// <summary>
        /// Its presence is the whole disposal state. It is null before InitializeService and after
        /// Dispose, and IsDisposed reports exactly that.
        /// </summary>
        private CorDebuggerController corDebuggerController;

        internal CorDebuggerController CorDebuggerController
        {
            get
            {
                return this.corDebuggerController;
            }
        }

        /// <summary>
        /// This can be null while the debugger is starting up.
        /// </summary>
        internal MELMEREN.Debugging.Debugger CorDebuggerImpl
        {
            get
            {
                // The controller is null before initialization and after disposal, so callers get
                // null instead of an exception.
                if (this.corDebuggerController == null) return null;
                return this.corDebuggerController.CorDebuggerImpl;
            }
        }

        /// <summary>
        /// Returns null under the same conditions as CorDebuggerImpl, without checking disposal.
        /// </summary>
        public CorDebuggerNavigator CorDebuggerNavigator
        {
            get
            {
                if (this.corDebuggerController == null) return null;
                return this.corDebuggerController.CorDebuggerNavigator;
            }
        }

        /// <summary>
        /// The base is given a null parent. No controller is created here, so the instance reports
        /// IsDisposed until InitializeService runs.
        /// </summary>
        public CorDebugger(IIDEBackground ideBackground)
            : base((MELMEREN.SourceCode.UserData.DataObject)null)
        {
            if (ideBackground == null) throw new ArgumentNullException("ideBackground");
            this.ideBackground = ideBackground;
        }

        /// <summary>
        /// Because disposal is judged by the controller, this also throws on an instance that was
        /// never initialized.
        /// </summary>
        private void CheckIsDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(this.GetType().FullName);
            }
        }

		public void DetachAll()
		{
			CheckIsDisposed();
		}

		/// <summary>
		/// The parameterless step, run, break and stop overloads all forward to their bool
		/// overloads with true.
		/// </summary>
		public void StepInto()
		{
			CheckIsDisposed();
			StepInto(true);
		}

		/// <summary>
		/// It does nothing, and reports nothing, when the target is not in break mode or no engine
		/// exists yet. A false result from the engine shows the UnableToStep message.
		/// </summary>
		public void StepInto(bool WaitForBreakOrEnd)
		{
			CheckIsDisposed();
            try
            {
                if (IsStopped && this.CorDebuggerImpl != null)
                {
                    // The engine's stopped thread is synchronized first, so the step applies to
                    // the thread the user selected rather than the one that last broke.
                    UpdateCorDebugStopThread();
                    if (CorDebuggerImpl.StepIn())
                    {
                        // On success the IDE switches to running and raises Started. Break mode
                        // returns only when OnDebuggerStopped is called.
                        this.OnDebuggerStarted(System.EventArgs.Empty);
                    }
                    else
                    {
                        CorDebuggerErrorMessage.ReportMessage(CorDebuggerErrorMessageEnum.UnableToStep);
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (System.Threading.ThreadInterruptedException)
            {
                throw;
            }
            catch (XThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                CorDebuggerErrorMessage.ReportMessage(CorDebuggerErrorMessageEnum.UnableToStep);
                if (ex is System.Reflection.TargetInvocationException)
                {
                    HandledExceptionForm.ShowHandledException(ex);
                }
                else
                {
                    throw;
                }
            }
        }

        public void StepOver()
		{
			CheckIsDisposed();
			StepOver(true);
		}

        /// <summary>
        /// Same flow as StepInto(bool), but it asks the engine to step over. It is a no-op when not
        /// stopped or when no engine exists.
        /// </summary>
        public void StepOver(bool WaitForBreakOrEnd)
        {
            CheckIsDisposed();
            try
            {
                if (IsStopped && this.CorDebuggerImpl != null)
                {
                    UpdateCorDebugStopThread();
                    if (CorDebuggerImpl.StepOver())
                    {
                        this.OnDebuggerStarted(System.EventArgs.Empty);
                    }
                    else
                    {
                        CorDebuggerErrorMessage.ReportMessage(CorDebuggerErrorMessageEnum.UnableToStep);
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (System.Threading.ThreadInterruptedException)
            {
                throw;
            }
            catch (XThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                CorDebuggerErrorMessage.ReportMessage(CorDebuggerErrorMessageEnum.UnableToStep);
                if (ex is System.Reflection.TargetInvocationException)
                {
                    HandledExceptionForm.ShowHandledException(ex);
                }
                else
                {
                    throw;
                }
            }
        }

        public void StepOut()
		{
			CheckIsDisposed();
			StepOut(true);
		}

        /// <summary>
        /// Copies the engine thread of the selected CorDebuggerThread into the engine's
        /// StoppedThread, and is skipped when there is no engine or no current thread. A current
        /// thread of another IThread type makes the cast throw InvalidCastException, which the step
        /// methods report and rethrow.
        /// </summary>
        private void UpdateCorDebugStopThread()
        {
            if (this.CorDebuggerImpl != null && this.CurrentThread != null && this.CorDebuggerImpl != null && (CorDebuggerThread)this.CurrentThread != null)
            {
                this.CorDebuggerImpl.StoppedThread = ((CorDebuggerThread)this.CurrentThread).DebugThread;
            }
        }

        /// <summary>
        /// Same flow as StepInto(bool), but it asks the engine to step out of the current frame.
        /// </summary>
        public void StepOut(bool WaitForBreakOrEnd)
        {
            CheckIsDisposed();
            try
            {
                if (IsStopped && this.CorDebuggerImpl != null)
                {
                    UpdateCorDebugStopThread();
                    if (CorDebuggerImpl.StepOut())
                    {
                        this.OnDebuggerStarted(System.EventArgs.Empty);
                    }
                    else
                    {
                        CorDebuggerErrorMessage.ReportMessage(CorDebuggerErrorMessageEnum.UnableToStep);
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (System.Threading.ThreadInterruptedException)
            {
                throw;
            }
            catch (XThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                CorDebuggerErrorMessage.ReportMessage(CorDebuggerErrorMessageEnum.UnableToStep);
                if (ex is System.Reflection.TargetInvocationException)
                {
                    HandledExceptionForm.ShowHandledException(ex);
                }
                else
                {
                    throw;
                }
            }
        }

        public void Go()
		{
			CheckIsDisposed();
			Go(true);
		}

        private bool IsValidState()
        {
            CheckIsDisposed();

            bool isDirtyTracked = this.solutionIsDirtyTracker != null && this.solutionIsDirtyTracker.IsDirtyTracked;
            return true;
        }

        /// <summary>
        /// While running, this is a no-op. While stopped, unlike the step methods, a missing engine
        /// is reported as UnableToRun, just as a false result from the engine's Go is.
        /// </summary>
        public void Go(bool WaitForBreakOrEnd)
        {
            CheckIsDisposed();
            try
            {
                if (IsValidState() == false) return;

				if (IsStopped)
				{
					// The null check comes first, so Go is never called on a missing engine; that
					// case falls into the else branch and shows the message.
					if (this.CorDebuggerImpl != null && this.CorDebuggerImpl.Go())
					{
						OnDebuggerStarted(System.EventArgs.Empty);
					}
					else
					{
						CorDebuggerErrorMessage.ReportMessage(CorDebuggerErrorMessageEnum.UnableToRun);
					}
				}
			}
			catch (System.Threading.ThreadAbortException)
			{
				throw;
			}
			catch (System.Threading.ThreadInterruptedException)
			{
				throw;
			}
			catch (XThreadAbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				CorDebuggerErrorMessage.ReportMessage(CorDebuggerErrorMessageEnum.UnableToRun);
				if (ex is System.Reflection.TargetInvocationException)
				{
					HandledExceptionForm.ShowHandledException(ex);
				}
				else
				{
					throw;
				}
			}
		}

        public void Break()
		{
			CheckIsDisposed();
			Break(true);
		}

        /// <summary>
        /// There is no break-mode check, so this may be called while running. The stopped flag is
        /// not changed here; it becomes true only through OnDebuggerStopped.
        /// </summary>
        public void Break(bool WaitForBreakMode)
        {
            CheckIsDisposed();
            try
            {
                // A missing engine and a refused BreakAll both end in the UnableToBreak message.
                if (this.CorDebuggerImpl == null || this.CorDebuggerImpl.BreakAll() == false)
                {
                    CorDebuggerErrorMessage.ReportMessage(CorDebuggerErrorMessageEnum.UnableToBreak);
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (System.Threading.ThreadInterruptedException)
            {
                throw;
            }
            catch (XThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                CorDebuggerErrorMessage.ReportMessage(CorDebuggerErrorMessageEnum.UnableToBreak);
                if (ex is System.Reflection.TargetInvocationException)
                {
                    HandledExceptionForm.ShowHandledException(ex);
                }
                else
                {
                    throw;
                }
            }
        }

        public void Stop()
		{
			CheckIsDisposed();
			Stop(true);
		}

        /// <summary>
        /// Asks the engine to end the session and passes true. A missing engine or a false result
        /// shows UnableToStopDebugging. The stopped flag is left as it is, and OnTerminate and
        /// OnDetach are the methods that clear it.
        /// </summary>
        public void Stop(bool WaitForDesignMode)
        {
            CheckIsDisposed();
            try
            {
                if (this.CorDebuggerImpl == null || this.CorDebuggerImpl.StopDebugging(true) == false)
                {
                    CorDebuggerErrorMessage.ReportMessage(CorDebuggerErrorMessageEnum.UnableToStopDebugging);
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (System.Threading.ThreadInterruptedException)
            {
                throw;
            }
            catch (XThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                CorDebuggerErrorMessage.ReportMessage(CorDebuggerErrorMessageEnum.UnableToStopDebugging);
                if (ex is System.Reflection.TargetInvocationException)
                {
                    HandledExceptionForm.ShowHandledException(ex);
                }
                else
                {
                    throw;
                }
            }
        }

        public void SetNextStatement()
		{
			CheckIsDisposed();
		}

		public void RunToCursor()
		{
			CheckIsDisposed();
		}

		public void RunToCursor(bool WaitForBreakOrEnd)
		{
			CheckIsDisposed();
		}

		/// <summary>
		/// Returns null before initialization and after disposal.
		/// </summary>
		public IThreadCollection CurrentThreads
		{
			get
			{
				if (this.corDebuggerController == null) return null;
				return this.corDebuggerController.CurrentThreads;
			}
		}

		/// <summary>
		/// The getter returns null without a controller. The setter requires a live instance in
		/// break mode; after CheckIsDisposed passes, the controller is known to be non-null.
		/// </summary>
		public IThread CurrentThread
		{
			get
			{
				if (this.corDebuggerController == null) return null;
				return this.corDebuggerController.CurrentThread;
			}
			set
			{
				CheckIsDisposed();
				if (!IsStopped)
				{
					throw new InvalidOperationException("Cannot set current stack frame when debugger isn't stopped.");
				}
                this.corDebuggerController.CurrentThread = value;
			}
		}

		/// <summary>
		/// Frames are read through the current thread, so the getter gives null whenever no thread
		/// is selected. The setter likewise needs break mode.
		/// </summary>
		public IStackFrame CurrentStackFrame
		{
			get
			{
				if (CurrentThread == null) return null;
				return CurrentThread.CurrentStackFrame;
			}
			set
			{
				CheckIsDisposed();
				if (!IsStopped)
				{
					throw new InvalidOperationException("Cannot set current stack frame when debugger isn't stopped.");
				}
				CurrentThread.CurrentStackFrame = value;
			}
		}

		/// <summary>
		/// Returns null when no thread is selected; otherwise it returns that thread's frame list.
		/// </summary>
		public IStackFrameCollection CurrentStackFrames
		{
			get
			{
				if (CurrentThread == null) return null;
				return CurrentThread.CurrentStackFrames;
			}
		}

		public IBreakpointCollection Breakpoints
		{
			get
			{
				return this.breakpoints;
			}
		}

		/// <summary>
		/// Each link of the chain is checked, so a missing controller or breakpoint controller
		/// gives null instead of throwing.
		/// </summary>
		public IBreakpoint BreakpointLastHit
		{
			get
			{
				if (this.corDebuggerController == null) return null;
				if (this.corDebuggerController.CorDebuggerBreakpointCotrollerImpl == null) return null;
                return this.corDebuggerController.CorDebuggerBreakpointCotrollerImpl.BreakpointLastHit;
			}
		}

		/// <summary>
		/// Uses the same null chain as BreakpointLastHit, but returns the whole set of breakpoints
		/// hit at the last stop.
		/// </summary>
		public IBreakpointCollection AllBreakpointsLastHit
		{
			get
			{
				if (this.corDebuggerController == null) return null;
				if (this.corDebuggerController.CorDebuggerBreakpointCotrollerImpl == null) return null;
                return this.corDebuggerController.CorDebuggerBreakpointCotrollerImpl.AllBreakpointsLastHit;
			}
		}

		/// <summary>
		/// Called after a successful run or step command: it leaves break mode and raises Started,
		/// unless the instance is disposed.
		/// </summary>
		internal void OnDebuggerStarted(System.EventArgs e)
		{
			if (IsDisposed) return;

            this.stopped = false;
			if (this.Started_EventHandler != null)
			{
				this.Started_EventHandler(this, e);
			}
		}

		/// <summary>
		/// This is the only place that sets stopped to true. A stop that arrives with no engine, or
		/// after the engine reports it has finished, is ignored, so an ended session never shows as
		/// being in break mode.
		/// </summary>
		internal void OnDebuggerStopped(System.EventArgs e)
		{
            if (IsDisposed) return;
            if (this.CorDebuggerImpl == null) return;
            if (this.CorDebuggerImpl.IsFinished) return;

            this.stopped = true;
            if (this.Stopped_EventHandler != null)
            {
                this.Stopped_EventHandler(this, e);
            }
        }

        /// <summary>
        /// Raised only from the HexDisplayModeChanged setter, and only after a real change.
        /// </summary>
        private void OnHexDisplayModeChanged(System.EventArgs e)
        {
            if (IsDisposed) return;

            if (this.HexDisplayModeChanged_EventHandler != null)
            {
                this.HexDisplayModeChanged_EventHandler(this, e);
            }
        }

        /// <summary>
        /// Raised only from the HexInputModeChanged setter, and only after a real change.
        /// </summary>
        private void OnHexInputModeChanged(System.EventArgs e)
        {
            if (IsDisposed) return;

            if (this.HexInputModeChanged_EventHandler != null)
            {
                this.HexInputModeChanged_EventHandler(this, e);
            }
        }

        public event System.EventHandler Stopped
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.Stopped_EventHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.Stopped_EventHandler -= value;
            }
        }

        public event System.EventHandler Started
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.Started_EventHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.Started_EventHandler -= value;
            }
        }

        /// <summary>
        /// Launches app either under the engine (debugging) or as an ordinary process. Failures are
        /// caught here and shown to the user instead of reaching the caller.
        /// </summary>
        public void RunProcess(string app, string cmdLine, string defaultDir, bool debugging)
        {
            try
            {
                // This check sits inside the try, so an ObjectDisposedException ends up in the
                // general catch and goes to Application.OnThreadException rather than to the
                // caller.
                this.CheckIsDisposed();

                // Do not remove MELMERENLoader variables, because instead of doing that, the user is presented with an error
                // message notifying about the dependency and instructing the user what to do. This applies to running
                // without debugging.

                if (debugging == true)
                {
                    // Starting is raised before the implementation is checked. If it is null, no
                    // process is launched. The state stays running until the target stops.
                    OnDebuggerStarting(System.EventArgs.Empty);
                    if (this.CorDebuggerImpl != null)
                    {
                        System.Collections.Specialized.StringDictionary environmentVariables = new StringDictionary();
                        this.CreateEnvironmentVariables(environmentVariables);
                        this.CorDebuggerImpl.DebugProcess(app, cmdLine, defaultDir);
                    }
                }
                else
                {
                    // Without debugging, the stopped flag and the debugger events are not touched
                    // at all.
                    ProcessStartInfo startInfo = new ProcessStartInfo(app, cmdLine);

                    // For an .exe file, UseShellExecute must be false for the environment settings
                    // to apply, and ProcessStartInfo requires that. The comparison ignores case,
                    // so "Tool.EXE" counts. Any other file, such as a .txt, is opened by the shell
                    // through its file association.
                    if (app.EndsWith(".exe", StringComparison.InvariantCultureIgnoreCase))
                    {
                        this.CreateEnvironmentVariables(startInfo.EnvironmentVariables);
                        startInfo.UseShellExecute = false;
                    }
                    else
                    {
                        startInfo.UseShellExecute = true;
                    }

                    startInfo.ErrorDialog = false; // so that the user is notified about all errors.
                    // defaultDir becomes the working directory in both the shell and non-shell
                    // launch paths.
                    startInfo.WorkingDirectory = defaultDir;
                    startInfo.WindowStyle = ProcessWindowStyle.Normal;
                    Process.Start(startInfo);
                }
            }
            catch (FileNotFoundException ex)
            {
                if (debugging == true)
                {
                    OnTerminate(EventArgs.Empty);
                }
                HandledExceptionForm.ShowHandledException(ex, HandledExceptionType.MiscellaneousError);
            }
            catch (UnauthorizedAccessException ex)
            {
                if (debugging == true)
                {
                    OnTerminate(EventArgs.Empty);
                }
                HandledExceptionForm.ShowHandledException(ex, HandledExceptionType.MiscellaneousError);
            }
            catch (Win32Exception ex)
            {
                if (debugging == true)
                {
                    OnTerminate(EventArgs.Empty);
                }
                HandledExceptionForm.ShowHandledException(ex, HandledExceptionType.MiscellaneousError);
            }
            catch (COMException ex)
            {
                if (debugging == true)
                {
                    OnTerminate(EventArgs.Empty);
                }
                HandledExceptionForm.ShowHandledException(ex, HandledExceptionType.MiscellaneousError);
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (System.Threading.ThreadInterruptedException)
            {
                throw;
            }
            catch (XThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Application.OnThreadException(ex);
            }
        }

        /// <summary>
        /// Writes the current UI culture name, for example "de-DE", to the user-scope variable
        /// MELMERENLoader_CultureInfo. A user-scope write persists in the user's registry
        /// environment and broadcasts a settings change, so the value is read first and written
        /// only when it differs.
        /// </summary>
        private void CreateEnvironmentVariables(System.Collections.Specialized.StringDictionary environmentVariables)
        {
            if (environmentVariables == null) throw new ArgumentNullException("environmentVariables");

            // this is required for the MELMEREN's external plugin loader DLL

            string variableName = "MELMERENLoader_CultureInfo";
            string newValue = LocalizationManager.CurrentUICulture.Name;
            if (Environment.GetEnvironmentVariable(variableName, EnvironmentVariableTarget.User) != newValue)
            {
                Environment.SetEnvironmentVariable(variableName, newValue, EnvironmentVariableTarget.User);
            }
        }

		/// <summary>
		/// This overload always launches under the debugger.
		/// </summary>
		public void RunProcess(string app, string cmdLine, string defaultDir)
		{
			RunProcess(app, cmdLine, defaultDir, true);
		}

		/// <summary>
		/// Safe to call more than once: the null check skips a second controller dispose.
		/// Afterwards IsDisposed is true, public actions throw and On* notifications do nothing.
		/// The initialized flag stays set, so InitializeService will not rebuild the controller.
		/// </summary>
		public void Dispose()
		{
            lock (this)
            {
                if (this.corDebuggerController != null)
                {
                    this.corDebuggerController.Dispose();
                }
                this.corDebuggerController = null;
            }
        }

		/// <summary>
		/// True both before InitializeService and after Dispose; there is no separate flag for
		/// either state.
		/// </summary>
		public bool IsDisposed
		{
			get
			{
				return this.corDebuggerController == null;
			}
		}

		/// <summary>
		/// Set once and never cleared, so InitializeService does its work only on the first call.
		/// </summary>
		private bool initialized;
		/// <summary>
		/// The steps run in this order: subscribe to solution changes, track the current solution,
		/// create the controller (which ends the disposed state), then create the breakpoints and
		/// output listeners. The stopped flag starts false.
		/// </summary>
		public void InitializeService()
		{
			if (!initialized)
			{
				initialized = true;
				this.ideBackground.SolutionChanged += new EventHandler(ideBackground_SolutionChanged);
				if (ideBackground.Solution != null)
				{
					this.solutionIsDirtyTracker = new SolutionIsDirtyTracker(this.ideBackground.Solution);
				}
				// The controller receives this instance before the breakpoint collection exists,
				// so Breakpoints is still null at that moment.
				this.corDebuggerController = new CorDebuggerController(this);
				this.breakpoints = new BreakpointCollection(this);
                this.outputListeners = new OutputListeners();
				this.stopped = false;
			}
		}

		public bool IsInitialized
		{
			get
			{
				return initialized;
			}
		}

		public bool IsDebugging
		{
			get
			{
                // When a controller exists but reports that no engine has been created, this
                // returns false without touching the engine property. Otherwise the separate
                // method below decides.
                if (this.corDebuggerController != null && this.corDebuggerController.CorDebuggerImplCreated == false) return false;
				return _IsDebugging();
			}
		}
		/// <summary>
		/// NoInlining keeps this body compiled as its own method, so the engine property is
		/// evaluated only when the guard above lets the call through. It returns true only if an
		/// engine exists and reports that it is debugging.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool _IsDebugging()
		{
			return (this.CorDebuggerImpl != null && this.CorDebuggerImpl.IsDebugging);
		}
	}

	#endregion

	#region CorDebuggerErrorMessage

	/// <summary>
	/// Static helper that turns a failed debugger command into a localized, modal error box.
	/// </summary>
	internal sealed class CorDebuggerErrorMessage
	{
		/// <summary>
		/// The private constructor leaves only the static ReportMessage in use.
		/// </summary>
		private CorDebuggerErrorMessage()
		{
		}

		/// <summary>
		/// Each known value maps to its own localization key under the class's full name.
		/// </summary>
		public static void ReportMessage(CorDebuggerErrorMessageEnum message)
		{
			string text;
			switch (message)
			{
			case CorDebuggerErrorMessageEnum.UnableToBreak:
                text = LocalizationManager.GetString("MELMEREN.IDE.Debugger.CorDebuggerErrorMessage.UnableToBreak");
				break;
			case CorDebuggerErrorMessageEnum.UnableToRun:
                text = LocalizationManager.GetString("MELMEREN.IDE.Debugger.CorDebuggerErrorMessage.UnableToRun");
				break;
			case CorDebuggerErrorMessageEnum.UnableToStopDebugging:
                text = LocalizationManager.GetString("MELMEREN.IDE.Debugger.CorDebuggerErrorMessage.UnableToStopDebugging");
				break;
			case CorDebuggerErrorMessageEnum.UnableToStep:
                text = LocalizationManager.GetString("MELMEREN.IDE.Debugger.CorDebuggerErrorMessage.UnableToStep");
				break;
			// An unknown value throws before any text is fetched or shown.
			default:
				throw new ArgumentOutOfRangeException("message", message.ToString());
			}
			// The box is modal and owned by the main form, so the calling command blocks until the
			// user presses OK. The hand icon marks it as an error.
			MessageBox.Show(ApplicationManager.ApplicationMainForm, text, ApplicationManager.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
	}

	#endregion
}
