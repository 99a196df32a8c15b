using System;

namespace MELMEREN.Baltie
{
	/// <summary>
	/// Integer three-component vector, e.g. the grid position of a cube in a Baltie space.
	/// Equal vectors have equal hash codes, so it serves as a key of hash tables.
	/// </summary>
	[Serializable]
	public struct Vector3Int
	{
		/// <summary>
		/// The zero vector <c>(0, 0, 0)</c>.
		/// </summary>
		public static readonly Vector3Int Empty = new Vector3Int(0, 0, 0);

		/// <summary>
		/// X component.
		/// </summary>
		public int X;
		/// <summary>
		/// Y component.
		/// </summary>
		public int Y;
		/// <summary>
		/// Z component.
		/// </summary>
		public int Z;

		/// <summary>
		/// Creates a vector from its components.
		/// </summary>
		public Vector3Int(int x, int y, int z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		/// <summary>
		/// Vectors are equal when all three components are.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is Vector3Int))
				return false;
			Vector3Int v = (Vector3Int)obj;
			return X == v.X && Y == v.Y && Z == v.Z;
		}

		/// <summary>
		/// Mixes the three components, so that neighbouring cubes fall into different buckets.
		/// </summary>
		public override int GetHashCode()
		{
			return unchecked((X * 73856093) ^ (Y * 19349663) ^ (Z * 83492791));
		}

		public static bool operator ==(Vector3Int a, Vector3Int b)
		{
			return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
		}

		public static bool operator !=(Vector3Int a, Vector3Int b)
		{
			return !(a == b);
		}

		/// <summary>
		/// E.g. <c>(1, 0, -2)</c>.
		/// </summary>
		public override string ToString()
		{
			return "(" + X + ", " + Y + ", " + Z + ")";
		}
	}
}
