using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Oriented bounding box: a center, three orthonormal axes and the half-extent along each axis.
	/// Two boxes are tested for intersection with <c>&amp;</c> (separating axis test).
	/// </summary>
	[Serializable]
	public struct XOrientedBox
	{
		private Vector3 center;
		private Vector3 axis0;
		private Vector3 axis1;
		private Vector3 axis2;
		/// <summary>
		/// Half of the edge length along axis 0, 1 and 2.
		/// </summary>
		private Vector3 extents;

		/// <summary>
		/// Creates a box from its center, three orthonormal axes and the half-extents along them.
		/// </summary>
		public XOrientedBox(Vector3 center, Vector3 axis0, Vector3 axis1, Vector3 axis2, Vector3 extents)
		{
			this.center = center;
			this.axis0 = axis0;
			this.axis1 = axis1;
			this.axis2 = axis2;
			this.extents = extents;
		}

		/// <summary>
		/// The box fitted around the vertices of a mesh.
		/// </summary>
		public static XOrientedBox FromMesh(Mesh mesh)
		{
			return XSpaceUtility.ComputeVerticesOBB(XSpaceUtility.GetMeshVertices(mesh));
		}

		/// <summary>
		/// Middle point of the box.
		/// </summary>
		public Vector3 Center
		{
			get { return center; }
		}

		/// <summary>
		/// Unit axis <paramref name="i"/> (0, 1 or 2).
		/// </summary>
		public Vector3 GetAxis(int i)
		{
			switch (i) {
				case 0: return axis0;
				case 1: return axis1;
				case 2: return axis2;
				default: throw new ArgumentOutOfRangeException("i");
			}
		}

		private float GetExtent(int i)
		{
			return i == 0 ? extents.X : (i == 1 ? extents.Y : extents.Z);
		}

		/// <summary>
		/// Volume of the box, eight times the product of the half-extents.
		/// </summary>
		public float Volume
		{
			get { return 8f * extents.X * extents.Y * extents.Z; }
		}

		/// <summary>
		/// Moves the box by <paramref name="transformation"/>; a scale in the matrix changes the
		/// extents, and the axes stay unit vectors.
		/// </summary>
		public void Transform(Matrix transformation)
		{
			center = Vector3.TransformCoordinate(center, transformation);
			TransformAxis(ref axis0, ref extents.X, transformation);
			TransformAxis(ref axis1, ref extents.Y, transformation);
			TransformAxis(ref axis2, ref extents.Z, transformation);
		}

		private static void TransformAxis(ref Vector3 axis, ref float extent, Matrix m)
		{
			Vector3 v = new Vector3(
				axis.X * m.M11 + axis.Y * m.M21 + axis.Z * m.M31,
				axis.X * m.M12 + axis.Y * m.M22 + axis.Z * m.M32,
				axis.X * m.M13 + axis.Y * m.M23 + axis.Z * m.M33);
			float length = v.Length();
			if (length > 0) {
				axis = v * (1f / length);
				extent *= length;
			}
		}

		/// <summary>
		/// True when the two boxes intersect. Tests the 15 possible separating axes: the three
		/// axes of each box and the nine cross products of an axis of one with an axis of the other.
		/// </summary>
		public static bool operator &(XOrientedBox a, XOrientedBox b)
		{
			const float epsilon = 1e-6f;
			float[,] r = new float[3, 3];
			float[,] absR = new float[3, 3];
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++) {
					r[i, j] = Vector3.Dot(a.GetAxis(i), b.GetAxis(j));
					absR[i, j] = Math.Abs(r[i, j]) + epsilon;
				}
			Vector3 d = b.center - a.center;
			float[] t = new float[] { Vector3.Dot(d, a.axis0), Vector3.Dot(d, a.axis1), Vector3.Dot(d, a.axis2) };
			float ra, rb;

			// axes of a
			for (int i = 0; i < 3; i++) {
				ra = a.GetExtent(i);
				rb = b.extents.X * absR[i, 0] + b.extents.Y * absR[i, 1] + b.extents.Z * absR[i, 2];
				if (Math.Abs(t[i]) > ra + rb) return false;
			}
			// axes of b
			for (int j = 0; j < 3; j++) {
				ra = a.extents.X * absR[0, j] + a.extents.Y * absR[1, j] + a.extents.Z * absR[2, j];
				rb = b.GetExtent(j);
				if (Math.Abs(t[0] * r[0, j] + t[1] * r[1, j] + t[2] * r[2, j]) > ra + rb) return false;
			}
			// cross products a(i) x b(j)
			for (int i = 0; i < 3; i++) {
				int i1 = (i + 1) % 3, i2 = (i + 2) % 3;
				for (int j = 0; j < 3; j++) {
					int j1 = (j + 1) % 3, j2 = (j + 2) % 3;
					ra = a.GetExtent(i1) * absR[i2, j] + a.GetExtent(i2) * absR[i1, j];
					rb = b.GetExtent(j1) * absR[i, j2] + b.GetExtent(j2) * absR[i, j1];
					if (Math.Abs(t[i2] * r[i1, j] - t[i1] * r[i2, j]) > ra + rb) return false;
				}
			}
			return true;
		}
	}
}
