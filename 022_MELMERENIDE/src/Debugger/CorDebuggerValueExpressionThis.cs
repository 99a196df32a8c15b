/*
 * Specializes the variable expression for a function's this parameter: the base variable handling
 * is reused unchanged and only the completion classification is overridden.
 */
using System;

using MELMEREN.Diagnostics;
using MELMEREN.Debugging;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Data;
using MELMEREN.CodeCompletion;


namespace MELMEREN.IDE.Debugger {
	/// <summary>
	/// Represents a 'this' parameter of a function available through CoreCLR debugging.
	/// </summary>
	internal class CorDebuggerValueExpressionThis : CorDebuggerValueExpressionVariable {
		public CorDebuggerValueExpressionThis(CorDebuggerStackFrame stackFrame, DebugVariableValue variableValue) :
		base(stackFrame, variableValue) { }

		public override CodeCompletionClassification Classification {
			get {
				if(disposed) throw new ObjectDisposedException("this");

				// The receiver is classified as a local variable, unlike ordinary arguments, which
				// report Parameter.
				return CodeCompletionClassification.LocalVariable;
			}
		}
	}
}
