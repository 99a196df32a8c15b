/*
 * Defines what animation-mesh sprites must supply: bone setup, an animation transform update and a
 * blending transform update. It also keeps them in step with the sprite tree. A change of parent
 * re-runs both updates, and inserting an ordinary sprite copies this sprite's model transformation
 * onto it and onto every descendant. Each instance turns on view frustum culling when it is
 * constructed.
 */
using System;
using System.ComponentModel;

using Microsoft.DirectX;

namespace MELMEREN.XSpace {
	/// <summary>Base class for XAnimationMeshSprite and XAnimationMeshFrameSprite.</summary>
	public abstract class XAnimationMeshSpriteBase : XSprite {
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected internal abstract void SetupBonesInfo(XAnimationMeshSprite root);

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected internal abstract void UpdateAnimationTransform();

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected internal abstract void UpdateBlendingTransform();

		/// <summary>Initializes a new instance of the XAnimationMeshSpriteBase class.</summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected XAnimationMeshSpriteBase() {
			CullingTechnique = XCullingTechniques.ViewFrustumCulling;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected void UpdateAnimationTransform(XSprite sprite, Matrix transform) {
				if(sprite == null)  throw new ArgumentNullException("sprite");

				// The transform is forced onto the sprite and then recursively onto its children,
				// so the whole subtree ends up with the same matrix.
				lock(sprite.SyncRoot) {
					sprite.ForceSetModelTransformation(transform);
					lock(sprite.Sprites.SyncRoot) {
						for(int i = 0, imax = sprite.Sprites.NoLock_Count; i < imax; i++)
							UpdateAnimationTransform(sprite.Sprites.NoLock_GetAt(i), transform);
					}
				}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void ChangedNotifyFromParent(XSprite.ChangedNotification flags) {
			base.ChangedNotifyFromParent(flags);
			// Only a change of parent triggers recomputation; other notifications are simply
			// passed to the base class.
			if((flags&XSprite.ChangedNotification.Parent) != 0) {
				UpdateAnimationTransform();
				UpdateBlendingTransform();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnSpriteInsertComplete(int index, XSprite value) {
			base.OnSpriteInsertComplete(index, value);
			// Animation-mesh children derive their own transform from their frame, so only other
			// sprites inherit this one.
			if(!(value is XAnimationMeshSpriteBase))
				UpdateAnimationTransform(value, ModelTransformation);
		}
	}

}
