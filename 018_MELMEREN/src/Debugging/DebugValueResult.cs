/*
 * Wraps an optional IDebugValue together with a status and owns the value, so disposing the result
 * disposes the value. Status defers to the wrapped value's status when the stored status is OK,
 * and ToString maps the effective status to a display string.
 */
using System;

namespace MELMEREN.Debugging
{
	[CLSCompliant(false)]
	public sealed class DebugValueResult : DebugBaseObject
	{
		#region Fields
		
		private readonly IDebugValue value;
		private readonly DebugValueStatus status;
		
		#endregion

		#region Constructors

		internal DebugValueResult(DebugValueStatus status) : this(null, status)
		{}
		
		internal DebugValueResult(IDebugValue value) : this(value, DebugValueStatus.OK)
		{}
		
		internal DebugValueResult(IDebugValue value, DebugValueStatus status)
		{
			this.value = value;
			this.status = status;
		}

		#endregion
		
		#region Dispose
		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The value is disposed only on explicit disposal, not when disposing is false.
				if (value != null)
					value.Dispose();
			}
			
			base.Dispose(disposing);
		}

		#endregion

		#region Properties
		
		public IDebugValue Value
		{
			get
			{
				if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

				return value;
			}
		}
		
		public DebugValueStatus Status
		{
			get
			{
				if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

				// A stored status other than OK wins; otherwise the value reports its own status.
				// For example, OK plus an OutOfScope value gives OutOfScope.
				return status != DebugValueStatus.OK ? status : value.Status;
			}
		}
		
		#endregion
		
		#region CallResult overrides

		public override string ToString()
		{
			if (IsDisposed) return "<error>";

			// Unlike Status, a present value always decides here, and a disposed value counts as
			// Error; the stored status is used only when value is null.
			switch (value != null ?
				value.IsDisposed ?
					DebugValueStatus.Error : value.Status :
				status)
			{
				case DebugValueStatus.OK:
					return value.FormatValue();
				case DebugValueStatus.OutOfScope:
					return "<out of scope>";
				case DebugValueStatus.NotApplicable:
					return "<not applicable>";
				case DebugValueStatus.ErrorException:
					return "<exception>";
				case DebugValueStatus.Error:
					return "<error>";
				case DebugValueStatus.ErrorTimeout:
					return "<timeout>";
				case DebugValueStatus.ErrorUnsafePoint:
					return "<no safe point>";
				case DebugValueStatus.ErrorInProlog:
					return "<in a function prolog>";
				case DebugValueStatus.ErrorNativeCode:
					return "<native code>";
				case DebugValueStatus.ErrorOptimizedCode:
					return "<optimized code>";
				case DebugValueStatus.ErrorWaitSleepJoin:
					return "<thread waiting>";
				case DebugValueStatus.ErrorSuspended:
					return "<thread suspended>";
				case DebugValueStatus.ErrorILVarNotAvail:
                    return "<not available>";
				// Any status without a label produces an empty string.
				default:
					return string.Empty;
			}
		}

		#endregion
	}
}
