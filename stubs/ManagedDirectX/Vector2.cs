// Stands in for Managed DirectX: Microsoft.DirectX.Vector2 (two floats, sequential layout).
using System;
using System.Runtime.InteropServices;

namespace Microsoft.DirectX
{
	/// <summary>A two-component vector of floats.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Vector2
	{
		public float X;
		public float Y;

		public Vector2(float valueX, float valueY)
		{
			X = valueX;
			Y = valueY;
		}

		/// <summary>The zero vector.</summary>
		public static Vector2 Empty
		{
			get { return new Vector2(); }
		}

		/// <summary>The point v1 + f (v2 - v1) + g (v3 - v1).</summary>
		public static Vector2 BaryCentric(Vector2 v1, Vector2 v2, Vector2 v3, float f, float g)
		{
			return new Vector2(
				v1.X + f * (v2.X - v1.X) + g * (v3.X - v1.X),
				v1.Y + f * (v2.Y - v1.Y) + g * (v3.Y - v1.Y));
		}

		public static Vector2 operator +(Vector2 left, Vector2 right)
		{
			return new Vector2(left.X + right.X, left.Y + right.Y);
		}

		public static Vector2 operator -(Vector2 left, Vector2 right)
		{
			return new Vector2(left.X - right.X, left.Y - right.Y);
		}

		public static bool operator ==(Vector2 left, Vector2 right)
		{
			return left.X == right.X && left.Y == right.Y;
		}

		public static bool operator !=(Vector2 left, Vector2 right)
		{
			return !(left == right);
		}

		public override bool Equals(object compare)
		{
			return compare is Vector2 && this == (Vector2)compare;
		}

		public override int GetHashCode()
		{
			return X.GetHashCode() ^ (Y.GetHashCode() * 397);
		}

		public override string ToString()
		{
			return "X: " + X + " Y: " + Y;
		}
	}
}
