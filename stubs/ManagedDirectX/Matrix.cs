// Stands in for Managed DirectX: Microsoft.DirectX.Matrix (4x4 floats, row vectors times matrix,
// left-handed, as Direct3D uses them).
using System;
using System.Runtime.InteropServices;

namespace Microsoft.DirectX
{
	/// <summary>A 4x4 matrix of floats; points are row vectors multiplied on the left.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Matrix
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		/// <summary>The identity matrix.</summary>
		public static Matrix Identity
		{
			get
			{
				Matrix m = new Matrix();
				m.M11 = m.M22 = m.M33 = m.M44 = 1;
				return m;
			}
		}

		/// <summary>The matrix of zeros.</summary>
		public static Matrix Zero
		{
			get { return new Matrix(); }
		}

		float this[int row, int column]
		{
			get
			{
				switch (row * 4 + column)
				{
					case 0: return M11; case 1: return M12; case 2: return M13; case 3: return M14;
					case 4: return M21; case 5: return M22; case 6: return M23; case 7: return M24;
					case 8: return M31; case 9: return M32; case 10: return M33; case 11: return M34;
					case 12: return M41; case 13: return M42; case 14: return M43; default: return M44;
				}
			}
			set
			{
				switch (row * 4 + column)
				{
					case 0: M11 = value; break; case 1: M12 = value; break; case 2: M13 = value; break; case 3: M14 = value; break;
					case 4: M21 = value; break; case 5: M22 = value; break; case 6: M23 = value; break; case 7: M24 = value; break;
					case 8: M31 = value; break; case 9: M32 = value; break; case 10: M33 = value; break; case 11: M34 = value; break;
					case 12: M41 = value; break; case 13: M42 = value; break; case 14: M43 = value; break; default: M44 = value; break;
				}
			}
		}

		static Matrix Multiply(Matrix left, Matrix right)
		{
			Matrix result = new Matrix();
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					result[i, j] = left[i, 0] * right[0, j] + left[i, 1] * right[1, j] + left[i, 2] * right[2, j] + left[i, 3] * right[3, j];
			return result;
		}

		public static Matrix operator *(Matrix left, Matrix right)
		{
			return Multiply(left, right);
		}

		public static bool operator ==(Matrix left, Matrix right)
		{
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					if (left[i, j] != right[i, j])
						return false;
			return true;
		}

		public static bool operator !=(Matrix left, Matrix right)
		{
			return !(left == right);
		}

		public override bool Equals(object compare)
		{
			return compare is Matrix && this == (Matrix)compare;
		}

		public override int GetHashCode()
		{
			int hash = 0;
			for (int i = 0; i < 16; i++)
				hash = hash * 31 + this[i / 4, i % 4].GetHashCode();
			return hash;
		}

		public static Matrix Translation(float offsetX, float offsetY, float offsetZ)
		{
			Matrix m = Identity;
			m.M41 = offsetX;
			m.M42 = offsetY;
			m.M43 = offsetZ;
			return m;
		}

		public static Matrix Translation(Vector3 offset)
		{
			return Translation(offset.X, offset.Y, offset.Z);
		}

		public static Matrix Scaling(float x, float y, float z)
		{
			Matrix m = new Matrix();
			m.M11 = x;
			m.M22 = y;
			m.M33 = z;
			m.M44 = 1;
			return m;
		}

		public static Matrix Scaling(Vector3 v)
		{
			return Scaling(v.X, v.Y, v.Z);
		}

		/// <summary>Rotation about the x axis, clockwise looking along the axis towards the origin.</summary>
		public static Matrix RotationX(float angle)
		{
			float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
			Matrix m = Identity;
			m.M22 = c; m.M23 = s;
			m.M32 = -s; m.M33 = c;
			return m;
		}

		public static Matrix RotationY(float angle)
		{
			float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
			Matrix m = Identity;
			m.M11 = c; m.M13 = -s;
			m.M31 = s; m.M33 = c;
			return m;
		}

