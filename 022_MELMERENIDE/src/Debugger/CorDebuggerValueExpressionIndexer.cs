/*
 * Specializes the property expression for indexers so that no value is ever read. Retrieval gives
 * a null value with a CannotRetrieveValue status, the shown text is a fixed cannot-view-indexer
 * error, and the expression offers no child expressions.
 */
using System;

using MELMEREN.Debugging;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Data;


namespace MELMEREN.IDE.Debugger {
	/// <summary>
	/// Represents an indexer of an object available through CoreCLR debugging.
	/// </summary>
	internal class CorDebuggerValueExpressionIndexer : CorDebuggerValueExpressionProperty {
		public CorDebuggerValueExpressionIndexer(CorDebuggerStackFrame stackFrame, IDebugValue obj, DebugProperty debugIndexer) : base(stackFrame, obj, debugIndexer) { }

		protected override IDebugValue GetDebugValue(out DebugValueStatus resultKind) {
			if(disposed) throw new ObjectDisposedException("this");

			// The status is set before the null result, so callers get the reason along with it.
			resultKind = DebugValueStatus.CannotRetrieveValue;
			return null;
		}

		public override string Value {
			get {
				if(disposed) throw new ObjectDisposedException("this");

				return InvalidValueProvider.Error_CannotObtainValue_CannotViewIndexer;
			}
			// Assignments are ignored, so the shown value stays the error text.
			set {
				// No.
			}
		}

		public override bool HasValueExpressions {
			get {
				if(disposed) throw new ObjectDisposedException("this");
				
				return false;
			}
		}
	}
}
