using MELMEREN.XSpace;
using System;

namespace MELMEREN.XSpace
{
   	/// <summary>
   	/// Sprite bits (mask 3), cull values (mask 112) and NonTransparent occupy separate fields;
   	/// CullNone is 0 within the cull field.
   	/// </summary>
   	[Flags]
	public enum XSpriteRayIntersectFlags
	{
		/// <summary> 
		/// Ray intersects only given sprite.
		/// </summary>
		OnlyThisSprite = 1,

		/// <summary> 
		/// Ray intersects only visible (material alpha &gt; 0) geometry.
		/// </summary>
		OnlyVisible = 2,

		/// <summary> 
		/// Mask of sprites.
		/// </summary>
		SpriteMask = 3,

		/// <summary> 
		/// Intersect with geometry with inner material face.
		/// </summary>
		CullNone = 0,

		/// <summary> 
		/// Intersect with geometry with inner material faces ("from inside").
		/// </summary>
		CullMaterialInner = 16,

		/// <summary> 
		/// Intersect with geometry with outer material faces ("from outside").
		/// </summary>
		CullMaterialOuter = 32, 

		/// <summary> 
		/// Intersect with geometry with counter-clockwise faces ("from inside").
		/// </summary>
		CullCounterClockwise = 48,

		/// <summary> 
		/// Intersect with geometry with clockwise faces ("from outside").
		/// </summary>
		CullClockwise = 64, 

		/// <summary> 
		/// Mask of culling representation.
		/// </summary>
		CullMask = 112,

		/// <summary> 
		/// Intersect only with non transparent, but also semitransparent geometry.
		/// </summary>
		NonTransparent = 256,

		/// <summary> 
		/// Ray intersects all sprites, all geometry with inner material faces, visible.
		/// </summary>
		Default = CullMaterialInner|OnlyVisible,

		/// <summary> 
		/// Ray intersects all sprites, all geometry with inner material faces, non transparent.
		/// </summary>
		DefaultNonTransparent = CullMaterialInner|OnlyVisible|NonTransparent,
		/// <summary>The world position of the hit is wanted.</summary>
		DetermineWorldIntersectPoints = 512,
		/// <summary>Only terrain sprites are tested.</summary>
		Terrain = 1024
	}
}
