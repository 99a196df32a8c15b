using System;

namespace MELMEREN.IDE
{
	public abstract class DisposableObject : IDisposable
	{
		protected bool disposed;

		/// <summary>
		/// The finalizer calls Dispose(false), so overrides must not touch other managed objects
		/// when disposing is false.
		/// </summary>
		~DisposableObject()
		{
			lock (this)
			{
				Dispose (false);
			}
		}

		protected void CheckDisposed()
		{
			if (this.disposed)
				throw new ObjectDisposedException ("this");
		}

		#region IDisposable Members

		/// <summary>
		/// The lock serialises Dispose with the finalizer and with other members that lock on this.
		/// </summary>
		public void Dispose()
		{
			lock (this)
			{
				Dispose (true);
				GC.SuppressFinalize (this);
			}
		}

		#endregion

		protected virtual void Dispose (bool disposing)
		{
			disposed = true;
		}

		#region IDisposableObject Members

		public bool IsDisposed
		{
			get
			{
				return disposed;
			}
		}

		#endregion
	}
}
