/*
 * Runs delegates either on one dedicated background thread fed from a shared queue, or directly on
 * the calling thread when that thread counts as safe. Every public Invoke and AsyncInvoke variant
 * goes through BeginCall, which runs the delegate inline or wraps it in a Call and queues it, with
 * priority calls at the front. Synchronous variants then block in WaitForComplete, which hands
 * back the result or rethrows the delegate's exception. The OnDefaultThread variants treat only
 * the dedicated thread as safe; the others also accept a thread registered through
 * CurrentThreadAsSafe.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;

namespace MELMEREN.Debugging
{
    [DebuggerNonUserCode]
    class SafeDispatcher : IDisposable
    {
        /// <summary>
        /// Pending calls, guarded by locking the list itself; ThreadProc waits on this monitor and
        /// BeginCall pulses it.
        /// </summary>
        readonly List<Call> queue;
        readonly SafeThreadChain safeThreadChain;
        
        public SafeDispatcher()
        {
            queue = new List<Call>();
            // The thread is created before the chain so the chain can recognise it, and it is
            // started only after its name, background flag and apartment state are set, since
            // SetApartmentState must precede Start.
            Thread defaultThread = new Thread(ThreadProc);
            safeThreadChain = new SafeThreadChain(defaultThread);
            defaultThread.Name = this.GetType().Name;
            defaultThread.IsBackground = true;
            defaultThread.SetApartmentState(ApartmentState.MTA);
            defaultThread.Start();
        }
        
        
        /// <summary>
        /// True only on the dispatcher's own thread.
        /// </summary>
        public bool IsOnDefaultThread {
            get { return safeThreadChain.IsThreadSafe(Thread.CurrentThread, false);  }
        }
        
        /// <summary>
        /// Also true on a thread currently registered through CurrentThreadAsSafe.
        /// </summary>
        public bool IsOnSafeThread {
            get { return safeThreadChain.IsThreadSafe(Thread.CurrentThread, true); }
        }
        
        /// <summary>
        /// Dispose the returned token on this same thread to end the registration; it is null when
        /// this thread is already the registered one, and then there is nothing to dispose.
        /// </summary>
        public IDisposable CurrentThreadAsSafe()
        {
            return safeThreadChain.AddUserSafeThread(Thread.CurrentThread);
        }
        
        public delegate void SingleArgMethodInvoker <TArg> (TArg e);
        
        /// <summary>
        /// On a safe thread the delegate runs inline; otherwise it is queued and this thread blocks
        /// until the dispatcher thread finishes it.
        /// </summary>
        public void Invoke(CodeDelegate code)
        {
            BeginCall(code, null, true, false).WaitForComplete();
        }
        
        public void Invoke (bool priority, CodeDelegate code)
        {
            BeginCall(code, null, true, priority).WaitForComplete();
        }
        
        public TResult Invoke <TResult> (CodeDelegate<TResult> code)
        {
            return (TResult) BeginCall(code, null, true, false).WaitForComplete();
        }
        
        public TResult Invoke <TResult> (bool priority, CodeDelegate<TResult> code)
        {
            return (TResult) BeginCall(code, null, true, priority).WaitForComplete();
        }
        
        /// <summary>
        /// Returns without waiting, so an exception thrown by the delegate stays inside the Call
        /// and never reaches the caller.
        /// </summary>
        public void AsyncInvokeOnDefaultThread<TEventArgs>(SafeDispatcher.SingleArgMethodInvoker<TEventArgs> eventInvoker, TEventArgs e)
            where TEventArgs : EventArgs
        {
            BeginCall(eventInvoker, new object[]{e}, false, false);
        }
        
        public void AsyncInvokeOnDefaultThread<TEventArgs>(bool priority, SafeDispatcher.SingleArgMethodInvoker<TEventArgs> eventInvoker, TEventArgs e)
            where TEventArgs : EventArgs
        {
            BeginCall(eventInvoker, new object[]{e}, false, priority);
        }
        
        /// <summary>
        /// args is passed to DynamicInvoke, so its length and types must match the delegate's
        /// parameters; the result comes back boxed.
        /// </summary>
        public object Invoke(bool priority, Delegate code, object[] args)
        {
            return BeginCall(code, args, true, priority).WaitForComplete();
        }
        
        public void InvokeOnDefaultThread<TEventArgs>(SafeDispatcher.SingleArgMethodInvoker<TEventArgs> eventInvoker, TEventArgs e)
            where TEventArgs : EventArgs
        {
            BeginCall(eventInvoker, new object[]{e}, false, false).WaitForComplete();
        }
        
        public void InvokeOnDefaultThread<TEventArgs>(bool priority, SafeDispatcher.SingleArgMethodInvoker<TEventArgs> eventInvoker, TEventArgs e)
            where TEventArgs : EventArgs
        {
            BeginCall(eventInvoker, new object[]{e}, false, priority).WaitForComplete();
        }
        
        public object InvokeOnDefaultThread(bool priority, Delegate code, object[] args)
        {
            return BeginCall(code, args, false, priority).WaitForComplete();
        }
        
        public void AsyncInvoke (bool priority, Delegate code, object[] args)
        {
             BeginCall(code, args, true, priority);
        }
        
        public void AsyncInvokeOnDefaultThread(bool priority, Delegate code, object[] args)
        {
            BeginCall(code, args, false, priority);
        }
        
        /// <summary>
        /// Takes the front call under the lock but executes it outside the lock, so other threads
        /// can keep queuing while it runs.
        /// </summary>
        private void ThreadProc()
        {
            while(true) {
                Call currentCall;
                lock(queue) {
                    // Rechecks the count after each wake-up because Wait can return while the
                    // queue is still empty.
                    while(queue.Count == 0) {
                        Monitor.Wait(queue);
                    }
                    currentCall = queue[0];
                    queue.RemoveAt(0);
                }
                currentCall.Execute();
            }
        }
        
        private Call BeginCall(Delegate method, object[] args, bool includeUserThreads, bool priority)
        {
            Thread currentThread = Thread.CurrentThread;
            Call call;
            if (safeThreadChain.IsThreadSafe(currentThread, includeUserThreads)) {
                // A non-priority call made on the dispatcher thread first drains the queue to keep
                // order: with A and B queued, a nested Invoke(C) runs A, B, then C. A priority
                // call skips the drain and runs at once.
                if (!priority && currentThread == safeThreadChain.DefaultThread) {
                    lock(queue) {
                        while (queue.Count > 0) {
                            call = queue[0];
                            queue.RemoveAt(0);
                            // This runs under the queue lock, so any thread trying to queue
                            // meanwhile blocks until the drain ends.
                            call.Execute();
                            try {
                                call.WaitForComplete();
                            } catch {
                                // A failure belongs to whoever queued that call, not to this caller.
                            }
                        }
                    }
                }
                // The inline call is run before returning, so WaitForComplete on it returns
                // immediately or rethrows.
                call = new Call(method, args);
                call.Execute();
            } else {
                call = new Call(method, args);
                lock (queue) {
                    if (!priority) {
                        queue.Add(call);                    
                    } else {
                        // Priority calls go to the front, so two queued as P1 then P2 run P2
                        // first.
                        queue.Insert(0, call);
                    }
                    // Wakes ThreadProc if it is waiting on an empty queue.
                    Monitor.PulseAll(queue);
                }
            }
            return call;
        }
        
        public void Dispose()
        {
            // Calls still in the queue are not run after this.
            safeThreadChain.DefaultThread.Abort();
        }
        
        [DebuggerNonUserCode]
        class SafeThreadChain
        {
            public readonly Thread DefaultThread;
            
            public SafeThreadChain(Thread defaultThread)
            {
                DefaultThread = defaultThread;
                userSafeThreadsReadLock = new object();
                userSafeThreadsWriteLock = new object();
            }
            
            /// <summary>
            /// The default thread is always safe; registered threads count only when
            /// includeUserThreads is true, found by walking the list under the read lock.
            /// </summary>
            public bool IsThreadSafe(Thread thread, bool includeUserThreads)
            {
                if (thread == DefaultThread) return true;
                if (includeUserThreads) {
                    lock(userSafeThreadsReadLock) {
                        for(UserSafeThread userSafe = userSafeThreads; userSafe != null; userSafe = userSafe.Next) {
                            if (thread == userSafe.Thread) {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
            
            public IDisposable AddUserSafeThread (Thread thread)
            {
                return UserSafeThread.New(this, thread);
            }
            
            /// <summary>
            /// The read lock guards reads and swaps of the list head. The write lock is taken in
            /// New and held until Dispose, so while one thread is registered, another thread
            /// calling CurrentThreadAsSafe blocks until that registration ends.
            /// </summary>
            readonly object userSafeThreadsReadLock;
            readonly object userSafeThreadsWriteLock;
            /// <summary>
            /// Head of a singly linked list of registrations, newest first.
            /// </summary>
            UserSafeThread userSafeThreads;
            
            [DebuggerNonUserCode]
            sealed class UserSafeThread: IDisposable
            {
                public readonly Thread Thread;
                public readonly UserSafeThread Next;
                readonly SafeThreadChain chain;
                
                /// <summary>
                /// On success the write lock stays held by the caller after return; it is released
                /// only in Dispose, or here on failure.
                /// </summary>
                public static UserSafeThread New (SafeThreadChain chain, Thread thread)
                {
                    Monitor.Enter(chain.userSafeThreadsWriteLock);
                    try {
                        lock(chain.userSafeThreadsReadLock) {
                            UserSafeThread next = chain.userSafeThreads;
                            // If thread T is already at the head, Enter raised T's lock count from
                            // 1 to 2 and this Exit brings it back to 1, so the existing
                            // registration keeps the lock and null is returned.
                            if (next != null && next.Thread == thread) {
                                // No change
                                Monitor.Exit(chain.userSafeThreadsWriteLock);
                                return null;
                            } else {
                                return chain.userSafeThreads = new UserSafeThread(chain, thread, next);
                            }
                        }
                    } catch {
                        Monitor.Exit(chain.userSafeThreadsWriteLock);
                        throw;
                    }
                }
                
                private UserSafeThread (SafeThreadChain chain, Thread thread, UserSafeThread next)
                {
                    this.chain = chain;
                    this.Thread = thread;
                    this.Next = next;
                }

                public void Dispose()
                {
                    // Only the head can be removed, and the final Exit must run on the thread that
                    // entered the write lock in New, or Monitor throws
                    // SynchronizationLockException.
                    if (chain.userSafeThreads != this) throw new InvalidOperationException();
                    lock(chain.userSafeThreadsReadLock) {
                        chain.userSafeThreads = this.Next;
                    }
                    Monitor.Exit(chain.userSafeThreadsWriteLock);
                }
            }
        }
        
        [DebuggerNonUserCode]
        class Call
        {
            readonly Delegate method;
            readonly object[] args;
            object result;
            Exception exception;
            
            readonly object isCompleteLock;
            bool isComplete;
            
            public Call(Delegate method, object[] args)
            {
                this.method = method;
                this.args = args;
                isCompleteLock = new object();
            }
            
            /// <summary>
            /// DynamicInvoke wraps an exception thrown by the target in a
            /// TargetInvocationException, so InnerException recovers the original. The finally
            /// block marks the call complete and wakes waiters even on failure.
            /// </summary>
            public void Execute()
            {
                try {
                    try {
                        result = method.DynamicInvoke(args);
                    } catch (Exception e) {
                        exception = e.InnerException;
                    }
                } finally {
                    lock (isCompleteLock) {
                        isComplete = true;
                        Monitor.PulseAll(isCompleteLock);
                    }
                }
            }
            
            /// <summary>
            /// The lock around the wait also makes result and exception, written by the executing
            /// thread, visible here before they are read.
            /// </summary>
            public object WaitForComplete()
            {
                lock (isCompleteLock) {
                    while(!isComplete) {
                        Monitor.Wait(isCompleteLock);
                    }
                }
                if (exception != null) throw exception;
                return result;
            }
        }
    }
}
