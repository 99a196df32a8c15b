using System;
using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A view of an <see cref="XViewportMouseController"/>: the point looked at, the distance of
	/// the camera from it and the camera's yaw and pitch in radians. States add component by
	/// component, so a state can serve as a change to another one.
	/// </summary>
	[Serializable]
	public struct XViewportMouseControllerState
	{
		internal Vector3 center;
		private float distance;
		private float yawAngle;
		private float pitchAngle;

		/// <summary>
		/// Creates a state with the angles given in degrees.
		/// </summary>
		/// <param name="center">The point looked at.</param>
		/// <param name="distance">Distance of the camera from <paramref name="center"/>.</param>
		/// <param name="yawDgr">Yaw in degrees.</param>
		/// <param name="pitchDgr">Pitch in degrees.</param>
		public static XViewportMouseControllerState CreateDgr(Vector3 center, float distance, float yawDgr, float pitchDgr)
		{
			XViewportMouseControllerState state = new XViewportMouseControllerState();
			state.center = center;
			state.distance = distance;
			state.yawAngle = XUtility.XMath.DegreeToRadian(yawDgr);
			state.pitchAngle = XUtility.XMath.DegreeToRadian(pitchDgr);
			return state;
		}

		/// <summary>
		/// The point looked at.
		/// </summary>
		public Vector3 Center
		{
			get { return center; }
			set { center = value; }
		}

		/// <summary>
		/// Distance of the camera from <see cref="Center"/>.
		/// </summary>
		public float Distance
		{
			get { return distance; }
			set { distance = value; }
		}

		/// <summary>
		/// Turn about the vertical axis, in radians.
		/// </summary>
		public float YawAngle
		{
			get { return yawAngle; }
			set { yawAngle = value; }
		}

		/// <summary>
		/// Tilt up or down, in radians.
		/// </summary>
		public float PitchAngle
		{
			get { return pitchAngle; }
			set { pitchAngle = value; }
		}

		/// <summary>
		/// Adds the states component by component, e.g. a state plus a change of 15 in distance.
		/// </summary>
		public static XViewportMouseControllerState operator +(XViewportMouseControllerState a, XViewportMouseControllerState b)
		{
			XViewportMouseControllerState result = new XViewportMouseControllerState();
			result.center = a.center + b.center;
			result.distance = a.distance + b.distance;
			result.yawAngle = a.yawAngle + b.yawAngle;
			result.pitchAngle = a.pitchAngle + b.pitchAngle;
			return result;
		}
	}
}
