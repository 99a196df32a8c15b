/*
 * Declares a debugger stack frame and a read-only indexed collection of frames. A frame names its
 * method and module, and gives the start and end of its code in both file and editor coordinates,
 * together with the editor. It links to its thread, its debugger and the frames it calls and was
 * called by. Arguments, locals, the current instance and the result of ExecuteExpression are all
 * value expression collections.
 */
using System;
using System.Collections;
using System.Drawing;

using MELMEREN.TextDocument;

using Db = MELMEREN.IDE.DocumentManagement;

namespace MELMEREN.IDE.Debugger
{
    public interface IStackFrame : IDisposable
	{
		string MethodName { get; }
		bool IsDisposed {get;}

		string MethodFullName { get; }
	
        /// <summary>
        /// The name of the module.
        /// </summary>
        string ModuleName { get; }

        /// <summary>
        /// The module containing the function executing in this stack frame.
        /// </summary>
        string Module {get;}

        /// <summary>
        /// Navigates to this stackframe.
        /// </summary>
        void NavigateTo(); 
        
		Point FileLocationStart { get; }
		Point FileLocationEnd { get; }
		Point EditorLocationStart { get; }
		Point EditorLocationEnd { get; }
		Db.IDocumentEditor DocumentEditor { get; }
		string FileName { get; }
		string Language { get; }
		uint ILOffset { get; }
        bool HasDebugInfo { get; }

		IDebugger Debugger { get; }
		bool IsOnTop { get; }
		
	    IThread Thread { get; }
	    
	    bool IsCurrent { get; }
		IStackFrame CalleeStackFrame { get;}
		IStackFrame CallerStackFrame { get;}

	    IValueExpressionCollection Arguments { get; }
	    IValueExpressionCollection Locals { get; }
	    IValueExpressionCollection CurrentInstance { get; }

	    IValueExpressionCollection ExecuteExpression(string statement);
	}

    public interface IStackFrameCollection : IEnumerable
    {
        int Count { get; }
        IStackFrame this[int index] { get; }
        object SyncRoot { get; }
    }
}
