using System;
using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Where a ray hits a sprite: the sprite, the point in the world and the hit on the
	/// sprite's mesh.
	/// </summary>
	public struct XSpriteRayIntersectionInfo
	{
		/// <summary>The sprite hit.</summary>
		public XSprite Sprite;
		/// <summary>The point hit, in world coordinates.</summary>
		public Vector3 WorldPosition;
		/// <summary>Distance of the point hit from the ray's origin, in world units.</summary>
		public float WorldDistance;
		/// <summary>The hit on the sprite's mesh, in the sprite's model coordinates.</summary>
		public XMeshRayIntersectionInfo meshInfo;
	}
}
