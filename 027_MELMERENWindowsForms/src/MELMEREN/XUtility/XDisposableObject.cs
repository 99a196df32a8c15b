using System;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// A base for objects that own native or shared resources. Derived classes release them in
	/// <see cref="Dispose(bool)"/> and then call the base, which marks the object disposed; so
	/// <see cref="IsDisposed"/> is still false while they release.
	/// </summary>
	public abstract class XDisposableObject : IDisposable
	{
		private readonly object syncRoot = new object();
		private bool disposed;

		/// <summary>
		/// Disposing false: the object is being finalized and must not touch other managed objects.
		/// </summary>
		~XDisposableObject()
		{
			Dispose(false);
		}

		/// <summary>
		/// The lock of this object's state; <see cref="Dispose()"/> takes it too.
		/// </summary>
		public object SyncRoot
		{
			get { return this.syncRoot; }
		}

		public bool IsDisposed
		{
			get { return this.disposed; }
		}

		#region IDisposable Members

		public void Dispose()
		{
			lock (this.syncRoot)
			{
				Dispose(true);
			}
			GC.SuppressFinalize(this);
		}

		#endregion

		protected virtual void Dispose(bool disposing)
		{
			this.disposed = true;
		}
	}
}
