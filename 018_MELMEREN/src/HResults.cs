using System;
using System.Security;

namespace MELMEREN
{
    /// <summary>
    /// Defines some common HResult codes.
    /// </summary>
    internal static class HResults
    {
        #region Error Codes

        #region Standard Windows

        public const int E_NOTIMPL = unchecked((int)0x80004001);

        public const int E_FAIL = unchecked((int)0x80004005);

        #endregion

        /// <summary>
        /// Shared high word for the debugger failure codes below; for example errorBase + 0x1301
        /// gives 0x80131301.
        /// </summary>
        private const int errorBase = unchecked((int)0x80130000);

        /// <summary>
        /// The codes below are not in numeric order, so check the offset rather than the position
        /// when adding one.
        /// </summary>
        public const int CORDBG_E_PROCESS_TERMINATED = errorBase + 0x1301;

        public const int CORDBG_E_PROCESS_NOT_SYNCHRONIZED = errorBase + 0x1302;

        public const int CORDBG_E_IL_VAR_NOT_AVAILABLE = errorBase + 0x1304;

        public const int CORDBG_E_DEBUGGING_NOT_POSSIBLE = errorBase + 0x1346;

        public const int CORDBG_E_KERNEL_DEBUGGER_PRESENT = errorBase + 0x1348;

        public const int CORDBG_E_KERNEL_DEBUGGER_ENABLED = errorBase + 0x1347;

        public const int CORDBG_E_SUPERFLOUS_CONTINUE = errorBase + 0x132F;

        public const int CORDBG_E_BAD_THREAD_STATE = errorBase + 0x132D;

        /// <summary>
        /// This occurs when you try to do a func eval of a function that did not involve any JIT code.
        /// </summary>
        public const int CORDBG_E_FUNC_EVAL_BAD_START_POINT = errorBase + 0x1313;

        /// <summary>
        /// This occurs when you try to do CreateValueForType for a constant that is
        /// really a literal.
        /// </summary>
        public const int CORDBG_E_VARIABLE_IS_ACTUALLY_LITERAL = errorBase + 0x1334;

        public const int CORDBG_E_FUNC_EVAL_NOT_COMPLETE = errorBase + 0x1315;

        /// <summary>
        /// Success counterpart of errorBase with the severity bit clear, so statusBase + 0x1316
        /// gives 0x00131316.
        /// </summary>
        private const int statusBase = 0x00130000;

        /// <summary>
        /// A success code: the evaluation finished but produced no value, so it must not be handled
        /// as an error.
        /// </summary>
        public const int CORDBG_S_FUNC_EVAL_HAS_NO_RESULT = statusBase + 0x1316;

        /// <summary>
        /// The debugger can't get to a safe point on all threads. This is the code that
        /// the debugger will return if a thread is asked to do a unsafe operation. (E.g.
        /// - you asked the debugger to create a stack trace object, or evaluate a property).
        /// </summary>
        public const int CORDBG_E_ILLEGAL_AT_GC_UNSAFE_POINT = unchecked((int)0x80131c23);

        /// <summary>
        /// CORDBG_E_ILLEGAL_IN_OPTIMIZED_CODE is returned by the ICorDebugValue::GetAddress()
        /// and ICorDebugGenericValue::SetValue() when the value in question has its
        /// storage optimized away.
        /// </summary>
        public const int CORDBG_E_ILLEGAL_IN_OPTIMIZED_CODE = unchecked((int)0x80131c26);

        /// <summary>
        /// Returned by various Get functions when the value in
        /// question is unavailable because of prolog/epilog
        /// considerations.
        /// </summary>
        public const int CORDBG_E_ILLEGAL_IN_PROLOG = unchecked((int)0x80131c24);

        /// <summary>
        /// CORDBG_E_ILLEGAL_IN_NATIVE_CODE is returned by the ICorDebugValue::GetAddress() and ICorDebugGenericValue::SetValue() when the value is in a native code frame.
        /// </summary>
        public const int CORDBG_E_ILLEGAL_IN_NATIVE_CODE = unchecked((int)0x80131c25);

        #endregion

        #region Exception Codes

        /// <summary>
        /// Native exception codes; the unchecked casts keep their bit patterns as negative ints.
        /// </summary>
        public const int EXCEPTION_ACCESS_VIOLATION = unchecked((int)0xC0000005);

        public const int EXCEPTION_BREAKPOINT = unchecked((int)0x80000003);

        public const int EXCEPTION_DATATYPE_MISALIGNMENT = unchecked((int)0x80000002);

        public const int EXCEPTION_SINGLE_STEP = unchecked((int)0x80000004);

        /// <summary>
        /// Severity bits 01 make this an informational status, neither an error nor a success.
        /// </summary>
        public const int DBG_CONTROL_C = unchecked(0x40010005);
        
        #endregion
    }
}
