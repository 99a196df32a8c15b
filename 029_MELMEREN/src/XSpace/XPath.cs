/*
 * Defines paths that map a parameter t in [0, 1] to a 3D point and a direction: a spline through
 * stored points, a circular arc, and a wrapper that applies a matrix to another path, plus typed
 * collections of points and of paths. XSplinePath keeps its points in the CollectionBase list.
 * Each insert, remove, set or clear raises needPrepare, and the next query rebuilds the tangents
 * and the cumulative segment lengths before it evaluates anything. A query by t first turns t into
 * a distance along the path, then finds the segment that holds that distance, then evaluates a
 * Hermite curve on that segment. XPathTransform forwards each call to the wrapped path, mapping
 * results out through its matrix and tangent inputs back through the inverse. Each class locks on
 * itself, and monitor locks are re-entrant, so public members can call one another inside a lock.
 */
using System;
using System.ComponentModel;
using Microsoft.DirectX;
using MELMEREN.XUtility;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Base list of Vector3 points. The typed indexer, Add and Insert go through List, so
	/// CollectionBase runs OnValidate and the subclass hooks on each change.
	/// </summary>
	public abstract class XPointCollection : System.Collections.CollectionBase
	{
		protected XPointCollection()
		{
		}

		public Vector3 this[int i]
		{
			get { return (Vector3)List[i]; }
			set { List[i] = value; }
		}

		/// <summary>
		/// Returns the collection itself. Every lock in XSplinePath takes this object, so a caller
		/// can lock it to group several edits and queries.
		/// </summary>
		public object SyncRoot { get { return this; } }

		public int Add(Vector3 point)
		{
			return List.Add(point);
		}

		public void Insert(int index, Vector3 value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Rejects anything that is not a Vector3, including null; the non-generic IList of
		/// CollectionBase would otherwise accept any object.
		/// </summary>
		protected override void OnValidate(Object value)
		{
			if (!(value is Vector3))
				throw new ArgumentException(RENSANIA.AssemblyResources.GetString(System.Globalization.CultureInfo.CurrentUICulture, "Common.ValueVector3Type"), "value");
		}
	}

	/// <summary>
	/// Represents a piecewise spline path.
	/// </summary>
    
	public class XSplinePath : XPointCollection, IXPathTransformable
	{
		/// <summary>
		/// Scales both end tangents of each Hermite segment. Combined with the central-difference
		/// tangents below, 0.5 gives a Catmull-Rom spline.
		/// </summary>
		internal float bendingPower = 0.5f;
		/// <summary>
		/// Indexed by point and sized by ResizeInfo; only the first Count entries are meaningful
		/// after Prepare.
		/// </summary>
		internal Vector3[] tangents = null;
		/// <summary>
		/// Starts false because an empty path needs no preparation. The collection hooks, the
		/// tangent setters and BendingPower raise it.
		/// </summary>
		internal bool needPrepare = false;

		/// <summary>
		/// Cumulative arc length: lengths[0] is 0 and lengths[i] is the distance from point 0 to
		/// point i, so lengths[Count - 1] is the total.
		/// </summary>
		internal float[] lengths = null;

		/// <summary>
		/// Last segment found by __CalculateSegment, with its start distance, end distance and
		/// length in cacheS0, cacheS1 and cacheSegmentLength; -1 means no cache. Prepare resets it.
		/// </summary>
		internal int cacheSegment = -1;
		/// <summary>
		/// When this is set, Prepare keeps the length of the computed end tangent but replaces its
		/// direction with the stored unit vector.
		/// </summary>
		internal bool startTangentSet = false;
		internal bool endTangentSet = false;
		internal Vector3 startTangent;
		internal Vector3 endTangent;
		internal float cacheS0, cacheS1, cacheSegmentLength;

		/// <summary>
		/// Derivative of the cubic Hermite basis. It has one column per basis term (p0, p1, t0, t1)
		/// and rows for t³, t², t and 1. Row 1 stays zero because a derivative has no cubic term.
		/// </summary>
		static internal readonly Matrix dHermite;

		static XSplinePath()
		{
			dHermite = new Matrix();
			// The columns give 6t² - 6t for p0, -6t² + 6t for p1, 3t² - 4t + 1 for t0 and 3t² - 2t
			// for t1.
			dHermite.M21 =  6; dHermite.M31 = -6;
			dHermite.M22 = -6; dHermite.M32 =  6;
			dHermite.M23 =  3; dHermite.M33 = -4;
			dHermite.M43 =  1;
			dHermite.M24 =  3;
			dHermite.M34 = -2;
		}

		/// <summary>
		/// Grows both arrays to the next multiple of 8 and never shrinks them: a count of 9 gives
		/// 16 &amp; ~7 = 16, and a count of 8 gives 15 &amp; ~7 = 8. Old contents are dropped,
		/// because Prepare rewrites every entry it uses.
		/// </summary>
		private void ResizeInfo(int count)
		{
			if (tangents != null && count <= tangents.Length)
				return;

			int sizeRequired = (count + 7) & ~7;

			tangents = new Vector3[sizeRequired];
			lengths = new float[sizeRequired];
		}

		/// <summary>
		/// The hooks only mark the path dirty. Prepare rebuilds lazily on the next query, so a run
		/// of edits costs one rebuild.
		/// </summary>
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

		private Matrix cacheTangentMatrix;
		private int cacheTangentSegment = -1;

		/// <summary>
		/// With fewer than two points it returns and leaves needPrepare raised, so a later query
		/// retries once points have been added.
		/// </summary>
		private void Prepare()
		{
			lock(SyncRoot)
			{
				if (!needPrepare)
					return;

				int c = Count;

				if (c < 2)
					return;

				ResizeInfo(c);

				bool isClosed = IsClosed;

				// Open path: the first tangent is this[1] - this[0]. Closed path A, B, C, A: it is
				// B - C, which matches the interior rule across the seam.
				tangents[0] = this[1] - (isClosed ? this[c - 2] : this[0]);

				// Example: a computed tangent (3, 4, 0), of length 5, with a stored start
				// direction (1, 0, 0) gives (5, 0, 0).
				if (startTangentSet)
					tangents[0] = startTangent * tangents[0].Length();

				for (int i = 1, count = c - 1; i < count; i++)
					tangents[i] = this[i + 1] - this[i - 1];

				int last = c - 1;

				// A closed path copies the start tangent, so the curve leaves and re-enters the
				// seam point in the same direction.
				if (isClosed)
					tangents[last] = tangents[0];
				else
					tangents[last] = this[last] - this[last - 1];

				if (endTangentSet)
					tangents[last] = endTangent * tangents[last].Length();

				// Lengths must come after all tangents are set, because __CalculateLength
				// evaluates the Hermite curve that uses them.
				float pos = 0;

				lengths[0] = pos;

				for (int i = 1; i < c; i++)
				{
					pos += __CalculateLength(i - 1);
					lengths[i] = pos;
				}

				// Both caches hold values derived from the old tangents or lengths, so they are
				// cleared here.
				needPrepare = false;

				cacheSegment = -1;
				cacheTangentSegment = -1;
			}
		}

		/// <summary>
		/// Maps a global t to a segment and a local fraction by distance: v = t * Length, and the
		/// first i with v &lt;= lengths[i] gives segment i - 1. Example: lengths {0, 2, 5} and t =
		/// 0.6 give v = 3, segment 1 and st = (3 - 2) / 3 = 1/3. st is a linear fraction of the
		/// measured length, and it is passed on as the Hermite parameter.
		/// </summary>
		private void __CalculateSegment(double t, out int segment, out double st)
		{
			float pos = Length;
			float v = (float)(t * pos);

			// A cache hit needs v in the half-open range (cacheS0, cacheS1] of the last segment
			// found. A v equal to cacheS0 misses and triggers a rescan.
			if (cacheSegment >= 0 && v > cacheS0 && v <= cacheS1)
			{
				segment = cacheSegment;
				st = (cacheSegment == Count - 1) ? 1 : (v - cacheS0) / cacheSegmentLength;
				return;
			}

			cacheSegment = -1;

			for (int i = 1, count = Count; i < count; i++)
			{
				cacheS1 = lengths[i];
				if (v <= cacheS1)
				{
					cacheSegment = i - 1;
					cacheS0 = lengths[cacheSegment];
					cacheSegmentLength = cacheS1 - cacheS0;
					segment = cacheSegment;
					// A zero-length segment, made by two equal consecutive points, reports its end
					// and avoids dividing by zero.
					if (cacheSegmentLength == 0)
					{
						st = 1;
						return;
					}
					st = (v - cacheS0) / cacheSegmentLength;
					return;
				}
			}

			// A v beyond the total length, as when t > 1, ends at segment Count - 1 with st = 1,
			// which __GetPoint returns as the last point.
			cacheSegment = Count - 1;
			cacheS0 = cacheS1;
			segment = cacheSegment;
			st = 1;
		}
		#region IXPath Members

		/// <summary>
		/// A single point is returned as is, and an empty path throws.
		/// </summary>
		public Vector3 GetPoint(double t)
		{
			lock(SyncRoot)
			{
				if (Count == 1)
					return this[0];

				if (Count < 2)
					throw new InvalidOperationException(RENSANIA.AssemblyResources.GetString(System.Globalization.CultureInfo.CurrentUICulture, "XPath.CountError"));

				Prepare();

				int segment;
				double st;
				__CalculateSegment(t, out segment, out st);

				return __GetPoint(segment, st);
			}
		}

		/// <summary>
		/// Evaluates the curve between points segment and segment + 1 at parameter t, returning the
		/// exact points at t = 0 and at t &gt;= 1. Index Count - 1 has no following point and
		/// yields the last point.
		/// </summary>
		private Vector3 __GetPoint(int segment, double t)
		{
			if (segment == Count - 1)
				return this[segment];

			if (t == 0)
				return this[segment];

			if (t >= 1)
				return this[segment + 1];

			return Vector3.Hermite(this[segment], bendingPower * tangents[segment], this[segment + 1], bendingPower * tangents[segment + 1], (float)t);
		}

		/// <summary>
		/// Unlike GetPoint(double), t here is the raw Hermite parameter of one segment, not a
		/// distance fraction, and segment may be Count - 1.
		/// </summary>
		public Vector3 GetPoint(int segment, double t)
		{
			lock(SyncRoot)
			{
				if (segment < 0 || segment >= Count)
					throw new ArgumentOutOfRangeException("segment", segment, RENSANIA.AssemblyResources.GetString(System.Globalization.CultureInfo.CurrentUICulture, "XSplinePath.SegmentError"));
				Prepare();
				return __GetPoint(segment, t);
			}
		}

		/// <summary>
		/// The segment is located the same way as in GetPoint. A one-point path has no direction
		/// and returns the zero vector.
		/// </summary>
		public Vector3 GetTangent(double t)
		{
			lock(SyncRoot)
			{
				if (Count == 1)
					return Vector3.Empty;

				if (Count < 2)
					throw new InvalidOperationException(RENSANIA.AssemblyResources.GetString(System.Globalization.CultureInfo.CurrentUICulture, "XPath.CountError"));

				Prepare();

				int segment;
				double st;
				__CalculateSegment(t, out segment, out st);

				return GetTangent(segment, st);
			}
		}

		/// <summary>
		/// At segment ends the stored tangent is used directly. Inside a segment, the derivative is
		/// the row vector (0, t², t, 1) times dHermite times a matrix whose rows are p0, p1, t0 and
		/// t1. Example: t = 0.5 weights those rows -1.5, 1.5, -0.25 and -0.25. The result is
		/// normalized.
		/// </summary>
		public Vector3 GetTangent(int segment, double t)
		{
			lock(SyncRoot)
			{
				if (segment < 0 || segment >= Count)
					throw new ArgumentOutOfRangeException("segment", segment, RENSANIA.AssemblyResources.GetString(System.Globalization.CultureInfo.CurrentUICulture, "XSplinePath.SegmentError"));

				Prepare();

				Vector3 tangent;

				if (segment == Count - 1)
					tangent = tangents[segment];
				else if (t == 0)
					tangent = tangents[segment];
				else if (t >= 1)
					tangent = tangents[segment + 1];
				else
				{
					float t2 = (float)(t * t);
					Vector4 tv = new Vector4(0, t2, (float)t, 1);
					
					// dHermite * pvTranslation depends only on the segment, so it is cached and
					// reused while t changes. Prepare clears it when points, tangents or
					// bendingPower change.
					if (cacheTangentSegment < 0 || segment != cacheTangentSegment)
					{
						Vector3 p0 = this[segment];
						Vector3 p1 = this[segment + 1];
						Vector3 t0 = tangents[segment] * bendingPower;
						Vector3 t1 = tangents[segment + 1] * bendingPower;
						Matrix pvTranslation = new Matrix();
						pvTranslation.M11 = p0.X; pvTranslation.M12 = p0.Y; pvTranslation.M13 = p0.Z; pvTranslation.M14 = 1;
						pvTranslation.M21 = p1.X; pvTranslation.M22 = p1.Y; pvTranslation.M23 = p1.Z; pvTranslation.M24 = 1;
						pvTranslation.M31 = t0.X; pvTranslation.M32 = t0.Y; pvTranslation.M33 = t0.Z; pvTranslation.M34 = 1;
						// The column of ones feeds only the W result, which is discarded.
						pvTranslation.M41 = t1.X; pvTranslation.M42 = t1.Y; pvTranslation.M43 = t1.Z; pvTranslation.M44 = 1;

						cacheTangentSegment = segment;
						cacheTangentMatrix = dHermite * pvTranslation;
					}

					Vector4 tres = Vector4.Transform(tv, cacheTangentMatrix);

					tangent = new Vector3(tres.X, tres.Y, tres.Z);
				}

				tangent.Normalize();
				return tangent;
			}
		}

		/// <summary>
		/// Approximates arc length with 10 chords: the loop visits st = 0.1 through 0.9, then a
		/// final chord runs to exactly 1, so accumulated float error in st does not move the end.
		/// </summary>
		private float __CalculateLength(int segment)
		{
			float length = 0;

			Vector3 start = __GetPoint(segment, 0);

			int count = 10;

			float delta = 1f / count;
			float st = delta;

			for (float k = 1; k < count; k++)
			{
				Vector3 end = __GetPoint(segment, st);

				length += Vector3.Length(end - start);

				start = end;
				st += delta;
			}

			length += Vector3.Length(__GetPoint(segment, 1) - start);

			return length;
		}

		/// <summary>
		/// Valid segments are 0 through Count - 2. The length is the difference of two cumulative
		/// entries.
		/// </summary>
		public float GetLength(int segment)
		{
			lock(SyncRoot)
			{
				if (segment < 0 || segment >= Count - 1)
					throw new ArgumentOutOfRangeException("segment", segment, RENSANIA.AssemblyResources.GetString(System.Globalization.CultureInfo.CurrentUICulture, "XSplinePath.SegmentError"));

				Prepare();

				return lengths[segment + 1] - lengths[segment];
			}
		}

		public bool IsFlexible
		{
			get { return true; }
		}

		/// <summary>
		/// Uses exact equality of the first and last points, so ends that are close but unequal
		/// count as open.
		/// </summary>
		public bool IsClosed
		{
			get
			{
				lock(SyncRoot)
				{
					if (Count < 2)
						throw new InvalidOperationException(RENSANIA.AssemblyResources.GetString(System.Globalization.CultureInfo.CurrentUICulture, "XSplinePath.Count1Error"));

					return this[0].Equals(this[Count - 1]);
				}
			}
		}

		/// <summary>
		/// Appends a copy of the first point, which makes IsClosed true and switches Prepare to
		/// seam tangents. A second call appends another copy and creates a zero-length final
		/// segment.
		/// </summary>
		public void Close()
		{
			lock(SyncRoot)
			{
				if (Count < 1)
					throw new InvalidOperationException(RENSANIA.AssemblyResources.GetString(System.Globalization.CultureInfo.CurrentUICulture, "XPath.CountError"));

				Add(this[0]);
			}
		}

		/// <summary>
		/// Only the direction is stored; the magnitude comes from the computed tangent at the next
		/// Prepare.
		/// </summary>
		public void SetStartTangent(Vector3 value)
		{
			lock(SyncRoot)
			{
				startTangent = value;
				startTangent.Normalize();
				startTangentSet = true;
				needPrepare = true;
			}
		}

		public void SetEndTangent(Vector3 value)
		{
			lock(SyncRoot)
			{
				endTangent = value;
				endTangent.Normalize();
				endTangentSet = true;
				needPrepare = true;
			}
		}

		/// <summary>
		/// The stored direction stays in place but is ignored until the flag is set again.
		/// </summary>
		public void ResetStartTangent()
		{
			lock(SyncRoot)
			{
				startTangentSet = false;
				needPrepare = true;
			}
		}

		public void ResetEndTangent()
		{
			lock(SyncRoot)
			{
				endTangentSet = false;
				needPrepare = true;
			}
		}

		#endregion

		#region IXPathTransformable Members

		/// <summary>
		/// A single point gives 0, and an empty path throws.
		/// </summary>
		public float Length
		{
			get
			{
				lock(SyncRoot)
				{
					if (Count < 1)
						throw new InvalidOperationException(RENSANIA.AssemblyResources.GetString(System.Globalization.CultureInfo.CurrentUICulture, "XPath.CountError"));

					if (Count == 1)
						return 0;

					Prepare();

					return lengths[Count - 1];
				}
			}
		}

		/// <summary>
		/// The setter marks the path dirty because the cached lengths and the tangent matrix were
		/// built with the old value.
		/// </summary>
		public float BendingPower
		{
			get
			{
				return bendingPower;
			}
			set
			{
				lock(SyncRoot)
				{
					bendingPower = value;
					needPrepare = true;
				}
			}
		}

		/// <summary>
		/// Each point goes through Vector3.TransformCoordinate, which divides by the resulting w.
		/// Each assignment runs OnSet, so the whole path is re-prepared once, on the next query.
		/// </summary>
		public void Transform(Matrix transform)
		{
			lock(SyncRoot)
			{
				for (int i = 0, count = Count; i < count; i++)
					this[i] = Vector3.TransformCoordinate(this[i], transform);
			}
		}

		#endregion
	}

	/// <summary>
	/// Presents a wrapped path in another frame. Points go out through matrix, tangents go out
	/// through matrixNT, and tangents passed in go back through invMatrixNT into the wrapped path's
	/// own frame.
	/// </summary>
	public class XPathTransform : IXPathTransformable
	{
		internal IXPath path;
		internal Matrix matrix;
		internal Matrix invMatrix;

		/// <summary>
		/// XSpaceUtility.MatrixNoTranslation applied to matrix and to its inverse. Only the tangent
		/// members use these.
		/// </summary>
		internal Matrix matrixNT;
		internal Matrix invMatrixNT;

		public XPathTransform(IXPath path, Matrix transform)
		{
			this.path = path;
			Transformation = transform;
		}

		public XPathTransform(IXPath path) : this(path, Matrix.Identity)
		{
		}

		[TypeConverter(typeof(MELMEREN.XSpace.Design.MatrixConverter))]
		public Matrix Transformation
		{
			get
			{
				return matrix;
			}
			// All four matrices are recomputed together under the lock, so callers that lock see
			// them in step.
			set
			{
				lock(SyncRoot)
				{
					matrix = value;
					invMatrix = Matrix.Invert(matrix);
					matrixNT = XSpaceUtility.MatrixNoTranslation(matrix);
					invMatrixNT = XSpaceUtility.MatrixNoTranslation(invMatrix);
				}
			}
		}

		#region IXPath Members

		public Vector3 GetPoint(double t)
		{
			lock(SyncRoot)
				return Vector3.TransformCoordinate(path.GetPoint(t), matrix);
		}

		public object SyncRoot { get { return this; } }

		public Vector3 GetTangent(double t)
		{
			lock(SyncRoot)
				return Vector3.TransformCoordinate(path.GetTangent(t), matrixNT);
		}

		/// <summary>
		/// Returns the wrapped path's length as is; the matrix is not applied to it.
		/// </summary>
		public float Length
		{
			get
			{
				lock(SyncRoot)
					return path.Length;
			}
		}

		public bool IsFlexible
		{
			get
			{
				lock(SyncRoot)
					return path.IsFlexible;
			}
		}

		public bool IsClosed
		{
			get
			{
				lock(SyncRoot)
					return path.IsClosed;
			}
		}

		public void SetStartTangent(Vector3 value)
		{
			lock(SyncRoot)
				path.SetStartTangent(Vector3.TransformCoordinate(value, invMatrixNT));
		}

		public void SetEndTangent(Vector3 value)
		{
			lock(SyncRoot)
				path.SetEndTangent(Vector3.TransformCoordinate(value, invMatrixNT));
		}

		public void ResetStartTangent()
		{
			lock(SyncRoot)
				path.ResetStartTangent();
		}

		public void ResetEndTangent()
		{
			lock(SyncRoot)
				path.ResetEndTangent();
		}

		#endregion

		#region IXPathTransformable Members

		/// <summary>
		/// With row vectors, matrix * transform applies the existing matrix first and the new one
		/// after it. Going through the setter refreshes the inverse and the direction matrices.
		/// </summary>
		public void Transform(Matrix transform)
		{
			lock(SyncRoot)
				Transformation = matrix * transform;
		}

		#endregion

		/// <summary>
		/// Wraps with the identity matrix, so results match the wrapped path until Transform is
		/// called.
		/// </summary>
		public static IXPathTransformable MakeTransformable(IXPath path)
		{
			return new XPathTransform(path);
		}
	}

	public abstract class XPathCollection : System.Collections.CollectionBase
	{
		protected XPathCollection()
		{
		}

		public IXPath this[int i]
		{
			get { return (IXPath)List[i]; }
			set { List[i] = value; }
		}

		public object SyncRoot { get { return this; } }

		public int Add(IXPath value)
		{
			return List.Add(value);
		}

		public void Remove(IXPath value)
		{
			List.Remove(value);
		}

		/// <summary>
		/// Inserts each path into the target starting at index and shifts what was there: index 2
		/// with three paths fills positions 2, 3 and 4. Only this collection's lock is held.
		/// </summary>
		public void CopyTo(XPathCollection collection, int index)
		{
			if (collection == null)
				throw new ArgumentNullException("collection");
			int i = 0;

			lock(SyncRoot)
			{
				foreach (IXPath path in this)
					collection.Insert(index + i++, path);
			}
		}

		public void Insert(int index, IXPath value)
		{
			List.Insert(index, value);
		}

		protected override void OnValidate(Object value)
		{
			if (!(value is IXPath))
				throw new ArgumentException(RENSANIA.AssemblyResources.GetString(System.Globalization.CultureInfo.CurrentUICulture, "XPathCollection.ValueIXPathType"), "value");
		}
	}

	/// <summary>
	/// Circular arc of the given radius, parameterized by angle: t = 0 is at startAlpha and t = 1
	/// is at startAlpha + deltaAlpha. The local frame maps to world space through the inverse of
	/// circleTransform.
	/// </summary>
	public class XArcPath : IXPath
	{
		internal float startAlpha;
		internal float radius = 1;
		internal Vector3 midpoint = Vector3.Empty;
		/// <summary>
		/// 2π as a float, so a default object is a full unit circle around the origin in the XY
		/// plane.
		/// </summary>
		internal float deltaAlpha = 6.2831855f;
		internal Matrix circleTransform = Matrix.Identity;
		internal Matrix circleTransformNT = Matrix.Identity;

		public XArcPath()
		{
		}

		public XArcPath(float radius)
		{
			this.radius = radius;
		}

		/// <summary>
		/// Builds circleTransform from a translation by -midpoint and from rotations derived from
		/// p1 and p2, and reports the angles of p1 and p2 in the XY plane of the intermediate
		/// frames. p1 and p2 are value copies, so the in-place TransformCoordinate calls leave the
		/// caller's vectors unchanged.
		/// </summary>
		private void SetCircleTransform(Vector3 midpoint, Vector3 p1, Vector3 p2, out float alpha1, out float alpha2)
		{
			circleTransform = Matrix.Translation(-midpoint);
			p1.TransformCoordinate(circleTransform);

			Matrix mx = Matrix.RotationX((float)Math.Atan2(p1.Z, p1.Y));
			p1.TransformCoordinate(mx);

			alpha1 = (float)Math.Atan2(p1.Y, p1.X);
			Matrix my = Matrix.RotationZ(-alpha1);
			circleTransform *= mx * my;

			p2.TransformCoordinate(circleTransform);
			Matrix mx2 = Matrix.RotationX((float)Math.Atan2(p2.Z, p2.Y));
			circleTransform *= mx2 * Matrix.Invert(my);

			p2.TransformCoordinate(mx2);
			alpha2 = (float)Math.Atan2(p2.Y, p2.X);
			circleTransformNT = XSpaceUtility.MatrixNoTranslation(circleTransform);
		}

		/// <summary>
		/// startPoint sets the radius and the start angle. planePoint only orients the frame and
		/// its angle is discarded, and alpha is the signed sweep.
		/// </summary>
		public XArcPath(Vector3 midpoint, Vector3 startPoint, float alpha, Vector3 planePoint)
		{
			this.midpoint = midpoint;
			radius = (startPoint - midpoint).Length();
			float alpha2;
			SetCircleTransform(midpoint, startPoint, planePoint, out startAlpha, out alpha2);
			deltaAlpha = alpha;
		}

		/// <summary>
		/// The sweep is the angle that SetCircleTransform reports for endPoint.
		/// </summary>
		public XArcPath(Vector3 midpoint, Vector3 startPoint, Vector3 endPoint)
		{
			this.midpoint = midpoint;
			radius = (startPoint - midpoint).Length();
			float endAlpha;
			SetCircleTransform(midpoint, startPoint, endPoint, out startAlpha, out endAlpha);
			deltaAlpha = endAlpha;
		}

		#region IXPath Members

		/// <summary>
		/// Example with the defaults: t = 0.25 gives alpha = π/2 and the point (0, 1, 0). The
		/// inverse transform is recomputed on every call.
		/// </summary>
		public Vector3 GetPoint(double t)
		{
			lock(SyncRoot)
			{
				double alpha = startAlpha + deltaAlpha * t;
				return Vector3.TransformCoordinate(new Vector3((float)(radius * Math.Cos(alpha)), (float)(radius * Math.Sin(alpha)), 0), Matrix.Invert(circleTransform));
			}
		}

		public Vector3 GetTangent(double t)
		{
			lock(SyncRoot)
			{
				double alpha = startAlpha + deltaAlpha * t;
				// The local direction (-sin α, cos α, 0) is flipped for a negative sweep, so it
				// points the way t increases.
				return Vector3.TransformCoordinate(new Vector3((float)(-Math.Sin(alpha)), (float)Math.Cos(alpha), 0) * (deltaAlpha < 0 ? -1f : 1f), Matrix.Invert(circleTransformNT));
			}
		}

		public object SyncRoot { get { return this; } }

		/// <summary>
		/// The default full unit circle gives 2π.
		/// </summary>
		public float Length
		{
			get
			{
				lock(SyncRoot)
					return (float)(Math.Abs(deltaAlpha) * radius);
			}
		}

		public bool IsClosed
		{
			get
			{
				// Closed when the absolute sweep equals 2π as judged by XMath.Equals.
				lock(SyncRoot)
					return XMath.Equals(Math.Abs(deltaAlpha), 6.2831855f);
			}
		}

		public bool IsFlexible
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// An arc cannot be reshaped: IsFlexible is false, and all four tangent members throw.
		/// </summary>
		public void SetStartTangent(Vector3 value)
		{
			throw new InvalidOperationException(RENSANIA.AssemblyResources.GetString(System.Globalization.CultureInfo.CurrentUICulture, "XArcPath.NotFlexible"));
		}

		public void SetEndTangent(Vector3 value)
		{
			throw new InvalidOperationException(RENSANIA.AssemblyResources.GetString(System.Globalization.CultureInfo.CurrentUICulture, "XArcPath.NotFlexible"));
		}

		public void ResetStartTangent()
		{
			throw new InvalidOperationException(RENSANIA.AssemblyResources.GetString(System.Globalization.CultureInfo.CurrentUICulture, "XArcPath.NotFlexible"));
		}

		public void ResetEndTangent()
		{
			throw new InvalidOperationException(RENSANIA.AssemblyResources.GetString(System.Globalization.CultureInfo.CurrentUICulture, "XArcPath.NotFlexible"));
		}
		#endregion
	}
}
