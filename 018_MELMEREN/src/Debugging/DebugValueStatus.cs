namespace MELMEREN.Debugging
{
	/// <summary>
	/// Whether a value of the debuggee could be read, and why not.
	/// </summary>
	/// <remarks>
	/// The IDE's debugger names some statuses without the Error prefix; those names stand for the
	/// same statuses.
	/// </remarks>
	public enum DebugValueStatus
	{
		/// <summary>The value was read.</summary>
		OK,
		/// <summary>The value is not known yet.</summary>
		Undefined,
		/// <summary>The object the value belongs to is no longer valid.</summary>
		Invalid,
		/// <summary>The variable does not live at the current position.</summary>
		OutOfScope,
		/// <summary>The value does not exist for this object (e.g. a field of null).</summary>
		NotApplicable,
		/// <summary>The value cannot be read in the current context.</summary>
		NotAvailableInThisContext,
		/// <summary>The value could not be retrieved.</summary>
		CannotRetrieveValue,
		/// <summary>Reading failed.</summary>
		Error,
		/// <summary>The evaluation threw an exception.</summary>
		ErrorException,
		/// <summary>The evaluation did not end in time.</summary>
		ErrorTimeout,
		/// <summary>The thread is not at a point where code can be evaluated.</summary>
		ErrorUnsafePoint,
		/// <summary>The frame is in a function prolog.</summary>
		ErrorInProlog,
		/// <summary>The frame runs native code.</summary>
		ErrorNativeCode,
		/// <summary>The frame runs optimized code.</summary>
		ErrorOptimizedCode,
		/// <summary>The thread waits, sleeps or joins.</summary>
		ErrorWaitSleepJoin,
		/// <summary>The thread is suspended.</summary>
		ErrorSuspended,
		/// <summary>The IL variable is not available at this point.</summary>
		ErrorILVarNotAvail,

		Valid = OK,
		Timeout = ErrorTimeout,
		UnsafePoint = ErrorUnsafePoint,
		InProlog = ErrorInProlog,
		NativeCode = ErrorNativeCode,
		OptimizedCode = ErrorOptimizedCode,
		WaitSleepJoin = ErrorWaitSleepJoin,
		Suspended = ErrorSuspended,
		ILVariableNotAvailable = ErrorILVarNotAvail,
	}
}
