/*
 * Drives one sprite by keeping yaw, pitch and roll as running totals and rebuilding the sprite's
 * orientation from them after every change. Moves go straight to the sprite, optionally flattened
 * by the mode flags. State changes lock on the controller itself, and orientation writes also lock
 * the sprite's own SyncRoot. Attach and Detach are virtual hooks that subclasses use to bind to
 * the sprite when it is swapped.
 */
namespace MELMEREN.XSpace
{
	using System;
	using System.ComponentModel;
	using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;
	using MELMEREN.XUtility;

	[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class XSpriteController: IXSpriteController
	{
		internal XSprite sprite;
		/// <summary>
		/// Accumulated angles in radians. They are never wrapped, and UpdateOrientation rebuilds
		/// the orientation from all three on every change.
		/// </summary>
		internal float yaw=0.0f,pitch=0.0f,roll=0.0f;
		internal XSpriteControllerMode mode = XSpriteControllerMode.None;

		public XSpriteController(XSprite sprite){
			this.Attach(sprite);
			// With all angles at zero, this replaces any orientation the sprite already had with
			// the identity rotation.
			UpdateOrientation();
		}
		
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		protected virtual void Attach(XSprite sprite){			
			this.sprite = sprite;
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		protected virtual void Detach(){
			
			if (sprite != null) {							
				sprite = null;				
			}
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		protected virtual void UpdateOrientation() {
			if (sprite == null) {
				return;
			}
			lock (sprite.SyncRoot) {
				// Each axis gets its own quaternion, and the three are multiplied in pitch, yaw,
				// roll order. Changing this order changes how the turns combine.
				sprite.Orientation = Quaternion.RotationYawPitchRoll(0.0f,this.pitch,0.0f)*Quaternion.RotationYawPitchRoll(yaw,0.0f,0.0f)*Quaternion.RotationYawPitchRoll(0.0f,0.0f,this.roll);
			}
		}
	
		public virtual void ResetOrientation() {
			lock (SyncRoot) {
				yaw = pitch = roll = 0.0f;
				UpdateOrientation();
			}
		}
		
		public virtual XSprite Sprite {
			get {
				return sprite;
			}
			set {
				lock (SyncRoot) {
					// Assigning the same sprite does nothing. A new sprite is attached without
					// calling UpdateOrientation, so it keeps its orientation until the next Pitch,
					// Yaw or Roll.
					if (this.sprite != value) {
						Detach();
						if (value == null) {
							sprite = null;
						} else {
							Attach(value);
						}
					}
				}
			}
		}
		
		public virtual XSpriteControllerMode Mode {
			get {
				return mode;
			}
			set {
				lock (SyncRoot) {
					mode = value;
				}
			}
		}
		
		[TypeConverterAttribute(typeof(MELMEREN.XSpace.Design.Vector3Converter))]
		public virtual Vector3 Position {
			get {
				return sprite.Position;
			}
			set {
				sprite.Position = value;
			}
		}
	
		[TypeConverterAttribute(typeof(MELMEREN.XSpace.Design.QuaternionConverter))]
		public virtual Quaternion Orientation {
			get {
				return sprite.Orientation;
			}
			set {
				// Writes to the sprite without touching the stored angles, so the next Pitch, Yaw
				// or Roll replaces this value. An attached sprite is required.
				sprite.Orientation = value;
			}
		}
		
		public virtual void Move(float dx,float dy,float dz) {
			lock (SyncRoot) {
				Move(new Vector3(dx,dy,dz));
			}
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public void Move(Vector3 delta) {
			lock (SyncRoot) {
				// In HorizontalMove mode the vertical component is dropped; for example, (1,2,3)
				// moves as (1,0,3).
				if ((mode & XSpriteControllerMode.HorizontalMove) != 0) {
					delta.Y = 0.0f;
				}
				sprite.MoveLocalInDirection(delta);
			}
		}
		
		public Object SyncRoot {
			get {
				// The controller itself is the lock. Move(float,float,float) locking and then
				// calling Move(Vector3) works because Monitor locks are reentrant.
				return this;
			}
		}

		public virtual void Pitch(float angleDelta) {
			lock (SyncRoot) {
				this.pitch +=angleDelta;
				UpdateOrientation();
			}
		}

		public void PitchDgr(float angleDeltaDgr) {
			// Example: PitchDgr(90) adds about 1.5708 radians to pitch.
			Pitch(XMath.DegreeToRadian(angleDeltaDgr));
		}

		public virtual void Yaw(float angleDelta) {
			lock (SyncRoot) {
				yaw += angleDelta;
				UpdateOrientation();
			}
		}

		public void YawDgr(float angleDeltaDgr) {
			Yaw(XMath.DegreeToRadian(angleDeltaDgr));
		}

		public virtual void Roll(float angleDelta) {
			lock (SyncRoot) {
				roll += angleDelta;
				UpdateOrientation();
			}
		}

		public void RollDgr(float angleDeltaDgr) {
			Roll(XMath.DegreeToRadian(angleDeltaDgr));
		}

	}
}
