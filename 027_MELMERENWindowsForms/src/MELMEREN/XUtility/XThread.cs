using System;
using System.Diagnostics;
using System.Threading;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// A background thread that is stopped and paused cooperatively: <see cref="Abort"/> and
	/// <see cref="Suspend"/> only ask, and the thread obeys at its next
	/// <see cref="CheckAbort"/>. The system thread exists from construction on, so it can be
	/// mapped to this object before it starts.
	/// </summary>
	public class XThread : IXThread
	{
		private readonly XThreadStart start;
		private readonly object info;
		private readonly Thread thread;
		private readonly object syncRoot = new object();
		private bool started;
		private bool abortRequested;
		private bool suspendRequested;
		private bool suspended;
		private bool ended;

		/// <param name="start">The method the thread runs; null runs nothing.</param>
		/// <param name="info">Any object the start method reads through <see cref="Info"/>.</param>
		public XThread(XThreadStart start, object info)
		{
			this.start = start;
			this.info = info;
			this.thread = new Thread(new ThreadStart(Run));
			this.thread.IsBackground = true;
		}

		public object Info
		{
			get { return this.info; }
		}

		/// <summary>
		/// The system thread that runs the start method.
		/// </summary>
		public Thread Thread
		{
			get { return this.thread; }
		}

		/// <summary>
		/// The name of the system thread; it can be set once.
		/// </summary>
		public string Name
		{
			get { return this.thread.Name; }
			set { this.thread.Name = value; }
		}

		/// <summary>
		/// True once <see cref="Start"/> has been called, also after the thread has ended.
		/// </summary>
		public bool IsStarted
		{
			get { lock (this.syncRoot) { return this.started; } }
		}

		/// <summary>
		/// True while the thread waits in <see cref="CheckAbort"/> because it was suspended.
		/// </summary>
		public bool IsSuspended
		{
			get { lock (this.syncRoot) { return this.suspended; } }
		}

		/// <exception cref="InvalidOperationException">The thread has been started already.</exception>
		public void Start()
		{
			lock (this.syncRoot)
			{
				if (this.started)
				{
					throw new InvalidOperationException("The thread has been started already.");
				}
				this.started = true;
			}
			this.thread.Start();
		}

		/// <summary>
		/// Called by the thread's own code: waits while the thread is suspended and throws
		/// <see cref="XThreadAbortException"/> once it has been asked to stop.
		/// </summary>
		public void CheckAbort()
		{
			lock (this.syncRoot)
			{
				while (this.suspendRequested && !this.abortRequested)
				{
					this.suspended = true;
					Monitor.PulseAll(this.syncRoot);
					Monitor.Wait(this.syncRoot);
				}
				this.suspended = false;
				if (this.abortRequested)
				{
					throw new XThreadAbortException();
				}
			}
		}

		/// <summary>
		/// Asks the thread to stop, waking it if suspended, and waits up to
		/// <paramref name="millisecondsTimeout"/> (-1 for no limit) for it to end.
		/// </summary>
		/// <returns>Whether the thread has ended (or never started). Always false when the thread
		/// asks to stop itself, since it cannot wait for its own end.</returns>
		public bool Abort(int millisecondsTimeout)
		{
			lock (this.syncRoot)
			{
				this.abortRequested = true;
				Monitor.PulseAll(this.syncRoot);
				if (!this.started)
				{
					return true;
				}
			}
			if (Thread.CurrentThread == this.thread)
			{
				return false;
			}
			return this.thread.Join(millisecondsTimeout);
		}

		/// <summary>
		/// Asks the thread to pause at its next <see cref="CheckAbort"/> and waits up to
		/// <paramref name="millisecondsTimeout"/> (-1 for no limit) until it does. Called on the
		/// thread itself it only asks.
		/// </summary>
		/// <returns>Whether the thread is paused now (or, on the thread itself, will pause).</returns>
		public bool Suspend(int millisecondsTimeout)
		{
			lock (this.syncRoot)
			{
				this.suspendRequested = true;
				if (Thread.CurrentThread == this.thread)
				{
					return true;
				}
				Stopwatch watch = Stopwatch.StartNew();
				while (!this.suspended && this.started && !this.ended)
				{
					int wait = Timeout.Infinite;
					if (millisecondsTimeout != Timeout.Infinite)
					{
						wait = millisecondsTimeout - (int)watch.ElapsedMilliseconds;
						if (wait <= 0)
						{
							break;
						}
					}
					Monitor.Wait(this.syncRoot, wait);
				}
				return this.suspended;
			}
		}

		/// <summary>
		/// Lets a suspended thread go on.
		/// </summary>
		public void Resume()
		{
			lock (this.syncRoot)
			{
				this.suspendRequested = false;
				Monitor.PulseAll(this.syncRoot);
			}
		}

		/// <summary>
		/// Runs on the thread after the start method has returned or thrown, however it ended.
		/// </summary>
		protected virtual void OnExitThread()
		{
		}

		/// <summary>
		/// A requested stop ends the thread quietly. Any other exception is reported, as an
		/// unhandled exception on a worker thread would end the whole process.
		/// </summary>
		private void Run()
		{
			try
			{
				if (this.start != null)
				{
					this.start(this);
				}
			}
			catch (XThreadAbortException)
			{
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch (Exception exception)
			{
				ErrorReportingLogger.ReportNonfatalException(exception);
			}
			finally
			{
				lock (this.syncRoot)
				{
					this.suspended = false;
					this.ended = true;
					// Wakes a Suspend that waits for a thread which ends instead.
					Monitor.PulseAll(this.syncRoot);
				}
				OnExitThread();
			}
		}
	}
}
