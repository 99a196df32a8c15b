using System;

namespace MELMEREN
{
	public abstract class DisposableObject : IDisposable
	{
		protected bool disposed;
		private bool disposing;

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
			bool wasDisposed;
			lock (this)
			{
				wasDisposed = disposed;
				disposing = true;
				try
				{
					Dispose (true);
				}
				finally
				{
					disposing = false;
				}
				GC.SuppressFinalize (this);
			}
			if (!wasDisposed)
				OnDisposed (EventArgs.Empty);
		}

		#endregion

		protected virtual void Dispose (bool disposing)
		{
			disposed = true;
		}

		/// <summary>
		/// Called once, after the first explicit Dispose has released the object (not from the
		/// finalizer).
		/// </summary>
		protected virtual void OnDisposed (EventArgs e)
		{
		}

		#region IDisposableObject Members

		public bool IsDisposed
		{
			get
			{
				return disposed;
			}
		}

		/// <summary>
		/// True while an explicit Dispose runs.
		/// </summary>
		public bool IsDisposing
		{
			get
			{
				return disposing;
			}
		}

		#endregion
	}
}
