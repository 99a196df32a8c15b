// Stands in for Managed DirectX: Microsoft.DirectX.Quaternion (X, Y, Z vector part, W scalar part).
using System;
using System.Runtime.InteropServices;

namespace Microsoft.DirectX
{
	/// <summary>
	/// A rotation quaternion. The product <c>a * b</c> is the rotation <c>a</c> followed by <c>b</c>,
	/// like the product of their matrices (<c>Matrix.RotationQuaternion(a * b)</c> equals
	/// <c>Matrix.RotationQuaternion(a) * Matrix.RotationQuaternion(b)</c>).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Quaternion
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Quaternion(float valueX, float valueY, float valueZ, float valueW)
		{
			X = valueX;
			Y = valueY;
			Z = valueZ;
			W = valueW;
		}

		/// <summary>The quaternion of no rotation (0, 0, 0, 1).</summary>
		public static Quaternion Identity
		{
			get { return new Quaternion(0, 0, 0, 1); }
		}

		/// <summary>Scales this quaternion to unit length (a zero quaternion stays zero).</summary>
		public void Normalize()
		{
			float length = (float)Math.Sqrt(X * X + Y * Y + Z * Z + W * W);
			if (length > 0)
			{
				X /= length;
				Y /= length;
				Z /= length;
				W /= length;
			}
		}

		/// <summary>The rotation by <paramref name="angle"/> radians about <paramref name="axis"/> (clockwise looking along the axis towards the origin, as the Matrix rotations).</summary>
		public static Quaternion RotationAxis(Vector3 axis, float angle)
		{
			axis.Normalize();
			float s = (float)Math.Sin(angle / 2);
			return new Quaternion(axis.X * s, axis.Y * s, axis.Z * s, (float)Math.Cos(angle / 2));
		}

		/// <summary>The rotation by roll about z, then pitch about x, then yaw about y.</summary>
		public static Quaternion RotationYawPitchRoll(float yaw, float pitch, float roll)
		{
			return RotationAxis(new Vector3(0, 0, 1), roll)
				* RotationAxis(new Vector3(1, 0, 0), pitch)
				* RotationAxis(new Vector3(0, 1, 0), yaw);
		}

		/// <summary>The rotation of the upper 3x3 part of a rotation matrix.</summary>
		public static Quaternion RotationMatrix(Matrix m)
		{
			Quaternion q;
			float trace = m.M11 + m.M22 + m.M33;
			if (trace > 0)
			{
				float s = (float)Math.Sqrt(trace + 1) * 2;
				q = new Quaternion((m.M23 - m.M32) / s, (m.M31 - m.M13) / s, (m.M12 - m.M21) / s, s / 4);
			}
			else if (m.M11 >= m.M22 && m.M11 >= m.M33)
			{
				float s = (float)Math.Sqrt(1 + m.M11 - m.M22 - m.M33) * 2;
				q = new Quaternion(s / 4, (m.M12 + m.M21) / s, (m.M13 + m.M31) / s, (m.M23 - m.M32) / s);
			}
			else if (m.M22 >= m.M33)
			{
				float s = (float)Math.Sqrt(1 + m.M22 - m.M11 - m.M33) * 2;
				q = new Quaternion((m.M12 + m.M21) / s, s / 4, (m.M23 + m.M32) / s, (m.M31 - m.M13) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1 + m.M33 - m.M11 - m.M22) * 2;
				q = new Quaternion((m.M13 + m.M31) / s, (m.M23 + m.M32) / s, s / 4, (m.M12 - m.M21) / s);
			}
			return q;
		}

		/// <summary>Splits a unit quaternion into its rotation axis (unit length; x axis for no rotation) and angle in radians.</summary>
		public static void ToAxisAngle(Quaternion q, ref Vector3 axis, ref float angle)
		{
			float w = Math.Max(-1f, Math.Min(1f, q.W));
			angle = 2 * (float)Math.Acos(w);
			axis = new Vector3(q.X, q.Y, q.Z);
			if (axis.LengthSq() > 0)
				axis.Normalize();
			else
				axis = new Vector3(1, 0, 0);
		}

		/// <summary>Spherical linear interpolation along the shorter arc.</summary>
		public static Quaternion Slerp(Quaternion q1, Quaternion q2, float t)
		{
			float cos = q1.X * q2.X + q1.Y * q2.Y + q1.Z * q2.Z + q1.W * q2.W;
			float sign = 1;
			if (cos < 0)
			{
				cos = -cos;
				sign = -1;
			}
			float k1, k2;
			if (cos > 0.9999f)
			{
				k1 = 1 - t;
				k2 = t;
			}
			else
			{
				float theta = (float)Math.Acos(cos);
				float sin = (float)Math.Sin(theta);
				k1 = (float)Math.Sin((1 - t) * theta) / sin;
				k2 = (float)Math.Sin(t * theta) / sin;
			}
			k2 *= sign;
			return new Quaternion(
				k1 * q1.X + k2 * q2.X, k1 * q1.Y + k2 * q2.Y,
				k1 * q1.Z + k2 * q2.Z, k1 * q1.W + k2 * q2.W);
		}

		/// <summary>The opposite rotation of a unit quaternion.</summary>
		public static Quaternion Conjugate(Quaternion q)
		{
			return new Quaternion(-q.X, -q.Y, -q.Z, q.W);
		}

		/// <summary>The rotation <paramref name="left"/> followed by <paramref name="right"/> (the Hamilton product right x left).</summary>
		public static Quaternion operator *(Quaternion left, Quaternion right)
		{
			Quaternion a = right, b = left;
			return new Quaternion(
				a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
				a.W * b.Y - a.X * b.Z + a.Y * b.W + a.Z * b.X,
				a.W * b.Z + a.X * b.Y - a.Y * b.X + a.Z * b.W,
				a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z);
		}

		public static bool operator ==(Quaternion left, Quaternion right)
		{
			return left.X == right.X && left.Y == right.Y && left.Z == right.Z && left.W == right.W;
		}

		public static bool operator !=(Quaternion left, Quaternion right)
		{
			return !(left == right);
		}

		public override bool Equals(object compare)
		{
			return compare is Quaternion && this == (Quaternion)compare;
		}

		public override int GetHashCode()
		{
			return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919) ^ (W.GetHashCode() * 104729);
		}

		public override string ToString()
		{
			return "X: " + X + " Y: " + Y + " Z: " + Z + " W: " + W;
		}
	}
}
