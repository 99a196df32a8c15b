using System;
using System.Threading;

namespace MELMEREN.Threading
{
	/// <summary>
	/// A lock over one sync root: readers and writers alike take it one thread at a time. The
	/// thread that holds it can take it again.
	/// </summary>
	public class SyncRootReaderWriterLock : IReaderWriterLock
	{
		private readonly object syncRoot = new object();
		private readonly IDisposable releaser;

		public SyncRootReaderWriterLock()
		{
			this.releaser = new Releaser(this.syncRoot);
		}

		public IDisposable AcquireReader()
		{
			Monitor.Enter(this.syncRoot);
			return this.releaser;
		}

		public IDisposable AcquireWriter()
		{
			Monitor.Enter(this.syncRoot);
			return this.releaser;
		}

		private sealed class Releaser : IDisposable
		{
			private readonly object syncRoot;

			public Releaser(object syncRoot)
			{
				this.syncRoot = syncRoot;
			}

			public void Dispose()
			{
				Monitor.Exit(this.syncRoot);
			}
		}
	}
}
