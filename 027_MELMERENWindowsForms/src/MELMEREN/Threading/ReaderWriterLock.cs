using System;
using System.Collections.Generic;
using System.Threading;

namespace MELMEREN.Threading
{
	/// <summary>
	/// The default <see cref="IReaderWriterLock"/>. Many threads may read at once; a writer has
	/// the lock alone. The thread that holds the lock may take it again in either mode: a reader
	/// inside a writer, a writer inside a writer, and a writer inside its own read once the other
	/// readers have left. A waiting writer keeps new readers out, so writers are not starved.
	/// </summary>
	public class ReaderWriterLock : IReaderWriterLock
	{
		/// <summary>
		/// A lock that never blocks, for objects that need no synchronization.
		/// </summary>
		public static readonly IReaderWriterLock NullLock = new NullReaderWriterLock();

		private readonly object gate = new object();
		/// <summary>Read depth of each thread that reads, the writer's own reads included.</summary>
		private readonly Dictionary<Thread, int> readers = new Dictionary<Thread, int>();
		private Thread writer;
		private int writerDepth;
		private int waitingWriters;
		private readonly IDisposable readerReleaser;
		private readonly IDisposable writerReleaser;

		public ReaderWriterLock()
		{
			this.readerReleaser = new Releaser(this, false);
			this.writerReleaser = new Releaser(this, true);
		}

		#region IReaderWriterLock Members
		public IDisposable AcquireReader()
		{
			Thread current = Thread.CurrentThread;
			lock (this.gate)
			{
				int depth;
				// A thread that already reads or writes enters again at once; waiting here could
				// only wait for itself.
				if (!this.readers.TryGetValue(current, out depth) && this.writer != current)
				{
					while (this.writer != null || this.waitingWriters > 0)
						Monitor.Wait(this.gate);
				}
				this.readers[current] = depth + 1;
			}
			return this.readerReleaser;
		}

		public IDisposable AcquireWriter()
		{
			Thread current = Thread.CurrentThread;
			lock (this.gate)
			{
				if (this.writer == current)
				{
					++this.writerDepth;
					return this.writerReleaser;
				}
				++this.waitingWriters;
				try
				{
					// The thread's own reads do not keep it out; those of other threads do.
					while (this.writer != null ||
						this.readers.Count > (this.readers.ContainsKey(current) ? 1 : 0))
						Monitor.Wait(this.gate);
				}
				finally
				{
					--this.waitingWriters;
				}
				this.writer = current;
				this.writerDepth = 1;
			}
			return this.writerReleaser;
		}
		#endregion

		private void ReleaseReader()
		{
			Thread current = Thread.CurrentThread;
			lock (this.gate)
			{
				int depth;
				if (!this.readers.TryGetValue(current, out depth))
					throw new SynchronizationLockException();
				if (depth > 1)
				{
					this.readers[current] = depth - 1;
				}
				else
				{
					this.readers.Remove(current);
					Monitor.PulseAll(this.gate);
				}
			}
		}

		private void ReleaseWriter()
		{
			lock (this.gate)
			{
				if (this.writer != Thread.CurrentThread)
					throw new SynchronizationLockException();
				if (--this.writerDepth == 0)
				{
					this.writer = null;
					Monitor.PulseAll(this.gate);
				}
			}
		}

		private sealed class Releaser : IDisposable
		{
			private readonly ReaderWriterLock owner;
			private readonly bool writer;

			public Releaser(ReaderWriterLock owner, bool writer)
			{
				this.owner = owner;
				this.writer = writer;
			}

			public void Dispose()
			{
				if (this.writer)
					this.owner.ReleaseWriter();
				else
					this.owner.ReleaseReader();
			}
		}

		private sealed class NullReaderWriterLock : IReaderWriterLock, IDisposable
		{
			public IDisposable AcquireReader()
			{
				return this;
			}

			public IDisposable AcquireWriter()
			{
				return this;
			}

			public void Dispose()
			{
			}
		}
	}
}
