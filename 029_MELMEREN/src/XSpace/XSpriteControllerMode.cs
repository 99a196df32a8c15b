using MELMEREN.XSpace;
using System;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Flags combine; both modes can be set at once.
	/// </summary>
	[Flags]
	public enum XSpriteControllerMode
	{
		/// <summary> Do not consider vertical part of Position. Used for projecting orientation to xz plane.
		/// </summary>
		None = 0,

		HorizontalMove = 1,

		/// <summary> Use collision detection while moving.
		/// </summary>
		CollisionFreeMove = 2
	}
}
