// Stands in for Managed DirectX: Microsoft.DirectX.Plane (the plane A x + B y + C z + D = 0).
using System;
using System.Runtime.InteropServices;

namespace Microsoft.DirectX
{
	/// <summary>The plane of the points (x, y, z) with A x + B y + C z + D = 0.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Plane
	{
		public float A;
		public float B;
		public float C;
		public float D;

		/// <summary>Scales the plane so that its normal (A, B, C) has unit length.</summary>
		public static Plane Normalize(Plane p)
		{
			float length = (float)Math.Sqrt(p.A * p.A + p.B * p.B + p.C * p.C);
			if (length > 0)
			{
				p.A /= length;
				p.B /= length;
				p.C /= length;
				p.D /= length;
			}
			return p;
		}

		/// <summary>A x + B y + C z + D w: for a normalized plane and w = 1, the signed distance of the point.</summary>
		public float Dot(Vector4 v)
		{
			return A * v.X + B * v.Y + C * v.Z + D * v.W;
		}

		public override string ToString()
		{
			return "A: " + A + " B: " + B + " C: " + C + " D: " + D;
		}
	}
}
