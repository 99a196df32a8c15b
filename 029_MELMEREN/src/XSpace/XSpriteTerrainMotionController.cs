/*
 * Keeps a sprite on a terrain sprite by hooking the sprite's animation and collision events.
 * Before each animation step the position is saved. After the step, a ray from the sprite is
 * tested against the terrain, and the sprite is placed at the hit or restored to the saved
 * position. Collisions with anything other than the terrain also restore that position unless
 * CollisionFreeMove is set. Attach subscribes the three handlers and Detach removes them.
 */
using System.Windows.Forms;
using System.ComponentModel;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using MELMEREN.XUtility;

namespace MELMEREN.XSpace
{
	[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class XSpriteTerrainMotionController : XSpriteController
	{
		internal XSprite terrain;
		internal Vector3 lastPosition;
		private XSpriteAnimateHandler afterAnimateHandler;
		private XSpriteAnimateHandler beforeAnimateHandler;
		private XSpriteCollisionHandler collisionHandler;

		public XSpriteTerrainMotionController(XSprite sprite,XSprite terrain) : base(sprite)
		{
			this.terrain = terrain;
		}
		
		/// <exclude/>
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		protected override void Attach(XSprite sprite){			
			base.Attach(sprite);
			// The delegates are created on the first attach only; later attaches reuse the same
			// instances to subscribe and, in Detach, to unsubscribe.
			if (beforeAnimateHandler == null) {
				beforeAnimateHandler = new XSpriteAnimateHandler(sprite_BeforeAnimate);
				afterAnimateHandler = new XSpriteAnimateHandler(sprite_AfterAnimate);
				collisionHandler = new XSpriteCollisionHandler(sprite_Collision);
			}
			// Seeds the saved position so that a fallback occurring before the first BeforeAnimate
			// restores the position the sprite had when attached.
			lastPosition = sprite.Position;
			sprite.BeforeAnimate += beforeAnimateHandler;
			sprite.AfterAnimate += afterAnimateHandler;
			sprite.Collision += collisionHandler;
		}

		/// <exclude/>
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		protected override void Detach(){
			
			// Unsubscribing must happen before base.Detach clears the field; in the opposite order
			// the reference would already be null and the handlers would stay attached.
			if (sprite != null) {
				sprite.BeforeAnimate -= beforeAnimateHandler;
				sprite.AfterAnimate -= afterAnimateHandler;
								sprite.Collision -= collisionHandler;
			}
			
			base.Detach();
		}

		public virtual XSprite Terrain {
			get {
				return terrain;
			}
			set {

				lock (this.SyncRoot) {
					if (terrain != value) {
						terrain = value;
					}
				}
			}
		}

		private void sprite_AfterAnimate(XSprite sender, double time, double timeDiff)
		{
			lock (SyncRoot) {
				if (sprite != null && terrain != null) {
					// In HorizontalMove mode no terrain snapping or fallback happens at all.
					if ((mode & XSpriteControllerMode.HorizontalMove)!=0) {
						return;
					}
					
					// The ray starts at the sprite's local origin along AxisY and is moved into
					// world space by the sprite's world transformation.
					XRay ray = new XRay(Vector3.Empty,MELMEREN.XSpace.XSpaceUtility.AxisY);
					ray.Transform(sprite.WorldTransformation);
					
					XSpriteRayIntersectionInfo info;
					
					// The AxisMinusY ray is tried only if the first ray misses, and its result is
					// read through info alone.
					if (!terrain.WorldRayIntersect(ray,out info,XSpriteRayIntersectFlags.OnlyThisSprite)) {
						ray = new XRay(Vector3.Empty,MELMEREN.XSpace.XSpaceUtility.AxisMinusY);
						ray.Transform(sprite.WorldTransformation);
						terrain.WorldRayIntersect(ray, out info, XSpriteRayIntersectFlags.OnlyThisSprite);
					}
					
					// The code treats a non-null info.Sprite as a hit. If both rays miss, the
					// sprite returns to where it was before this step.
					if (info.Sprite != null) {	
						sprite.WorldPosition = info.WorldPosition;
					} else {
						sprite.Position = lastPosition;
					}
				}
			}
		}
		
		private void sprite_Collision(XSprite sender, XSprite collision, double time, XCollisionInfo collisionInfo)
		{
			// This runs without the lock and ignores events raised for other sprites. Touching the
			// terrain is allowed, but any other collision undoes the step.
			if ((mode & XSpriteControllerMode.CollisionFreeMove) == 0) {
				if (sender == sprite && collision != terrain) {
					sprite.Position = lastPosition;
				}
			}
		}

		private void sprite_BeforeAnimate(XSprite sender, double time, double timeDiff)
		{
			// The position is recorded on every step, so both the miss fallback and the collision
			// handler undo only the latest movement.
			this.lastPosition = sprite.Position;
		}
	}
}
