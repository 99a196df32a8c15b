using System;
using System.Threading;
using MELMEREN.XUtility;
using MELMEREN.Localization;

namespace MELMEREN.IDE
{
	/// <summary>
	/// Base class over BackgroundJob. Provides a ready-to-use worker thread that
	/// should be reused (preferebly (!)). Derive from this class to implement
	/// your own jobs using the BackgroundJobDriver class.
	/// </summary>
	public abstract class BackgroundJobDriver : IDisposable
	{
		// fields
		
		// flags job thread is ready for the next iteration (execute) job
		private ManualResetEvent syncReady;

		// starts the job
		private AutoResetEvent syncStarter;

		// is job already running?
		private AutoResetEvent syncStarted;

		private Thread jobThread;

		private bool disposed;

		private object startObj = new object();

		// abstract methods
		protected abstract void OnWaiting();
		protected abstract void SignalTermination();
		protected abstract void JobInit();
		protected abstract void JobRun();
		protected abstract void JobDone();

		/// <summary>
		/// The thread executing the job
		/// </summary>
		protected Thread JobThread
		{
			get
			{
				return jobThread;
			}
		}

		/// <summary>
		/// Constructs a background job driver
		/// </summary>
		public BackgroundJobDriver()
		{
			syncReady = new ManualResetEvent(false);
			syncStarter = new AutoResetEvent(false);
			syncStarted = new AutoResetEvent(false);
			jobThread = CreateThread();
		}

        /// <summary>
        /// Creates a worker thread that will execute the actual job
        /// </summary>
        protected virtual Thread CreateThread()
        {
            Thread res = new Thread(new ThreadStart(ParserThreadRoutine));
            res.Priority = ThreadPriority.BelowNormal;
            res.IsBackground = true;
            // Called from the base constructor, so a JobName override runs before the derived
            // constructor body and must not rely on its fields.
            res.Name = JobName;
            res.Start();
            return res;
        }

        /// <summary>
        /// Shutdowns the worker thread
        /// </summary>
		public void Shutdown()
		{
			Shutdown(false);
		}

        /// <summary>
        /// Shutdowns the worker thread
        /// </summary>
		[Obsolete("The 'forceShutdown' parameter is ignored. Use Shutdown method")]
		public void Shutdown(bool forceShutdown)
		{
			if (IsDisposed)
				throw new ObjectDisposedException("this");
			
			Stop();
			Wait(true);
		}

        /// <summary>
	    /// Signale the job that it is invalid and needs to be re-executed.
	    /// </summary>
        public void Invalidate()
        {
            lock(this)
            {   
                if (IsDisposed)
                    throw new ObjectDisposedException("this");

                // Holds the same lock as Dispose, so this cannot interleave with disposal.
                SignalTermination();
            }
        }

		/// <summary>
		/// Returns the name of the job's thread
		/// </summary>
		protected virtual string JobName
		{
			get
			{
				return "Job Thread";
			}
		}

		/// <summary>
		/// Stops the job.
		/// </summary>
		public virtual void Stop()
		{
			if (IsDisposed)
				throw new ObjectDisposedException("this");
			
			Invalidate();
			Wait(false);
		}

        /// <summary>
	    /// Waits for termination of the job.
	    /// </summary>
		public void Join()
		{
			Wait(false);
		}

		/// <summary>
		/// Waits for termination of the job. 
		/// </summary>
		/// <param name="shotdown">Whether it should wait even when the job
		/// threads is already shutingdown</param>
		protected virtual void Wait(bool shotdown)
		{
			// inside we should check on shutdown because when we shut down
			// it only waits for the thread to wake up and exit
			while (!IsDisposed &&
				!syncReady.WaitOne(1000, false))
			{
				OnWaiting();
			}
		}

        /// <summary>
	    /// Starts the job. If the job has terminated previously the job
	    /// starts after <see cref="Stop"/>
	    /// </summary>
		protected virtual void Start()
		{
			if (IsDisposed)
				throw new ObjectDisposedException("this");

			// Stop first so JobInit runs on the caller's thread while the worker is idle.
			Stop();
			
			// lock only starter object due to jobThread is closely guarded and may be shutdown
			lock(startObj)
			{
				// we have waited a little
				if (!IsDisposed)
				{
					JobInit();

					syncStarter.Set();

					// Waits in 300 ms slices for the worker to confirm it took the start signal,
					// giving up only if the driver gets disposed.
					while (!syncStarted.WaitOne(300, false))
					{
						if (IsDisposed)
							break;
					}	
				}
			}
		}

        /// <summary>
		/// Forces the job to run synchronously
		/// </summary>
		protected void InternalCallRoutine()
		{
			try
			{
				JobRun();
			}
			catch(ThreadAbortException)
			{
			}
			catch(ThreadInterruptedException)
			{
			}
			catch(Exception e)
			{
				ErrorReportingLogger.ReportNonfatalException(e);
			}

			JobDone();
		}

		private void ParserThreadRoutine()
		{
			// New threads don't take the creator's UI culture, so it is set for localized job
			// output.
			Thread.CurrentThread.CurrentUICulture = LocalizationManager.CurrentUICulture;
 
			while(!IsDisposed)
			{
				// Signalled only while the worker is idle; Wait polls this event to know the
				// previous run is over.
				syncReady.Set();
				syncStarter.WaitOne();
				if (IsDisposed)
					break;
				// Reset before signalling the starter so that once Start returns, Wait blocks
				// until JobDone has finished and the loop sets this event again.
				syncReady.Reset();
				syncStarted.Set();
				// A failing JobRun is logged and JobDone still runs, so the worker goes back to
				// waiting instead of ending.
				InternalCallRoutine();
			}
		}

        /// <summary>
        /// Releases all unmaneged resources - memory, handles, COM objects, etc.
        /// </summary>
		~BackgroundJobDriver()
		{
			Dispose(false);
		}

        /// <summary>
        /// Releases all unmaneged resources - memory, handles, COM objects, etc.
        /// </summary>
		public void Dispose()
		{
			lock(this)
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
		}

		public bool IsDisposed
		{
			get
			{
				return disposed;
			} 
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!IsDisposed)
			{
				try
				{
					if (disposing)
					{
						Shutdown(true);
					}
				}
				finally
				{
					// Marked disposed even if Shutdown throws, so polling loops in Wait and Start
					// exit.
					disposed = true;
					if (disposing)
						syncStarter.Set();
				}
			}
		}
	}
}
