using System;

namespace MELMEREN.Threading
{
	/// <summary>
	/// A lock that lets many threads read at once, or one thread write. Each acquire returns the
	/// object whose Dispose releases it, so callers write
	/// <c>using (x.SyncLock.AcquireReader()) { ... }</c>.
	/// </summary>
	public interface IReaderWriterLock
	{
		/// <summary>
		/// Takes the lock for reading; waits while another thread writes.
		/// </summary>
		/// <returns>The object that releases the lock when disposed.</returns>
		IDisposable AcquireReader();

		/// <summary>
		/// Takes the lock for writing; waits while other threads read or write.
		/// </summary>
		/// <returns>The object that releases the lock when disposed.</returns>
		IDisposable AcquireWriter();
	}
}