		public static Matrix RotationZ(float angle)
		{
			float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
			Matrix m = Identity;
			m.M11 = c; m.M12 = s;
			m.M21 = -s; m.M22 = c;
			return m;
		}

		/// <summary>The rotation matrix of a unit quaternion.</summary>
		public static Matrix RotationQuaternion(Quaternion quat)
		{
			float x = quat.X, y = quat.Y, z = quat.Z, w = quat.W;
			Matrix m = Identity;
			m.M11 = 1 - 2 * (y * y + z * z);
			m.M12 = 2 * (x * y + z * w);
			m.M13 = 2 * (x * z - y * w);
			m.M21 = 2 * (x * y - z * w);
			m.M22 = 1 - 2 * (x * x + z * z);
			m.M23 = 2 * (y * z + x * w);
			m.M31 = 2 * (x * z + y * w);
			m.M32 = 2 * (y * z - x * w);
			m.M33 = 1 - 2 * (x * x + y * y);
			return m;
		}

		/// <summary>Left-handed perspective projection from a vertical field of view; depth maps to 0..1.</summary>
		public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane)
		{
			float yScale = 1f / (float)Math.Tan(fieldOfViewY / 2);
			Matrix m = new Matrix();
			m.M11 = yScale / aspectRatio;
			m.M22 = yScale;
			m.M33 = zfarPlane / (zfarPlane - znearPlane);
			m.M34 = 1;
			m.M43 = -znearPlane * zfarPlane / (zfarPlane - znearPlane);
			return m;
		}

		/// <summary>Left-handed orthogonal projection of a width x height view volume; depth maps to 0..1.</summary>
		public static Matrix OrthoLH(float width, float height, float znearPlane, float zfarPlane)
		{
			Matrix m = Identity;
			m.M11 = 2f / width;
			m.M22 = 2f / height;
			m.M33 = 1f / (zfarPlane - znearPlane);
			m.M43 = znearPlane / (znearPlane - zfarPlane);
			return m;
		}

		static Matrix TransposeMatrix(Matrix source)
		{
			Matrix result = new Matrix();
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					result[i, j] = source[j, i];
			return result;
		}

		/// <summary>Sets this matrix to the transpose of the given one.</summary>
		public void Transpose(Matrix source)
		{
			this = TransposeMatrix(source);
		}

		/// <summary>The inverse matrix (Gauss-Jordan elimination with partial pivoting).</summary>
		/// <exception cref="InvalidOperationException">The matrix is singular.</exception>
		public static Matrix Invert(Matrix source)
		{
			double[,] a = new double[4, 8];
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
					a[i, j] = source[i, j];
				a[i, 4 + i] = 1;
			}
			for (int col = 0; col < 4; col++)
			{
				int pivot = col;
				for (int r = col + 1; r < 4; r++)
					if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
						pivot = r;
				if (a[pivot, col] == 0)
					throw new InvalidOperationException("The matrix cannot be inverted.");
				if (pivot != col)
					for (int j = 0; j < 8; j++)
					{
						double t = a[col, j];
						a[col, j] = a[pivot, j];
						a[pivot, j] = t;
					}
				double p = a[col, col];
				for (int j = 0; j < 8; j++)
					a[col, j] /= p;
				for (int r = 0; r < 4; r++)
				{
					if (r == col || a[r, col] == 0)
						continue;
					double f = a[r, col];
					for (int j = 0; j < 8; j++)
						a[r, j] -= f * a[col, j];
				}
			}
			Matrix result = new Matrix();
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					result[i, j] = (float)a[i, 4 + j];
			return result;
		}

		public override string ToString()
		{
			return string.Format("[{0} {1} {2} {3}] [{4} {5} {6} {7}] [{8} {9} {10} {11}] [{12} {13} {14} {15}]",
				M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44);
		}
	}
}
