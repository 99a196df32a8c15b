// Stands in for Managed DirectX: Microsoft.DirectX.Vector3 (three floats, sequential layout; the
// callers take pointers to it and write it into vertex buffers).
using System;
using System.Runtime.InteropServices;
using Microsoft.DirectX.Direct3D;

namespace Microsoft.DirectX
{
	/// <summary>A three-component vector of floats.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Vector3
	{
		public float X;
		public float Y;
		public float Z;

		public Vector3(float valueX, float valueY, float valueZ)
		{
			X = valueX;
			Y = valueY;
			Z = valueZ;
		}

		/// <summary>The zero vector.</summary>
		public static Vector3 Empty
		{
			get { return new Vector3(); }
		}

		public float Length()
		{
			return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
		}

		public float LengthSq()
		{
			return X * X + Y * Y + Z * Z;
		}

		public static float Length(Vector3 source)
		{
			return source.Length();
		}

		public static float LengthSq(Vector3 source)
		{
			return source.LengthSq();
		}

		/// <summary>Scales this vector to unit length (a zero vector stays zero).</summary>
		public void Normalize()
		{
			float length = Length();
			if (length > 0)
			{
				X /= length;
				Y /= length;
				Z /= length;
			}
		}

		public static Vector3 Normalize(Vector3 source)
		{
			source.Normalize();
			return source;
		}

		public static float Dot(Vector3 left, Vector3 right)
		{
			return left.X * right.X + left.Y * right.Y + left.Z * right.Z;
		}

		public static Vector3 Cross(Vector3 left, Vector3 right)
		{
			return new Vector3(
				left.Y * right.Z - left.Z * right.Y,
				left.Z * right.X - left.X * right.Z,
				left.X * right.Y - left.Y * right.X);
		}

		public void Add(Vector3 source)
		{
			X += source.X;
			Y += source.Y;
			Z += source.Z;
		}

		public void Scale(float scalingFactor)
		{
			X *= scalingFactor;
			Y *= scalingFactor;
			Z *= scalingFactor;
		}

		public static Vector3 Multiply(Vector3 source, float f)
		{
			return source * f;
		}

		public static Vector3 Lerp(Vector3 left, Vector3 right, float interpolater)
		{
			return left + (right - left) * interpolater;
		}

		/// <summary>The point v1 + f (v2 - v1) + g (v3 - v1) of the triangle's plane.</summary>
		public static Vector3 BaryCentric(Vector3 v1, Vector3 v2, Vector3 v3, float f, float g)
		{
			return v1 + (v2 - v1) * f + (v3 - v1) * g;
		}

		/// <summary>Hermite spline between position1 and position2 with the given tangents.</summary>
		public static Vector3 Hermite(Vector3 position, Vector3 tangent, Vector3 position2, Vector3 tangent2, float weightingFactor)
		{
			float s = weightingFactor, s2 = s * s, s3 = s2 * s;
			float h1 = 2 * s3 - 3 * s2 + 1;
			float h2 = -2 * s3 + 3 * s2;
			float h3 = s3 - 2 * s2 + s;
			float h4 = s3 - s2;
			return position * h1 + position2 * h2 + tangent * h3 + tangent2 * h4;
		}

		/// <summary>Transforms the point (X, Y, Z, 1) by the matrix and projects it back to w = 1.</summary>
		public static Vector3 TransformCoordinate(Vector3 source, Matrix sourceMatrix)
		{
			Vector4 v = Vector4.Transform(new Vector4(source.X, source.Y, source.Z, 1), sourceMatrix);
			if (v.W != 0 && v.W != 1)
				return new Vector3(v.X / v.W, v.Y / v.W, v.Z / v.W);
			return new Vector3(v.X, v.Y, v.Z);
		}

		public void TransformCoordinate(Matrix sourceMatrix)
		{
			this = TransformCoordinate(this, sourceMatrix);
		}

		/// <summary>Transforms the direction (X, Y, Z, 0) by the matrix: its translation and w column do not apply.</summary>
		public void TransformNormal(Matrix sourceMatrix)
		{
			Vector4 v = Vector4.Transform(new Vector4(X, Y, Z, 0), sourceMatrix);
			this = new Vector3(v.X, v.Y, v.Z);
		}

		/// <summary>Maps a point in viewport (screen) coordinates back into object space.</summary>
		public static Vector3 Unproject(Vector3 v, Viewport viewport, Matrix projection, Matrix view, Matrix world)
		{
			Matrix inverse = Matrix.Invert(world * view * projection);
			Vector3 clip = new Vector3(
				(v.X - viewport.X) / viewport.Width * 2f - 1f,
				1f - (v.Y - viewport.Y) / viewport.Height * 2f,
				viewport.MaxZ == viewport.MinZ ? v.Z : (v.Z - viewport.MinZ) / (viewport.MaxZ - viewport.MinZ));
			return TransformCoordinate(clip, inverse);
		}

		public static Vector3 operator +(Vector3 left, Vector3 right)
		{
			return new Vector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
		}

		public static Vector3 operator -(Vector3 left, Vector3 right)
		{
			return new Vector3(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
		}

		public static Vector3 operator -(Vector3 vec)
		{
			return new Vector3(-vec.X, -vec.Y, -vec.Z);
		}

		public static Vector3 operator *(Vector3 left, float right)
		{
			return new Vector3(left.X * right, left.Y * right, left.Z * right);
		}

		public static Vector3 operator *(float left, Vector3 right)
		{
			return right * left;
		}

		public static bool operator ==(Vector3 left, Vector3 right)
		{
			return left.X == right.X && left.Y == right.Y && left.Z == right.Z;
		}

		public static bool operator !=(Vector3 left, Vector3 right)
		{
			return !(left == right);
		}

		public override bool Equals(object compare)
		{
			return compare is Vector3 && this == (Vector3)compare;
		}

		public override int GetHashCode()
		{
			return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
		}

		public override string ToString()
		{
			return "X: " + X + " Y: " + Y + " Z: " + Z;
		}
	}
}
