/*
 * Specializes the variable expression for a function parameter: the constructor passes everything
 * to the base variable expression, and only the completion classification is overridden, reported
 * here as Parameter.
 */
using System;

using MELMEREN.Diagnostics;
using MELMEREN.Debugging;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Data;
using MELMEREN.CodeCompletion;


namespace MELMEREN.IDE.Debugger {
	/// <summary>
	/// Represents a parameter of a function available through CoreCLR debugging.
	/// </summary>
	internal class CorDebuggerValueExpressionArgument : CorDebuggerValueExpressionVariable {
		public CorDebuggerValueExpressionArgument(CorDebuggerStackFrame stackFrame, DebugVariableValue variableValue) :
		base(stackFrame, variableValue) { }

		public override CodeCompletionClassification Classification {
			get {
				// Reading the classification after disposal throws instead of returning a kind.
				if(disposed) throw new ObjectDisposedException("this");

				return CodeCompletionClassification.Parameter;
			}
		}
	}
}
