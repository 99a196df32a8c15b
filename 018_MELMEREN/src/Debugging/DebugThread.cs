/*
 * Wraps one ICorDebugThread and exposes its identity, debug and user state, OS priority, current
 * frame and managed Thread object, and starts function evaluations on it. Each COM access runs
 * inside debugger.safeDispatcher, and the delegates check IsDisposed again because the instance
 * may be disposed by the time they run. In that case they return fallback values such as
 * Suspended, Stopped, Idle or null instead of throwing. The thread owns an InvalidableAccuracyRoot
 * that its frame and thread-object providers report, so ForceUpdateFrames makes those wrappers
 * stale. Name stays cached until InternalUpdateName reads it again.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using MELMEREN.CorDebugApi;
using Process = System.Diagnostics.Process;
using Thread = System.Threading.Thread;

namespace MELMEREN.Debugging
{
    /// <summary>
    /// A managed thread.
    /// </summary>
    [CLSCompliant(false)]
    public sealed class DebugThread: DebugBaseObject, IComWrapper<ICorDebugThread> {
        readonly Debugger debugger;

        internal ICorDebugThread icdThread;
        /// <summary>
        /// Returned by the nested providers as their accuracy root; invalidating it marks the
        /// current frame and thread-object values stale.
        /// </summary>
        internal readonly InvalidableAccuracyRoot accuracyRoot;

        /// <summary>
        /// Built lazily by CurrentFrame and disposed together with this thread.
        /// </summary>
        DebugFrame currentFrame;
        /// <summary>
        /// Cached result of the m_Name lookup on the thread object's class, reused by later
        /// InternalUpdateName calls.
        /// </summary>
        DebugField threadNameField;
        /// <summary>
        /// Only InternalUpdateName sets this; until it runs, Name returns null.
        /// </summary>
        string name;
        int id;

        /// <summary>
        /// The constructor of <see cref="DebugThread"/>.
        /// </summary>
        /// <param name="debugger">The <see cref="Debugger"/>.</param>
        /// <param name="icdThread">The <see cref="ICorDebugThread"/>.</param>
        /// <exception cref="ArgumentNullException">One of the parameters is <see langword="null"/>.</exception>
        /// <exception cref="ObjectDisposedException"><paramref name="debugger"/> is disposing or disposed.</exception>
        internal DebugThread(Debugger debugger, ICorDebugThread icdThread) {
            if (debugger == null) throw new ArgumentNullException("debugger");
            if (icdThread == null) throw new ArgumentNullException("icdThread");
            if (debugger.IsDisposed) throw new ObjectDisposedException("debugger");

            this.debugger = debugger;
            this.icdThread = icdThread;

            // Read once here and cast from the unsigned value to int; Id never refreshes it.
            this.id = (int)Debugger.GetID(this.icdThread);

            accuracyRoot = new InvalidableAccuracyRoot();
        }

        /// <summary>
        /// Releases unmanaged resources and optionally releases managed resources.
        /// </summary>
        /// <param name="disposing"><see langword="true"/> to release both managed and unmanaged resources; <see
        /// langword="false"/> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing) {
            // Managed references are cleared only when disposing is true, while the COM reference
            // below is released either way.
            if (disposing) {
                this.name = null;
                this.threadNameField = null;
                if (this.currentFrame != null) {
                    currentFrame.Dispose();
                    currentFrame = null;
                }
            }

            if (this.icdThread != null) {
                // ReleaseComObject applies only to runtime callable wrappers, so any other
                // implementation is just dropped.
                if (Marshal.IsComObject(this.icdThread)) Marshal.ReleaseComObject(this.icdThread);
                this.icdThread = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets the <see cref="Debugger"/>.
        /// </summary>
        /// <exception cref="ObjectDisposedException">This <see cref="DebugThread"/> is disposing or disposed.</exception>
        public Debugger Debugger {
            get {
                if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

                return this.debugger;
            }
        }

        /// <summary>
        /// Gets the name of this thread. If the thread don't have any name, returns <see langword="null"/>.
        /// </summary>
        /// <exception cref="ObjectDisposedException">This <see cref="DebugThread"/> is disposing or disposed.</exception>
        public string Name {
            get {
                if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

                return this.name;
            }
        }

        /// <summary>
        /// Gets the unique identification of this thread.
        /// </summary>
        /// <exception cref="ObjectDisposedException">This <see cref="DebugThread"/> is disposing or disposed.</exception>
        public int Id {
            get {
                if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

                return this.id;
            }
        }

        /// <summary>
        /// Gets/sets the Debug state (Run, Suspend, etc.) for this thread.
        /// </summary>
        /// <exception cref="ObjectDisposedException">This <see cref="DebugThread"/> is disposing or disposed.</exception>
        public DebugThreadDebugState DebugState {
            get {
                if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

                // The cast relies on DebugThreadDebugState sharing numeric values with the thread
                // state that GetDebugState returns.
                return debugger.safeDispatcher.Invoke(delegate {
                    return IsDisposed ?
                               DebugThreadDebugState.Suspended :
                               (DebugThreadDebugState)icdThread.GetDebugState();
                });
            }
            set {
                if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

                // If disposal happened before the delegate ran, the new state is silently not
                // applied.
                debugger.safeDispatcher.Invoke(delegate {
                    if (IsDisposed) return;
                    icdThread.SetDebugState((CorDebugThreadState)value);
                });
            }
        }

        /// <summary>
        /// Gets the state of the thread.
        /// </summary>
        /// <exception cref="ObjectDisposedException">This <see cref="DebugThread"/> is disposing or disposed.</exception>
        public DebugThreadState State {
            get {
                if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

                // The user-state flags from GetUserState are cast straight to DebugThreadState, so
                // several set flags come through as one combined enum value.
                return debugger.safeDispatcher.Invoke(delegate {
                    return IsDisposed ?
                               DebugThreadState.Stopped :
                               (DebugThreadState)icdThread.GetUserState();
                });
            }
        }

        /// <summary>
        /// Gets the <see cref="Thread"/> priority.
        /// Change the thread priority is not implement.
        /// Use <see cref="GetProcessThread"/> to change the priority.
        /// </summary>
        /// <exception cref="ObjectDisposedException">This <see cref="DebugThread"/> is disposing or disposed.</exception>
        public DebugThreadPriority Priority {
            get {
                if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

                return debugger.safeDispatcher.Invoke(delegate {
                    if (IsDisposed) return DebugThreadPriority.Idle;

                    // GetHandle supplies the handle that NativeMethods.GetThreadPriority takes;
                    // its result is cast straight to DebugThreadPriority.
                    IntPtr ptr = this.icdThread.GetHandle();

                    return (DebugThreadPriority)NativeMethods.GetThreadPriority(ptr);
                });
            }
        }

        /// <summary>
        /// Gets a <see cref="ProcessThread"/> object.
        /// </summary>
        /// <returns>A <see cref="ProcessThread"/> object.</returns>
        /// <exception cref="ObjectDisposedException">This <see cref="DebugThread"/> is disposing or disposed.</exception>
        public ProcessThread GetProcessThread() {
            if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

            return debugger.safeDispatcher.Invoke(delegate {
                if (IsDisposed) return null;

                // Looks up the debuggee process by id and scans its OS threads one by one for the
                // id this COM thread reports; null means no current OS thread matches.
                Process process = Process.GetProcessById(debugger.ProcessId);
                ProcessThreadCollection processThreads = process.Threads;
                uint osThreadID = this.icdThread.GetID();

                int count = processThreads.Count;
                for (int i = 0; i < count; i++) {
                    ProcessThread processThread = processThreads[i];
                    // The int Id and the uint osThreadID are both widened to long for this
                    // comparison, so a large unsigned id cannot match a negative Id through
                    // wraparound.
                    if (processThread.Id == osThreadID) return processThread;
                }
                return null;
            });
        }

        /// <summary>
        /// Gets the <c>value</c> of the object for this thread.
        /// </summary>
        /// <returns>The value of the object for this <see cref="DebugThread"/>.</returns>
        /// <exception cref="ObjectDisposedException">This <see cref="DebugThread"/> is disposing or disposed.</exception>
        public IDebugValue GetThreadObjectValue() {
            if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

            // A new dynamic value is built on each call, bound to ThreadObjectProvider and so to
            // this thread's accuracy root; a Category of None is treated as no thread object and
            // becomes null.
            DebugValueDynamic result =
                debugger.safeDispatcher.Invoke(delegate { return new DebugValueDynamic(debugger, new ThreadObjectProvider(this)); });
            return result == null || result.Category == DebugTypeCategory.None ? null : result;
        }

        /// <summary>
        /// Gets the current frame.
        /// </summary>
        /// <returns>The current frame.</returns>
        /// <exception cref="ObjectDisposedException">This <see cref="DebugThread"/> is disposing or disposed.</exception>
        public DebugFrame CurrentFrame {
            get {
                if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

                // The frame is rebuilt only when missing or disposed; otherwise the same frame is
                // returned, and keeping it current is left to its provider and this thread's root.
                // A thread disposed during dispatch stores DebugFrame.Null.
                if (currentFrame == null || currentFrame.IsDisposed) {
                    debugger.safeDispatcher.Invoke(delegate {
                        if (IsDisposed) {
                            currentFrame = DebugFrame.Null;
                            return;
                        }
                        currentFrame = new DebugFrame(this, new ThreadCurrentFrameObjectProvider(this));
                    });
                }
                return this.currentFrame;
            }
        }

        /// <summary>
        /// Recomputes Name from the managed Thread object's m_Name field; a missing or null thread
        /// object, a value that is not an object, an absent field, or a field value that is not a
        /// non-null string all leave Name null.
        /// </summary>
        internal void InternalUpdateName() {
            if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

            IDebugValue threadValue = GetThreadObjectValue();
            if (threadValue == null || threadValue.Category != DebugTypeCategory.Object || threadValue.IsNull) {
                this.name = null;
                return;
            }
            // The field is cached only after a successful lookup, so a failed lookup is retried on
            // the next update.
            if (threadNameField == null) {
                threadNameField = threadValue.ValueType.Class.FindField("m_Name", true);
                if (threadNameField == null) {
                    this.name = null;
                    return;
                }
            }
            IDebugValue threadName = threadValue.GetObjectFieldValue(threadNameField);
            if (threadName == null || threadName.Category != DebugTypeCategory.String || threadName.IsNull) {
                this.name = null;
                return;
            }
            this.name = threadName.GetStringValue();
        }

        internal CorDebugChainReason GetActiveChainReason() {
            if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

            return debugger.safeDispatcher.Invoke(delegate {
                // Fetches the active chain on every call; CHAIN_NONE stands in when the thread was
                // disposed before the delegate ran.
                return IsDisposed ? CorDebugChainReason.CHAIN_NONE : this.icdThread.GetActiveChain().GetReason();
            });
        }

        /// <summary>
        /// Yields the IL offset range of the current sequence point: from is its offset and to is
        /// the next point's offset, or the method's code size for the last point. For offsets {0,
        /// 6, 14} and CodeSize 20, SPIndex 1 gives 6 to 14 and SPIndex 2 gives 14 to 20.
        /// </summary>
        internal void GetCPIPRange(out uint from, out uint to) {
            if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

            // Out parameters cannot be captured by an anonymous method, so the delegate writes to
            // locals that are copied out afterward; both stay 0 if the thread is disposed during
            // dispatch.
            uint resultTo = to = 0;
            uint resultFrom = from = 0;
            debugger.safeDispatcher.Invoke(delegate {
                if (IsDisposed) return;
                DebugMethod method = CurrentFrame.IPPos.Method;
                uint spIndex = CurrentFrame.IPPos.SPIndex;
                DebugMethodSequencePoints spPoints = method.SequencePoints;
                resultFrom = spPoints.Offset[spIndex];
                spIndex++;
                resultTo = spIndex < spPoints.Count ? spPoints.Offset[spIndex] : method.CodeSize;
            });
            from = resultFrom;
            to = resultTo;
        }

        internal void ForceUpdateFrames() {
            if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

            // Marks the shared root invalid so the current frame and thread-object values built on
            // it refetch at their next CheckDynamicObject call.
            accuracyRoot.Invalidate();
        }

        /// <summary>
        /// Returns null instead of throwing when the thread was disposed or CreateEval fails with a
        /// COM error, which EvaluateFunctionCall turns into DebugValueStatus.Error.
        /// </summary>
        internal ICorDebugEval GetEval() {
            if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

            return debugger.safeDispatcher.Invoke(delegate {
                if (IsDisposed)
                    return null;
                try {
                    return icdThread.CreateEval();
                } catch (COMException) {
                    // No Eval on the thread
                    return null;
                }
            });
        }

        internal DebugValueResult EvaluateFunctionCall(
            ICorDebugFunction func, ICorDebugType[] genArgs, bool stopOtherThreads, ICorDebugValue[] args) {

            if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
            if (func == null) throw new ArgumentNullException("func");

            // Cheap refusals come first: a debugger already marked as timed out, a suspended
            // thread, a thread in wait, sleep or join, or one at an unsafe point each return an
            // error status before any eval object is created.
            if (debugger.evalTimeOut) return new DebugValueResult(DebugValueStatus.ErrorTimeout);
            if (DebugState == DebugThreadDebugState.Suspended) return new DebugValueResult(DebugValueStatus.ErrorSuspended);
            // The user state is a flag set, so each condition is tested by masking rather than by
            // equality.
            CorDebugUserState userState = icdThread.GetUserState();
            if ((userState & CorDebugUserState.USER_WAIT_SLEEP_JOIN) != 0)
                return new DebugValueResult(DebugValueStatus.ErrorWaitSleepJoin);
            if ((userState & CorDebugUserState.USER_UNSAFE_POINT) != 0)
                return new DebugValueResult(DebugValueStatus.ErrorUnsafePoint);

            ICorDebugEval eval = GetEval();
            if (eval == null) return new DebugValueResult(DebugValueStatus.Error);

            // Null argument or type-argument arrays are passed with a count of 0.
            try {
                ((ICorDebugEval2)eval).CallParameterizedFunction(func, (uint)(genArgs != null ? genArgs.Length : 0), genArgs, (uint)(args != null ? args.Length : 0), args);
            } catch (COMException comException) {
                // Known failures to start the call map to statuses, with a bad start point and a
                // GC-unsafe point both reporting ErrorUnsafePoint; any other HRESULT is rethrown
                // with its original stack.
                switch (comException.ErrorCode) {
                    case HResults.CORDBG_E_PROCESS_TERMINATED:
                    case HResults.CORDBG_E_PROCESS_NOT_SYNCHRONIZED:
                        return new DebugValueResult(DebugValueStatus.Error);

                    case HResults.CORDBG_E_FUNC_EVAL_BAD_START_POINT:
                        return new DebugValueResult(DebugValueStatus.ErrorUnsafePoint);

                    case HResults.CORDBG_E_ILLEGAL_AT_GC_UNSAFE_POINT:
                        return new DebugValueResult(DebugValueStatus.ErrorUnsafePoint);

                    case HResults.CORDBG_E_ILLEGAL_IN_PROLOG:
                        return new DebugValueResult(DebugValueStatus.ErrorInProlog);

                    case HResults.CORDBG_E_ILLEGAL_IN_NATIVE_CODE:
                        return new DebugValueResult(DebugValueStatus.ErrorNativeCode);

                    case HResults.CORDBG_E_ILLEGAL_IN_OPTIMIZED_CODE:
                        return new DebugValueResult(DebugValueStatus.ErrorOptimizedCode);

                    default:
                        throw;
                }
            }

            // Once the call is set up, completion and the result come from debugger.Evaluate,
            // which receives stopOtherThreads.
            return debugger.Evaluate(eval, this, stopOtherThreads);
        }

        ICorDebugThread IComWrapper<ICorDebugThread>.ComObject {
            get { return icdThread; }
        }

        /// <summary>
        /// Supplies the first IL frame of the thread's active chain for CurrentFrame; a terminated
        /// or unsynchronized process or a bad thread state yields null rather than an exception,
        /// while other COM errors propagate.
        /// </summary>
        class ThreadCurrentFrameObjectProvider: DebugDynamicObject<ICorDebugILFrame,object>.IDynamicObjectProvider {
            readonly DebugThread thread;
            public ThreadCurrentFrameObjectProvider(DebugThread thread) {
                this.thread = thread;
            }

            public AccuracyRoot AccuracyRoot {
                get { return thread.accuracyRoot; }
            }

            public ICorDebugILFrame GetObject(out object status) {
                status = null;
                if (thread.IsDisposed)
                    return null;
                ICorDebugChain chain;
                try {
                    chain = thread.icdThread.GetActiveChain();
                } catch (COMException exception) {
                    switch (exception.ErrorCode) {
                        case HResults.CORDBG_E_PROCESS_TERMINATED:
                        case HResults.CORDBG_E_PROCESS_NOT_SYNCHRONIZED:
                        case HResults.CORDBG_E_BAD_THREAD_STATE:
                            return null;
                        default:
                            throw;
                    }
                }
                return DebugFrame.GetFirstILFrame(thread.debugger, chain);
            }
        }

        /// <summary>
        /// Supplies the managed Thread object for GetThreadObjectValue; status is always OK, and a
        /// bad thread state shows only as a null object.
        /// </summary>
        class ThreadObjectProvider: DebugDynamicObject<ICorDebugValue,DebugValueStatus>.IDynamicObjectProvider {
            readonly DebugThread thread;
            public ThreadObjectProvider(DebugThread thread) {
                this.thread = thread;
            }

            public AccuracyRoot AccuracyRoot {
                get { return thread.accuracyRoot; }
            }

            public ICorDebugValue GetObject(out DebugValueStatus status) {
                status = DebugValueStatus.OK;
                if (thread.IsDisposed)
                    return null;
                try {
                    return thread.icdThread.GetObject();
                } catch (COMException exception) {
                    switch (exception.ErrorCode) {
                        case HResults.CORDBG_E_BAD_THREAD_STATE:
                            return null;
                        default:
                            throw;
                    }
                }
            }
        }
    }
}
