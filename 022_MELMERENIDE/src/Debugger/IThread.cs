/*
 * Declares a debugged thread, with its id, name, priority, stack frames, a settable current frame
 * and a settable ThreadState, and a read-only indexed collection of threads.
 */
using System;
using System.Collections;
using System.Threading;

namespace MELMEREN.IDE.Debugger
{
    /// <summary>
    /// Inside this namespace this enum hides System.Threading.ThreadState, so ThreadState below
    /// means it.
    /// </summary>
    public enum ThreadState
    {
        Normal,        
        AlwaysFrozen,
        AlwaysRunning
    }

    public interface IThread : IDisposable
    {
        string FormatStackTrace();

	    IDebugger Debugger { get; }
	    IStackFrame CurrentStackFrame { get; set; }
	    IStackFrameCollection CurrentStackFrames { get; }
	    
        int ThreadID { get; }
        string Name { get; }
        ThreadPriority Priority { get;}
	    ThreadState ThreadState { get; set; }
	    bool StackFramesHasDebugInfo { get; }
	    bool IsDisposed { get; }
    }
    public interface IThreadCollection : IEnumerable
    {
        int Count { get; }
        IThread this[int index] { get; }
        object SyncRoot { get; }
    }
}
