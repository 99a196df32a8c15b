using System;
using System.ComponentModel;
using Microsoft.DirectX;
using MELMEREN.XSpace.Design;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Encapsulates information about object motion.
	/// </summary>
	public class XTachometer
	{
		/// <summary>
		/// Only the last two samples are kept: pos1 and time1 are the older one, pos2 and time2 the
		/// newer.
		/// </summary>
		internal Vector3 pos1, pos2;
		internal double time1, time2;
		/// <summary>
		/// Counts valid samples up to 2, so an old slot is not used until it has been filled since
		/// the last Reset.
		/// </summary>
		internal int stackLength = 0;

		/// <summary>
		/// Resets this instance, removing all samples.
		/// </summary>
		public void Reset()
		{
			lock(SyncRoot) stackLength = 0;
		}

		/// <summary>
		/// Reserved.
		/// </summary>
		public Object SyncRoot { get { return this; } }

		/// <summary>
		/// Adds a motion sample.
		/// </summary>
		/// <param name="time">Sampling time.</param>
		/// <param name="position">Sampled position.</param>
		public void AddSample(double time, Vector3 position)
		{
			lock(SyncRoot)
			{
				// Shift the newer sample into the older slot before storing the new one.
				this.pos1 = this.pos2; this.time1 = this.time2;
				this.pos2 = position; this.time2 = time;
				if (this.stackLength < 2) this.stackLength++;
			}
		}

		/// <summary>
		/// Gets the approximation of current velocity based on available samples.
		/// </summary>
		[TypeConverter(typeof(Vector3Converter))]
		public Vector3 Velocity
		{
			get
			{
				lock(SyncRoot)
				{
					if (this.stackLength >= 2) 
					{
						// Two samples with the same time give zero velocity instead of dividing by
						// zero.
						if (time2 == time1) return Vector3.Empty;
						// Finite difference, e.g. moving 3 units over 0.5 time units gives a speed
						// of 6 along that direction.
						return (pos2 - pos1) * (float)(1.0 / (time2 - time1));
					}
					return Vector3.Empty;
				}
			}
		}
	}
}
