using System;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// A service registered in <see cref="XServiceManager.Services"/>. The manager initialises a
	/// service when it is added, so a service is ready as soon as another one can find it.
	/// Implementers that hold resources add <see cref="IDisposable"/> themselves.
	/// </summary>
	public interface IXService
	{
		/// <summary>
		/// Whether <see cref="InitializeService"/> has run and the service is ready to use.
		/// </summary>
		bool IsInitialized { get; }

		/// <summary>
		/// Whether the service has been disposed.
		/// </summary>
		bool IsDisposed { get; }

		/// <summary>
		/// Prepares the service for use. Called by the manager when the service is added and not
		/// initialised yet.
		/// </summary>
		void InitializeService();
	}
}
