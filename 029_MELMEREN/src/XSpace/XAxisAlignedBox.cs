using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Axis-aligned bounding box given by its minimal and maximal corner.
	/// The empty box has its minimum above its maximum, so that the first
	/// <see cref="Include"/> sets both corners to the included point.
	/// </summary>
	[Serializable]
	public struct XAxisAlignedBox : IXBoxVertices
	{
		/// <summary>
		/// The box that contains no point.
		/// </summary>
		public static readonly XAxisAlignedBox Empty = new XAxisAlignedBox(
			new Vector3(float.MaxValue, float.MaxValue, float.MaxValue),
			new Vector3(float.MinValue, float.MinValue, float.MinValue));

		/// <summary>
		/// Minimal corner.
		/// </summary>
		public Vector3 Minimum;
		/// <summary>
		/// Maximal corner.
		/// </summary>
		public Vector3 Maximum;

		/// <summary>
		/// Creates a box from its minimal and maximal corner.
		/// </summary>
		public XAxisAlignedBox(Vector3 minimum, Vector3 maximum)
		{
			Minimum = minimum;
			Maximum = maximum;
		}

		/// <summary>
		/// The box of all vertices of a mesh (the position comes first in every vertex format).
		/// </summary>
		public static unsafe XAxisAlignedBox FromMesh(Mesh mesh)
		{
			if (mesh == null) throw new ArgumentNullException("mesh");
			XAxisAlignedBox result = Empty;
			lock (mesh) {
				int stride = VertexInformation.GetFormatSize(mesh.VertexFormat);
				int count = mesh.NumberVertices;
				GraphicsStream stream = mesh.LockVertexBuffer(LockFlags.ReadOnly);
				try {
					byte* data = (byte*)stream.InternalDataPointer;
					for (int i = 0; i < count; i++)
						result.Include(*(Vector3*)(data + i * stride));
				} finally {
					mesh.UnlockVertexBuffer();
				}
			}
			return result;
		}

		/// <summary>
		/// True when the box contains no point (a minimum above the maximum on some axis).
		/// </summary>
		public bool IsEmpty
		{
			get { return Minimum.X > Maximum.X || Minimum.Y > Maximum.Y || Minimum.Z > Maximum.Z; }
		}

		/// <summary>
		/// Edge lengths; zero for the empty box.
		/// </summary>
		public Vector3 Size
		{
			get { return IsEmpty ? Vector3.Empty : Maximum - Minimum; }
		}

		/// <summary>
		/// Middle point of the box.
		/// </summary>
		public Vector3 Center
		{
			get { return IsEmpty ? Vector3.Empty : (Minimum + Maximum) * 0.5f; }
		}

		/// <summary>
		/// Radius of the sphere around <see cref="Center"/> that touches the corners: half the diagonal.
		/// </summary>
		public float Radius
		{
			get { return Size.Length() * 0.5f; }
		}

		/// <summary>
		/// Grows the box so that it contains <paramref name="point"/>.
		/// </summary>
		public void Include(Vector3 point)
		{
			if (point.X < Minimum.X) Minimum.X = point.X;
			if (point.Y < Minimum.Y) Minimum.Y = point.Y;
			if (point.Z < Minimum.Z) Minimum.Z = point.Z;
			if (point.X > Maximum.X) Maximum.X = point.X;
			if (point.Y > Maximum.Y) Maximum.Y = point.Y;
			if (point.Z > Maximum.Z) Maximum.Z = point.Z;
		}

		/// <summary>
		/// Corner <paramref name="i"/> (0-7): bit 0 picks the X of the maximum, bit 1 the Y, bit 2 the Z.
		/// </summary>
		public Vector3 GetVertex(int i)
		{
			return new Vector3(
				(i & 1) != 0 ? Maximum.X : Minimum.X,
				(i & 2) != 0 ? Maximum.Y : Minimum.Y,
				(i & 4) != 0 ? Maximum.Z : Minimum.Z);
		}

		/// <summary>
		/// The point named by <paramref name="point"/>: on each axis the minimum, the maximum
		/// or, for both bits (or none), the middle.
		/// </summary>
		public Vector3 GetPoint(XRelativePoint point)
		{
			return new Vector3(
				GetCoordinate((int)(point & XRelativePoint.XMask), (int)XRelativePoint.XMin, (int)XRelativePoint.XMax, Minimum.X, Maximum.X),
				GetCoordinate((int)(point & XRelativePoint.YMask), (int)XRelativePoint.YMin, (int)XRelativePoint.YMax, Minimum.Y, Maximum.Y),
				GetCoordinate((int)(point & XRelativePoint.ZMask), (int)XRelativePoint.ZMin, (int)XRelativePoint.ZMax, Minimum.Z, Maximum.Z));
		}

		private static float GetCoordinate(int bits, int minBit, int maxBit, float min, float max)
		{
			if (bits == minBit) return min;
			if (bits == maxBit) return max;
			return (min + max) * 0.5f;
		}

		/// <summary>
		/// Replaces the box by the axis-aligned box around its eight corners transformed by
		/// <paramref name="transformation"/>. The empty box stays empty.
		/// </summary>
		public void Transform(Matrix transformation)
		{
			if (IsEmpty) return;
			XAxisAlignedBox result = Empty;
			for (int i = 0; i < 8; i++)
				result.Include(Vector3.TransformCoordinate(GetVertex(i), transformation));
			this = result;
		}
	}
}
