/*
 * Combines a list of sub-paths into one path whose parameter t in [0,1] runs along the total arc
 * length. Any change to the collection only marks the cumulative length table stale; Prepare
 * rebuilds it under SyncRoot on the next Length, GetPoint or GetTangent call. __CalculateSegment
 * turns a global t into a sub-path index and a local parameter, and caches the bounds of the last
 * segment it found. JoinPaths moves sub-paths so that their ends meet, and SmoothPaths matches
 * tangents at the joints and applies any stored start and end tangents.
 */
using System;
using System.Globalization;

using Microsoft.DirectX;

using RENSANIA;

namespace MELMEREN.XSpace
{
	public class XCombinedPath : XPathCollection, IXPath
	{
		internal bool needPrepare;
		/// <summary>
		/// Cumulative lengths: entry i is the sum of the lengths of sub-paths 0..i. For lengths 2,
		/// 3, 5 it holds [2, 5, 10]. The array can be longer than Count.
		/// </summary>
		internal float[] lengths;
		/// <summary>
		/// -1 means no segment is cached; cacheS0 and cacheS1 are then not used.
		/// </summary>
		internal int cacheSegment = -1;
		/// <summary>
		/// The stored tangents are unit vectors; SmoothPaths applies them to the first or last
		/// sub-path only when that sub-path is flexible.
		/// </summary>
		internal bool startTangentSet;
		internal bool endTangentSet;
		internal Vector3 startTangent;
		internal Vector3 endTangent;

		// Cached for GetPoint
		internal float cacheS0;
		internal float cacheS1;
		internal float cacheSegmentLength;

		private void ResizeInfo(int count)
		{
			if (lengths != null)
			{
				if (count <= lengths.Length) return;
			}

			// Rounds up to a multiple of 8, so 9 gives 16 and 8 stays 8. Old entries are not
			// copied because Prepare rewrites every entry below Count.
			int newLength = (count + 7) & (~7);
			float[] newLengths = new float[newLength];
			lengths = newLengths;
		}

		protected override void OnInsert(int index, object value)
		{
			needPrepare = true;
		}

		protected override void OnRemove(int index, object value)
		{
			needPrepare = true;
		}

		protected override void OnSet(int index, object oldValue, object newValue)
		{
			needPrepare = true;
		}

		protected override void OnClear()
		{
			needPrepare = true;
		}

		private void Prepare()
		{
			lock (SyncRoot)
			{
				if (!needPrepare) return;
				int Count = this.Count;
				// On an empty collection needPrepare stays true, and Length returns 0 without
				// reading lengths.
				if (Count < 1) return;

				ResizeInfo(Count);

				float curDist = 0;
				for (int i = 0; i < Count; ++i)
				{
					curDist += this[i].Length;
					lengths[i] = curDist;
				}
				needPrepare = false;
				// Segment bounds may have moved, so the lookup cache is dropped.
				this.cacheSegment = -1;
			}
		}

		private void __CalculateSegment(double t, out int segment, out double st)
		{
			float length = this.Length;
			float spos = (float)(t*length);
			// The lower bound is strict, so spos equal to cacheS0 (for example t = 0) misses the
			// cache and falls through to the scan.
			if (cacheSegment >= 0 && spos > cacheS0 && spos <= cacheS1)
			{
				// Cache hit
				segment = cacheSegment;
				st = (spos - cacheS0)/cacheSegmentLength; 
				return;
			}

			// Otherwise, we must recalculate the values:
			cacheSegment = -1; // Invalidate cache
			int i = 0;
			int Count = this.Count;
			for(;i < Count; ++i)
			{
				cacheS1 = lengths[i];
				// Because the test is <=, a point exactly on a boundary belongs to the earlier
				// segment. With [2, 5, 10] and t = 0.4, spos is 4, which gives segment 1, S0 = 2,
				// S1 = 5 and st = 2/3. A negative t lands in segment 0 with a negative st.
				if (spos <= cacheS1)
				{
					cacheSegment = i;
					cacheS0 = (i == 0) ? 0 : lengths[cacheSegment-1];
					cacheSegmentLength = cacheS1-cacheS0;
					segment = cacheSegment;
					st = (spos - cacheS0)/cacheSegmentLength; 
					return;
				}
			}

			// Reached only when spos is past the total length, for example t > 1; the result is
			// clamped to the end of the last sub-path.
			cacheSegment = Count-1;
			cacheS1 = lengths[cacheSegment];
			cacheS0 = (cacheSegment == 0) ? 0 : lengths[cacheSegment-1];
			cacheSegmentLength = cacheS1-cacheS0;
			segment = cacheSegment;
			st = 1;
		}

		#region IXPath Members

		public Vector3 GetPoint(double t)
		{
			lock (SyncRoot)
			{
				if (Count < 1)
				{
					throw new System.InvalidOperationException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XPath.CountError"));
				}
				Prepare();
				int segment;
				double st;
				__CalculateSegment(t, out segment, out st);
				return GetPoint(segment, st);
			}
		}

