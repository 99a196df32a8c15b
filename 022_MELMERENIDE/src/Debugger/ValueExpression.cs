/*
 * Abstract base for debugger value expressions: subclasses supply the type, name, value and child
 * expressions, while this class holds the owning debugger and returns it until the object is
 * disposed.
 */
using System;

namespace MELMEREN.IDE.Debugger
{
	/// <summary>
	/// Summary description for ValueExpression.
	/// </summary>
	public abstract class ValueExpression : DisposableObject, IValueExpression
	{
		#region IValueExpression Members

		public abstract string Type { get;}

		public abstract string Name { get; }

		public abstract string Value { get; set; }

		public abstract bool HasValueExpressions { get; }

		public abstract IValueExpressionCollection ValueExpressions { get; }

		public abstract bool IsValidValue { get; }

		#endregion

		private IDebugger debugger;

		public IDebugger Debugger
		{
			get
			{
				if (disposed)
				{
					throw new ObjectDisposedException("this");
				}
				return debugger;
			}
		}

		protected ValueExpression(IDebugger debugger) : base()
		{
			// The null check here means Debugger never returns null before disposal.
			if (debugger == null)
			{
				throw new ArgumentNullException("debugger");
			}
			this.debugger = debugger;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);
			// The debugger reference is dropped after base disposal runs, so a disposed expression
			// no longer holds it.
			debugger = null;
		}
	}
}
