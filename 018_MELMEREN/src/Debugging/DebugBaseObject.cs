/*
 * Debugger base type that adds a null-argument guard and raises its Disposed event after the
 * inherited disposal hook runs.
 */
using System;
using System.Security.Authentication.ExtendedProtection;
using System.Security.Permissions;

using Debug = System.Diagnostics.Debug;

namespace MELMEREN.Debugging
{
	public abstract class DebugBaseObject : DisposableObject
	{
		protected static T CheckForNull<T>(T arg, string paramName) where T : class
		{
			if (arg == null)
				throw new ArgumentNullException(paramName);
			return arg;
		}

		public event EventHandler Disposed;

		protected override void OnDisposed(EventArgs e)
		{
			base.OnDisposed(e);

			// The local copy keeps the handler from changing between the null check and the call.
			EventHandler handler = this.Disposed;
			if (handler != null)
				handler(this, e);
		}
	}
}
