using System;
using System.Diagnostics;
using System.Threading;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// A clock that runs only while started. Its time is read directly through
	/// <see cref="Time"/> or as a snapshot taken by <see cref="Sample"/>, so that one step of an
	/// animation works with one consistent time. The static members count the system time in
	/// ticks of a high-resolution counter.
	/// </summary>
	public class XTimer
	{
		#region System time

		/// <summary>
		/// The current value of the high-resolution system counter.
		/// </summary>
		public static long SystemTimeCount
		{
			get { return Stopwatch.GetTimestamp(); }
		}

		/// <summary>
		/// The counts that passed from <paramref name="from"/> to <paramref name="to"/>.
		/// </summary>
		public static long SystemTimeCountDifference(long from, long to)
		{
			// Wraps around instead of overflowing, should the counter ever do so.
			return unchecked(to - from);
		}

		/// <summary>
		/// Converts seconds to system counts.
		/// </summary>
		public static long ToCount(double seconds)
		{
			return (long)(seconds * Stopwatch.Frequency);
		}

		/// <summary>
		/// Converts system counts to seconds.
		/// </summary>
		public static double ToDouble(long count)
		{
			return (double)count / Stopwatch.Frequency;
		}

		#endregion

		#region Fields

		private readonly object syncRoot = new object();
		private bool isRunning;
		// Counts accumulated by earlier runs, and the count at which the current run started.
		private long elapsedCount;
		private long startCount;
		private double sampleTime;
		private double sampleElapsedTime;

		#endregion

		#region Properties

		/// <summary>
		/// Whether the timer is running.
		/// </summary>
		public bool IsRunning
		{
			get { lock (syncRoot) return isRunning; }
		}

		/// <summary>
		/// The seconds the timer has run since it was created or reset.
		/// </summary>
		public double Time
		{
			get
			{
				lock (syncRoot)
				{
					long count = elapsedCount;
					if (isRunning)
						count += SystemTimeCountDifference(startCount, SystemTimeCount);
					return ToDouble(count);
				}
			}
		}

		/// <summary>
		/// <see cref="Time"/> as it was at the last <see cref="Sample"/>.
		/// </summary>
		public double SampleTime
		{
			get { lock (syncRoot) return sampleTime; }
		}

		/// <summary>
		/// The seconds between the last two samples.
		/// </summary>
		public double SampleElapsedTime
		{
			get { lock (syncRoot) return sampleElapsedTime; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Starts the timer, or lets it go on from where it was stopped.
		/// </summary>
		public void Start()
		{
			lock (syncRoot)
			{
				if (!isRunning)
				{
					startCount = SystemTimeCount;
					isRunning = true;
					// Wakes WaitForRunning and WaitTill.
					Monitor.PulseAll(syncRoot);
				}
			}
		}

		/// <summary>
		/// Stops the timer; its time stays until it is started again.
		/// </summary>
		public void Stop()
		{
			lock (syncRoot)
			{
				if (isRunning)
				{
					elapsedCount += SystemTimeCountDifference(startCount, SystemTimeCount);
					isRunning = false;
				}
			}
		}

		/// <summary>
		/// Sets the time and both sample values to zero. A running timer keeps running.
		/// </summary>
		public void Reset()
		{
			lock (syncRoot)
			{
				elapsedCount = 0;
				startCount = SystemTimeCount;
				sampleTime = 0.0;
				sampleElapsedTime = 0.0;
			}
		}

		/// <summary>
		/// Takes a snapshot of <see cref="Time"/> into <see cref="SampleTime"/> and the time since
		/// the previous snapshot into <see cref="SampleElapsedTime"/>.
		/// </summary>
		public void Sample()
		{
			lock (syncRoot)
			{
				double time = Time;
				sampleElapsedTime = time - sampleTime;
				sampleTime = time;
			}
		}

		/// <summary>
		/// Blocks until the timer runs.
		/// </summary>
		public void WaitForRunning()
		{
			lock (syncRoot)
			{
				while (!isRunning)
				{
					Monitor.Wait(syncRoot);
				}
			}
		}

		/// <summary>
		/// Blocks until <see cref="Time"/> reaches <paramref name="time"/> seconds. While the timer
		/// is stopped its time stands still, so the wait lasts longer by the stopped period.
		/// </summary>
		public void WaitTill(double time)
		{
			lock (syncRoot)
			{
				while (true)
				{
					if (!isRunning)
					{
						Monitor.Wait(syncRoot);
						continue;
					}
					double remaining = time - Time;
					if (remaining <= 0.0)
						return;
					// Woken early by Start, or after at most the remaining time; the loop then
					// checks again. A stop in between is seen by the next pass.
					Monitor.Wait(syncRoot, TimeSpan.FromSeconds(Math.Min(remaining, 0.1)));
				}
			}
		}

		#endregion
	}
}
