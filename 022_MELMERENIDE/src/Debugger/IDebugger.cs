/*
 * Declares the IDE's debugger service and two enumerations it uses. The service starts a process,
 * reports whether it is debugging or stopped and the BreakReason of the last break, and drives
 * execution by stepping, going, breaking, stopping, running to the cursor and setting the next
 * statement. Most of these have an overload taking a flag whose parameter name begins with
 * WaitFor. It also exposes the threads, the current thread and stack frame, the breakpoints, the
 * hex display and input modes and the output listeners, with events for the run state and for
 * changes to those selections.
 */
using System;
using System.Windows.Forms;

using MELMEREN.TextDocument;
using MELMEREN.XUtility;

using MELMEREN.IDE.CodeNavigator;
using MELMEREN.IDE.DocumentManagement;

namespace MELMEREN.IDE.Debugger
{
    public enum BreakReason
    {
        Break,        
        Step,         
        Breakpoint,
        ExceptionThrown,
        ProcessExit,
        FirstThreadCreate,
        ExceptionNotHandled        
    }

    /// <summary>
    /// Values are numbered from zero explicitly, so each keeps its integer if members move.
    /// </summary>
    public enum CorDebuggerErrorMessageEnum
    {
	    UnableToBreak=0,
	    UnableToRun=1,
	    UnableToStopDebugging=2,
	    UnableToStep=3
    }

	public interface IDebugger : IXService
	{
		bool IsDebugging { get; }
		
		void RunProcess(string app, string cmdLine, string defaultDir);
		void RunProcess(string app, string cmdLine, string defaultDir, bool value);
		
		MELMEREN.IDE.Debugger.OutputListeners OutputListeners { get; }
		MELMEREN.IDE.Debugger.BreakReason BreakReason { get; }
		bool IsStopped { get; }

		event EventHandler Terminated;
		event EventHandler Detached;
		event EventHandler Starting;
	    event EventHandler HexDisplayModeChanged;
	    event EventHandler HexInputModeChanged;
        event EventHandler CurrentStackFrameChanged;
	    event EventHandler CurrentThreadChanged;

		void DetachAll();
		void StepInto();
		void StepInto(bool WaitForBreakOrEnd);
		void StepOver();
		void StepOver(bool WaitForBreakOrEnd);
		void StepOut();
		void StepOut(bool WaitForBreakOrEnd);
		void Go();
		void Go(bool WaitForBreakOrEnd);
		void Break();
		void Break(bool WaitForBreakMode);
		void Stop();
		void Stop(bool WaitForDesignMode);
		void SetNextStatement();
		void RunToCursor();
		void RunToCursor(bool WaitForBreakOrEnd);

	    IThreadCollection CurrentThreads { get; }
		IThread CurrentThread { get; set; }
	    IStackFrame CurrentStackFrame { get; set; }
	    bool HexDisplayMode { get; set; }
	    bool HexInputMode { get; set; }

		IBreakpointCollection Breakpoints { get; }
		IBreakpoint BreakpointLastHit { get; }
		IBreakpointCollection AllBreakpointsLastHit { get; }
	    event EventHandler Stopped;
	    event EventHandler Started;
	    IStackFrameCollection CurrentStackFrames { get; }
    }
}
