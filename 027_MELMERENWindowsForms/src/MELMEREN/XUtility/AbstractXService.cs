using System;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// A base for services. It records initialisation and disposal itself, so a derived service
	/// only overrides what it prepares or releases.
	/// </summary>
	public abstract class AbstractXService : IXService, IDisposable
	{
		private bool initialized;
		private bool disposed;

		/// <summary>
		/// True after <see cref="InitializeService"/> and before <see cref="Dispose()"/>.
		/// Services that hold their state in a field override this to follow that field.
		/// </summary>
		public virtual bool IsInitialized
		{
			get { return this.initialized && !this.disposed; }
		}

		public bool IsDisposed
		{
			get { return this.disposed; }
		}

		/// <summary>
		/// Marks the service as initialised. Overrides call the base first and then prepare their
		/// own state.
		/// </summary>
		/// <exception cref="ObjectDisposedException">The service has been disposed.</exception>
		public virtual void InitializeService()
		{
			if (this.disposed)
			{
				throw new ObjectDisposedException(GetType().FullName);
			}
			this.initialized = true;
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		/// <summary>
		/// Overrides release their own state and then call the base, which marks the service
		/// disposed.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			this.disposed = true;
		}
	}
}
