using System;
using System.Collections.Generic;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// A set of numbered stopwatches for generated programs. Each number has its own
	/// <see cref="XTimer"/>, created stopped at zero when first used; the members without a
	/// number use timer 0.
	/// </summary>
	public class XTimerTable
	{
		private readonly Dictionary<int, XTimer> timers = new Dictionary<int, XTimer>();

		private XTimer this[int index]
		{
			get
			{
				lock (timers)
				{
					XTimer timer;
					if (!timers.TryGetValue(index, out timer))
					{
						timer = new XTimer();
						timers.Add(index, timer);
					}
					return timer;
				}
			}
		}

		/// <summary>
		/// The seconds timer 0 has run.
		/// </summary>
		public float GetTimeF()
		{
			return GetTimeF(0);
		}

		/// <summary>
		/// The seconds the given timer has run.
		/// </summary>
		public float GetTimeF(int index)
		{
			return (float)this[index].Time;
		}

		/// <summary>
		/// Presses the button of stopwatch 0: a stopped one starts, a running one stops.
		/// </summary>
		public void PressTimer()
		{
			PressTimer(0);
		}

		/// <summary>
		/// Presses the button of the given stopwatch: a stopped one starts, a running one stops.
		/// </summary>
		public void PressTimer(int index)
		{
			XTimer timer = this[index];
			lock (timer)
			{
				if (timer.IsRunning)
					timer.Stop();
				else
					timer.Start();
			}
		}

		/// <summary>
		/// Stops timer 0 and sets it to zero.
		/// </summary>
		public void StopAndResetTimer()
		{
			StopAndResetTimer(0);
		}

		/// <summary>
		/// Stops the given timer and sets it to zero.
		/// </summary>
		public void StopAndResetTimer(int index)
		{
			XTimer timer = this[index];
			lock (timer)
			{
				timer.Stop();
				timer.Reset();
			}
		}

		/// <summary>
		/// Sets timer 0 to zero and lets it run.
		/// </summary>
		public void StopResetAndStartTimer()
		{
			StopResetAndStartTimer(0);
		}

		/// <summary>
		/// Sets the given timer to zero and lets it run.
		/// </summary>
		public void StopResetAndStartTimer(int index)
		{
			XTimer timer = this[index];
			lock (timer)
			{
				timer.Stop();
				timer.Reset();
				timer.Start();
			}
		}
	}
}
