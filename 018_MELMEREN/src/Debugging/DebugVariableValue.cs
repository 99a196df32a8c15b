/*
 * Pairs a debug variable with the result of evaluating it. Both are checked when paired, and the
 * value and status are then exposed through accessors that refuse use after disposal.
 */
using System;

namespace MELMEREN.Debugging
{
	public sealed class DebugVariableValue : DebugBaseObject
	{
		private readonly DebugVariable var;
		private readonly DebugValueResult result;

		internal DebugVariableValue(DebugVariable var, DebugValueResult result)
		{
			if (var == null)
				throw new ArgumentNullException("var");
			if (result == null)
				throw new ArgumentNullException("result");

			// Both inputs must be live when paired, so a disposed variable or result is rejected
			// rather than stored.
			if (var.IsDisposed)
				throw new ObjectDisposedException("var");
			if (result.IsDisposed)
				throw new ObjectDisposedException("result");

			this.var = var;
			this.result = result;
		}

		public DebugVariable Variable
		{
			get
			{
				if (IsDisposed)
					throw new ObjectDisposedException(GetType().FullName);

				return this.var;
			}
		}

		public IDebugValue Value
		{
			get
			{
				if (IsDisposed)
					throw new ObjectDisposedException(GetType().FullName);

				// Value and Status are read from the stored result on each call, not cached here.
				return this.result.Value;
			}
		}

		public DebugValueStatus Status
		{
			get
			{
				if (IsDisposed)
					throw new ObjectDisposedException(GetType().FullName);

				return this.result.Status;
			}
		}

		public DebugValueResult Result
		{
			get
			{
				if (IsDisposed)
					throw new ObjectDisposedException(GetType().FullName);

				return this.result;
			}
		}
	}
}
