// Stands in for Managed DirectX: Microsoft.DirectX.Vector4 (four floats, sequential layout).
using System;
using System.Runtime.InteropServices;

namespace Microsoft.DirectX
{
	/// <summary>A four-component vector of floats.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Vector4
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Vector4(float valueX, float valueY, float valueZ, float valueW)
		{
			X = valueX;
			Y = valueY;
			Z = valueZ;
			W = valueW;
		}

		/// <summary>The row vector times the matrix.</summary>
		public static Vector4 Transform(Vector4 vector, Matrix sourceMatrix)
		{
			Matrix m = sourceMatrix;
			return new Vector4(
				vector.X * m.M11 + vector.Y * m.M21 + vector.Z * m.M31 + vector.W * m.M41,
				vector.X * m.M12 + vector.Y * m.M22 + vector.Z * m.M32 + vector.W * m.M42,
				vector.X * m.M13 + vector.Y * m.M23 + vector.Z * m.M33 + vector.W * m.M43,
				vector.X * m.M14 + vector.Y * m.M24 + vector.Z * m.M34 + vector.W * m.M44);
		}

		public override string ToString()
		{
			return "X: " + X + " Y: " + Y + " Z: " + Z + " W: " + W;
		}
	}
}