		public Vector3 GetPoint(int pathIndex, double t)
		{
			lock (SyncRoot)
			{
				if (pathIndex < 0 || pathIndex >= Count)
				{
					throw new ArgumentOutOfRangeException("pathIndex", pathIndex, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XCombinedPath.PathIndexError"));
				}

				Prepare();

				return this[pathIndex].GetPoint(t);
			}
		}

		public Vector3 GetTangent(double t)
		{
			lock (SyncRoot)
			{
				if (Count < 1)
				{
					throw new System.InvalidOperationException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XPath.CountError"));
				}
				Prepare();
				int segment;
				double st;
				__CalculateSegment(t, out segment, out st);
				return GetTangent(segment, st);
			}
		}

		public Vector3 GetTangent(int pathIndex, double t)
		{
			lock (SyncRoot)
			{
				if (pathIndex < 0 || pathIndex >= Count)
				{
					throw new ArgumentOutOfRangeException("pathIndex", pathIndex, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XCombinedPath.PathIndexError"));
				}

				return this[pathIndex].GetTangent(t);
			}
		}

		public bool IsFlexible
		{
			get
			{
				lock (SyncRoot)
				{
					// An empty collection reports false here instead of throwing.
					return Count >= 1 && (this[0].IsFlexible || this[Count-1].IsFlexible);
				}
			}
		}

		public bool IsClosed
		{
			get
			{
				lock (SyncRoot)
				{
					if (Count < 1)
					{
						throw new System.InvalidOperationException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XPath.CountError"));
					}
					// The path is closed when the start of the first sub-path equals the end of
					// the last one.
					return this[0].GetPoint(0).Equals(this[Count-1].GetPoint(1));
				}
			}
		}

		public void SetStartTangent(Vector3 value)
		{
			lock (SyncRoot)
			{
				startTangent = value;
				startTangent.Normalize();
				startTangentSet = true;
			}
		}

		public void SetEndTangent(Vector3 value)
		{
			lock (SyncRoot)
			{
				endTangent = value;
				endTangent.Normalize();
				endTangentSet = true;
			}
		}

		public void ResetStartTangent()
		{
			lock (SyncRoot)
			{
				// Only the flag is cleared; the stored vector is kept but ignored.
				startTangentSet = false;
			}
		}

		public void ResetEndTangent()
		{
			lock (SyncRoot)
			{
				endTangentSet = false;
			}
		}

		#endregion

		public float Length
		{
			get
			{
				lock (SyncRoot)
				{
					if (Count < 1) return 0.0f;
					Prepare();
					// The last cumulative entry is the total length.
					return lengths[Count-1];
				}
			}
		}

		public void JoinPaths()
		{
			lock (SyncRoot)
			{
				if (Count < 2) return;

				IXPath prev;
				IXPath next;
				prev = this[0];
				for (int i = 1, Count = this.Count; i < Count; ++i)
				{
					next = this[i];
					Vector3 startnext = prev.GetPoint(1.0);
					Vector3 nextstart = next.GetPoint(0.0);
					// Each sub-path is shifted by the gap between the previous end and its own
					// start. Because prev then takes the shifted path, each shift carries on down
					// the chain.
					if (!startnext.Equals(nextstart))
					{
						// TRANSLATE TO startnext

						IXPathTransformable transformable;
						if ((next is IXPathTransformable))
						{
							transformable = (IXPathTransformable)next;
						}
						else
						{
							// Make it transformable
							transformable = XPathTransform.MakeTransformable(next);
							// Replacing the item goes through the indexer, which runs OnSet and
							// marks the lengths for recalculation.
							this[i] = next = transformable;
						}

						transformable.Transform(Matrix.Translation(startnext-nextstart));
					}
					prev = next;
				}
			}
		}

		protected void SmoothPathsJoin(IXPath p1, IXPath p2)
		{
			if (p1 == null)
			{
				throw new System.ArgumentNullException("p1");
			}
			if (p2 == null)
			{
				throw new System.ArgumentNullException("p2");
			}

			if (p1.IsFlexible && p2.IsFlexible)
			{
				// Resetting first makes GetTangent return each path's own tangent. The normalized
				// sum is the average direction, and both sides take it.
				p1.ResetEndTangent();
				p2.ResetStartTangent();
				Vector3 tan = p1.GetTangent(1.0) + p2.GetTangent(0.0);
				tan.Normalize();
				p1.SetEndTangent(tan);
				p2.SetStartTangent(tan);
			}
			else if (p1.IsFlexible)
			{
				p1.SetEndTangent(p2.GetTangent(0.0));
			}
			else if (p2.IsFlexible)
			{
				p2.SetStartTangent(p1.GetTangent(1.0));
			}
		}

		public void SmoothPaths()
		{
			lock (SyncRoot)
			{
				if (Count < 1)
				{
					return;
				}

				IXPath prev;
				IXPath next;
				prev = this[0];

				for (int i = 1, Count = this.Count; i < Count; ++i)
				{
					next = this[i];
					SmoothPathsJoin(prev, next);
					prev = next;
				}

				// A closed path also smooths the seam between the last and first sub-paths.
				if (IsClosed)
				{
					SmoothPathsJoin(this[Count-1], this[0]);
				}

				// Applied after the joint smoothing so that the explicit end tangents override it.
				// With one sub-path, both apply to the same path.
				next = this[0];
				if (startTangentSet && next.IsFlexible)
				{
					next.SetStartTangent(startTangent);
				}
				next = this[Count-1];
				if (endTangentSet && next.IsFlexible)
				{
					next.SetEndTangent(endTangent);
				}
			}
		}
	}
}
