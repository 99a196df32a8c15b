using System;
using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A ray: a starting point and a direction (not necessarily of unit length), e.g. from the
	/// camera through a pixel, or from a sprite straight down to the terrain.
	/// </summary>
	[Serializable]
	public struct XRay
	{
		private Vector3 origin;
		private Vector3 direction;

		/// <summary>
		/// Creates a ray from <paramref name="origin"/> in <paramref name="direction"/>.
		/// </summary>
		public XRay(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction;
		}

		/// <summary>Where the ray starts.</summary>
		public Vector3 Origin
		{
			get { return origin; }
			set { origin = value; }
		}

		/// <summary>Which way the ray goes.</summary>
		public Vector3 Direction
		{
			get { return direction; }
			set { direction = value; }
		}

		/// <summary>
		/// Moves the ray by <paramref name="transformation"/>: the origin as a point, the
		/// direction as a direction (without the translation).
		/// </summary>
		public void Transform(Matrix transformation)
		{
			Vector3 end = Vector3.TransformCoordinate(origin + direction, transformation);
			origin = Vector3.TransformCoordinate(origin, transformation);
			direction = end - origin;
		}

		/// <summary>
		/// Distance along the ray from <see cref="Origin"/> to where it reaches the height
		/// <paramref name="y"/>; infinite when the ray is level and not at that height.
		/// </summary>
		public float GetYDistance(float y)
		{
			if (direction.Y == 0f)
				return origin.Y == y ? 0f : float.PositiveInfinity;
			float t = (y - origin.Y) / direction.Y;
			return t * direction.Length();
		}

		/// <summary>
		/// Signed distance from <see cref="Origin"/>, along the ray, of the foot of the
		/// perpendicular from <paramref name="point"/>.
		/// </summary>
		public float GetProjection(Vector3 point)
		{
			float length = direction.Length();
			if (length == 0f) return 0f;
			return Vector3.Dot(point - origin, direction) / length;
		}
	}
}
