using System;
using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A plane given by its normal and a point on it.
	/// </summary>
	public struct XPlane
	{
		private Vector3 normal;
		private Vector3 point;

		public XPlane(Vector3 normal, Vector3 point)
		{
			this.normal = normal;
			this.point = point;
		}

		public Vector3 Normal
		{
			get { return normal; }
		}

		public Vector3 Point
		{
			get { return point; }
		}

		/// <summary>
		/// Moves the plane by <paramref name="transformation"/>.
		/// </summary>
		public void Transform(Matrix transformation)
		{
			Vector3 tip = Vector3.TransformCoordinate(point + normal, transformation);
			point = Vector3.TransformCoordinate(point, transformation);
			normal = tip - point;
		}

		/// <summary>
		/// Where <paramref name="ray"/> meets the plane, at or ahead of its origin; false when
		/// it runs parallel to the plane or away from it.
		/// </summary>
		public bool Intersect(XRay ray, ref Vector3 intersection)
		{
			float denominator = Vector3.Dot(normal, ray.Direction);
			if (denominator == 0f) return false;
			float t = Vector3.Dot(normal, point - ray.Origin) / denominator;
			if (t < 0f) return false;
			intersection = ray.Origin + ray.Direction * t;
			return true;
		}
	}
}
