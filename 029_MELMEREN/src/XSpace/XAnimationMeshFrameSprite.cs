/*
 * Mirrors a frame hierarchy as a tree of sprites. Assigning a frame rebuilds the children: one
 * mesh sprite for each container in the frame's container chain, and one nested frame sprite for
 * each child frame. Because the constructor calls back into the same setup, this recursion builds
 * the whole subtree. Bone setup, animation transform and blending updates are then passed down to
 * the animation-mesh children. The frame's combined matrix becomes this sprite's model
 * transformation, and any other child sprite receives that same matrix.
 */
using System.ComponentModel;

namespace MELMEREN.XSpace {
	/// <summary>XAnimationMeshFrameSprite class provide a sprite for an animation frame in an animation mesh.</summary>
	public class XAnimationMeshFrameSprite : XAnimationMeshSpriteBase {
		private bool isBone;
		internal XAnimationFrame frame;

		/// <summary>Initializes a new instance of the XAnimationMeshFrameSprite class.</summary>
		public XAnimationMeshFrameSprite() {
		}

		/// <summary>Initializes a new instance of the XAnimationMeshFrameSprite class.</summary>
		/// <param name="frame">XAnimationFrame object.</param>
		public XAnimationMeshFrameSprite(XAnimationFrame frame) : this() {
			// Child frame sprites are created through this constructor, so one call expands every
			// descendant frame.
			SetAnimationFrame(frame);
		}

		/// <summary>Gets base frame of the XAnimationMeshFrameSprite.<c>null</c> if not specified.</summary>
		public XAnimationFrame AnimationFrame { get { return frame; } }

		/// <summary>Gets or sets value indicating whether this sprite is a bone.</summary>
		[DefaultValue(false)]
		public bool IsBone { get { return isBone; } set { isBone = value; } }

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected void SetAnimationFrame(XAnimationFrame value) {
			// Reassigning the same frame returns early, so existing children are not torn down and
			// rebuilt.
			if(frame != value) {
				frame = value;
				
				// Previously generated children of the XAnimationMeshSpriteBase type are removed.
				// Sprites of any other type stay attached.
				lock(Sprites.SyncRoot) {
					for(int i = 0, imax = Sprites.NoLock_Count; i < imax; i++) {
						XSprite sprite = Sprites.NoLock_GetAt(i);
						if(sprite is XAnimationMeshSpriteBase)
							sprite.Remove();
					}
					
					if(frame != null) {
						string fname = frame.Name;
						// A null or empty frame name leaves the current Name unchanged.
						if(fname != null && fname.Length > 0)  Name = fname;
						
						for(XAnimationMeshContainer container = (XAnimationMeshContainer)frame.MeshContainer; container != null; container = (XAnimationMeshContainer)container.NextContainer) {
							XAnimationMeshMeshSprite sprite = new XAnimationMeshMeshSprite(container);
							string cname = container.Name;
							// For example, an unnamed container in frame "Arm" produces a sprite
							// named "<Arm.MeshContainer>".
							string mname = cname != null && cname.Length > 0 ? cname : Name;
							sprite.Name = "<" + mname + ".MeshContainer>";
							Add(sprite);
						}
						
						// Child frames are reached through the first-child link, then through each
						// sibling link in turn.
						for(XAnimationFrame child = (XAnimationFrame)frame.FrameFirstChild; child != null; child = (XAnimationFrame)child.FrameSibling) {
							XAnimationMeshFrameSprite sprite = new XAnimationMeshFrameSprite(child);
							Add(sprite);
						}
					}
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected internal override void SetupBonesInfo(XAnimationMeshSprite root) {
			// The sprite lock is taken before the child-list lock, matching the order used by the
			// other update methods.
			lock(SyncRoot) {
				lock(Sprites.SyncRoot) {
					for(int i = 0, imax = Sprites.NoLock_Count; i < imax; i++) {
						XAnimationMeshSpriteBase sprite = Sprites.NoLock_GetAt(i) as XAnimationMeshSpriteBase;
						if(sprite != null)
							sprite.SetupBonesInfo(root);
					}
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected internal override void UpdateAnimationTransform() {
			lock(SyncRoot) {
				// The frame is dereferenced without a null check, so a frame must be assigned
				// before this is called.
				ForceSetModelTransformation(frame.CombinedTransformationMatrix);
				
				lock(Sprites.SyncRoot) {
					for(int i = 0, imax = Sprites.NoLock_Count; i < imax; i++) {
						XSprite sprite = Sprites.NoLock_GetAt(i);
						XAnimationMeshSpriteBase xamsb = sprite as XAnimationMeshSpriteBase;
						// A child that is not an animation-mesh sprite has no frame of its own. It
						// and all its descendants receive this sprite's new model transformation
						// instead.
						if(xamsb != null)
							xamsb.UpdateAnimationTransform();
						else
							UpdateAnimationTransform(sprite, ModelTransformation);
					}
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected internal override void UpdateBlendingTransform() {
				lock(SyncRoot) {
					lock(Sprites.SyncRoot) {
						for(int i = 0, imax = Sprites.NoLock_Count; i < imax; i++) {
							XAnimationMeshSpriteBase sprite = Sprites.NoLock_GetAt(i) as XAnimationMeshSpriteBase;
							if(sprite != null)
								sprite.UpdateBlendingTransform();
						}
					}
				}
		}
	}

}
