using System;
using System.Collections.Generic;
using System.Threading;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Base of the updaters that analyse source in a background thread. <see cref="Invalidate"/>
	/// schedules a run of <see cref="ThreadProcess"/> on a worker thread; invalidations that
	/// arrive while a run is queued join it, and one that arrives during a run sets
	/// <see cref="RestartSignalled"/> (so the run can stop early and keep its results back) and
	/// makes the run start again once it ends. <see cref="Updated"/> is raised after each run that
	/// was not restarted. <see cref="Suspend"/> (and <see cref="SuspendAll"/> for every updater)
	/// waits until no run is in progress and holds new runs back until the matching resume.
	/// </summary>
	public abstract class AbstractUpdater
	{
		#region Static Variables

		/// <summary>
		/// Guards the run state of every updater, so that <see cref="SuspendAll"/> sees all of
		/// them at once.
		/// </summary>
		private static readonly object gate = new object();
		private static int suspendAllCount;
		private static readonly List<AbstractUpdater> running = new List<AbstractUpdater>();
		/// <summary>Updaters with a run held back by <see cref="SuspendAll"/>.</summary>
		private static readonly List<AbstractUpdater> heldBack = new List<AbstractUpdater>();

		#endregion

		private readonly object syncRoot = new object();
		private volatile bool restartSignalled;
		private bool pending;
		private Thread runningThread;
		private int suspendCount;

		/// <summary>
		/// Occurs on the worker thread after a run of <see cref="ThreadProcess"/> that was not
		/// restarted.
		/// </summary>
		public event EventHandler Updated;

		/// <summary>
		/// Gets the object that derived classes lock to share their results with other threads.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return this.syncRoot;
			}
		}

		/// <summary>
		/// Gets or sets whether the running <see cref="ThreadProcess"/> is to start again; set by
		/// <see cref="Invalidate"/> and <see cref="Suspend"/> during a run, cleared by the run
		/// itself when it begins its work.
		/// </summary>
		protected bool RestartSignalled
		{
			get
			{
				return this.restartSignalled;
			}
			set
			{
				if (this.restartSignalled != value)
				{
					this.restartSignalled = value;
					OnRestartSignalledChanged();
				}
			}
		}

		/// <summary>
		/// When overridden in a derived class, does the analysis on the worker thread.
		/// </summary>
		protected abstract void ThreadProcess();

		/// <summary>
		/// Called when <see cref="RestartSignalled"/> changes, possibly on another thread than
		/// the worker; derived classes use it to stop their running parser.
		/// </summary>
		protected virtual void OnRestartSignalledChanged()
		{
		}

		/// <summary>
		/// Marks the results out of date and schedules a new run.
		/// </summary>
		public void Invalidate()
		{
			lock (gate)
			{
				this.pending = true;
				if (this.runningThread != null)
					RestartSignalled = true;
				else
					StartPending();
			}
		}

		#region Suspend / Resume
		/// <summary>
		/// Stops the current run and waits for it to end, and holds new runs back until
		/// <see cref="Resume"/>; calls nest. From within the run itself it does not wait.
		/// </summary>
		public void Suspend()
		{
			lock (gate)
			{
				++this.suspendCount;
				if (this.runningThread != null && this.runningThread != Thread.CurrentThread)
				{
					// The stopped run is made again after the resume.
					this.pending = true;
					RestartSignalled = true;
					while (this.runningThread != null)
						Monitor.Wait(gate);
				}
			}
		}

		/// <summary>
		/// Ends a <see cref="Suspend"/>; the last one starts the run that waited meanwhile.
		/// </summary>
		public void Resume()
		{
			lock (gate)
			{
				if (this.suspendCount == 0)
					throw new InvalidOperationException();
				--this.suspendCount;
				StartPending();
			}
		}

		/// <summary>
		/// Stops the runs of every updater and waits for them to end (except a run on the calling
		/// thread), and holds new runs back until <see cref="ResumeAll"/>; calls nest.
		/// </summary>
		public static void SuspendAll()
		{
			lock (gate)
			{
				++suspendAllCount;
				foreach (AbstractUpdater updater in running)
				{
					if (updater.runningThread != Thread.CurrentThread)
					{
						updater.pending = true;
						updater.RestartSignalled = true;
					}
				}
				while (running.Exists(delegate(AbstractUpdater updater) { return updater.runningThread != Thread.CurrentThread; }))
					Monitor.Wait(gate);
			}
		}

		/// <summary>
		/// Ends a <see cref="SuspendAll"/>; the last one starts the runs that waited meanwhile.
		/// </summary>
		public static void ResumeAll()
		{
			lock (gate)
			{
				if (suspendAllCount == 0)
					throw new InvalidOperationException();
				if (--suspendAllCount == 0)
				{
					AbstractUpdater[] waiting = heldBack.ToArray();
					heldBack.Clear();
					foreach (AbstractUpdater updater in waiting)
						updater.StartPending();
				}
			}
		}
		#endregion

		#region Worker
		/// <summary>
		/// Starts the pending run when nothing holds it back. Called with the gate held.
		/// </summary>
		private void StartPending()
		{
			if (!this.pending || this.runningThread != null || this.suspendCount > 0)
				return;
			if (suspendAllCount > 0)
			{
				if (!heldBack.Contains(this))
					heldBack.Add(this);
				return;
			}
			this.pending = false;
			Thread thread = new Thread(new ThreadStart(Run));
			thread.IsBackground = true;
			thread.Priority = ThreadPriority.BelowNormal;
			thread.Name = GetType().Name;
			this.runningThread = thread;
			running.Add(this);
			thread.Start();
		}

		private void Run()
		{
			bool completed = false;
			EventHandler handler = null;
			try
			{
				ThreadProcess();
				completed = true;
			}
			catch (Exception)
			{
				// A failed run leaves the previous results in place; the updater stays usable
				// for the next invalidation.
			}
			finally
			{
				lock (gate)
				{
					running.Remove(this);
					this.runningThread = null;
					Monitor.PulseAll(gate);
					if (this.pending)
					{
						RestartSignalled = false;
						completed = false;
						StartPending();
					}
					// Taken under the gate, so a handler added after a Suspend that found no run
					// hears only of later runs.
					if (completed && !RestartSignalled)
						handler = this.Updated;
				}
			}
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
		#endregion
	}
}
