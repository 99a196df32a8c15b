/*
 * Keeps a table of sprite animators stored under caller-chosen or generated keys, and builds those
 * animators from sprites, bitmaps, textures, model names or ranges of bank tiles. Each overload
 * that creates a new animator ends in the keyed AddAnimation overload that takes a sprite and
 * start and end coordinates. That overload creates the animator, hides the sprite, sets its start
 * and end points, stores it under the key and attaches the sprite to the root sprite. Shorter
 * overloads fill in a generated key, a z of 0, or the position from the default-position delegate.
 * Storing under a key already in use stops the animator it replaces, and Clear stops every
 * animator before emptying the table.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using MELMEREN.XUtility;
using MELMEREN.Baltie2D;

namespace MELMEREN.XSpace {

	/// <summary>
	/// Represents a group of XSpriteAnimators.
	/// </summary>
	public class XAnimationTable {
		/// <summary>
		/// Maps each key to the animator stored under it. Keys may be any object; generated keys
		/// are ints from GetNextIndex. Adds and Clear lock this table, so it is also the lock
		/// object for every change to the set of animations.
		/// </summary>
		private Hashtable animations;
		/// <summary>
		/// Receives each sprite that passes through the core sprite overload, so animated sprites
		/// become its children. The constructor sets it once and rejects null.
		/// </summary>
		private XSprite rootSprite;
		/// <summary>
		/// When this is null, GetDefaultPosition yields the origin. Otherwise it is called again
		/// for each overload that omits coordinates, so a provider may return a different position
		/// each time.
		/// </summary>
		private DefaultPositionDelegate defaultPositionProvider;

		/// <summary>
		/// Adds a custom XSimpleSpriteAnimator to the list of animations.
		/// </summary>
		/// <remarks>
		/// This animation must have a target.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSimpleSpriteAnimator AddAnimation(XSimpleSpriteAnimator animation) {
			// Rejects null before delegating with a null key, which makes the next overload
			// generate an int key through GetNextIndex.
			if(animation == null) {
				throw new ArgumentNullException("animation");
			}
			return this.AddAnimation(null, animation);
		}

		/// <summary>
		/// Adds a custom XSimpleSpriteAnimator to the list of animations.
		/// </summary>
		/// <remarks>
		/// This animation must have a target.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, XSimpleSpriteAnimator animation) {
			// The key lookup, the replacement and the store all run under the table lock. Two
			// concurrent adds therefore cannot take the same generated key.
			lock(this.animations) {
				if(animation == null) {
					throw new ArgumentNullException("animation");
				}
				if(animationIndex == null) {
					// The key is generated while the lock is held, so it is still unused when the
					// animation is stored below.
					animationIndex = this.GetNextIndex();
				}
				// Hashtable's indexer returns null for a missing key, so this branch runs only
				// when the key is already taken. The displaced animator is stopped before its
				// entry is overwritten.
				if(this.animations[animationIndex] != null) {
					((XSpriteAnimator)this.animations[animationIndex]).Stop();
				}
				// This overload stores the caller's animator as it is: it does not hide a sprite
				// or add anything to the root sprite.
				this.animations[animationIndex] = animation;
				return animation;
			}
		}

		public XSimpleSpriteAnimator AddAnimation(XSprite sprite) {
			// Start and end are both the default position, so the sprite is placed there and has
			// no distance to travel.
			Vector3 defaultPos = this.GetDefaultPosition();
			return this.AddAnimation(null, sprite, defaultPos.X, defaultPos.Y, defaultPos.Z, defaultPos.X, defaultPos.Y, defaultPos.Z);
		}

		/// <summary>
		/// The 2D form passes 0 for both z coordinates and lets the core overload generate the key.
		/// </summary>
		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation(XSprite sprite, float x, float y, float x2, float y2) {
			if(sprite == null) {
				throw new ArgumentNullException("sprite");
			}
			return this.AddAnimation(null, sprite, x, y, 0, x2, y2, 0);
		}

		[TemplateCategoryConstraint("3D")]
		public XSimpleSpriteAnimator AddAnimation(XSprite sprite, float x, float y, float z, float x2, float y2, float z2) {
			if(sprite == null) {
				throw new ArgumentNullException("sprite");
			}
			return this.AddAnimation(null, sprite, x, y, z, x2, y2, z2);
		}

		/// <summary>
		/// A keyed form without coordinates: start and end both take the default position, which is
		/// read once and used for both.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, XSprite sprite) {
			if(sprite == null) {
				throw new ArgumentNullException("sprite");
			}
			Vector3 defaultPos = this.GetDefaultPosition();
			return this.AddAnimation(animationIndex, sprite, defaultPos.X, defaultPos.Y, defaultPos.Z, defaultPos.X, defaultPos.Y, defaultPos.Z);
		}

		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, XSprite sprite, float x, float y, float x2, float y2) {
			if(sprite == null) {
				throw new ArgumentNullException("sprite");
			}
			return this.AddAnimation(animationIndex, sprite, x, y, 0, x2, y2, 0);
		}

		[TemplateCategoryConstraint("3D")]
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, XSprite sprite, float x, float y, float z, float x2, float y2, float z2) {
			if(sprite == null) {
				throw new ArgumentNullException("sprite");
			}
			// The locks nest as sprite.SyncRoot, then the table, then the new animator. Any code
			// that takes more than one of these should keep that order, so that two threads cannot
			// each hold one lock while waiting for the other.
			lock(sprite.SyncRoot) {
				lock(this.animations) {
					// The key is generated inside the table lock, so no other add can claim it
					// before the store further down.
					if(animationIndex == null) {
						animationIndex = this.GetNextIndex();
					}
					XSimpleSpriteAnimator animation = null;
					// Billboard sprites get the billboard animator, and every other sprite gets
					// the plain animator. The same test is repeated below to set the frame range.
					if(sprite is XBillboardSprite) {
						animation = new XBillboardSpriteAnimator();
					} else {
						animation = new XSimpleSpriteAnimator();
					}
					lock(animation) {
						// The sprite starts hidden and is marked non-persistent in the scene
						// before the animator takes it. Nothing in this class makes it visible
						// again.
						sprite.Visible = false;
						XScene.SetPersistent(sprite, false);
						animation.Sprite = sprite;
						// The frame range covers every frame of a billboard sprite. For example, a
						// FrameCount of 4 gives frames 0 through 3.
						if(sprite is XBillboardSprite) {
							animation.StartFrame = 0;
							animation.EndFrame = ((XBillboardSprite)sprite).FrameCount - 1;
						}
						animation.StartPosition = new Vector3(x, y, z);
						animation.EndPosition = new Vector3(x2, y2, z2);
						// Places the animator at the start point now, so it is already there when
						// the flag on the next line is cleared.
						animation.SetPosition(x, y, z);
						animation.MoveCurrentPositionToStartPosition = false;
						// Same replacement rule as the animator-only overload: an animator already
						// under this key is stopped, then overwritten.
						if(this.animations[animationIndex] != null) {
							((XSpriteAnimator)this.animations[animationIndex]).Stop();
						}
						this.animations[animationIndex] = animation;
						// The check keeps a sprite shared by several animations from being added
						// to the root sprite more than once.
						if(!this.rootSprite.Sprites.Contains(sprite)) {
							this.rootSprite.Sprites.Add(sprite);
						}
						return animation;
					}
				}
			}
		}

		/// <summary>
		/// Adds an image to the scene.
		/// </summary>
		public XSimpleSpriteAnimator AddAnimation(Bitmap bitmap) {
			// Uses 1 for both width and height, and the default position for both start and end.
			if(bitmap == null) {
				throw new ArgumentNullException("bitmap");
			}
			Vector3 defaultPos = this.GetDefaultPosition();
			// The key is left null so the core overload generates one.
			return this.AddAnimation(null, bitmap, 1, 1, defaultPos.X, defaultPos.Y, defaultPos.Z, defaultPos.X, defaultPos.Y, defaultPos.Z);
		}

		/// <summary>
		/// Adds an image to the scene.
		/// </summary>
		public XSimpleSpriteAnimator AddAnimation(Bitmap bitmap, int width, int height) {
			if(bitmap == null) {
				throw new ArgumentNullException("bitmap");
			}
			Vector3 defaultPos = this.GetDefaultPosition();
			return this.AddAnimation(null, bitmap, width, height, defaultPos.X, defaultPos.Y, defaultPos.Z, defaultPos.X, defaultPos.Y, defaultPos.Z);
		}

		/// <summary>
		/// Adds an image to the scene.
		/// </summary>
		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation(Bitmap bitmap, int width, int height, float x, float y, float x2, float y2) {
			if(bitmap == null) {
				throw new ArgumentNullException("bitmap");
			}
			// The 2D bitmap form passes 0 for both z values.
			return this.AddAnimation(null, bitmap, width, height, x, y, 0, x2, y2, 0);
		}

		/// <summary>
		/// Adds an image to the scene.
		/// </summary>
		[TemplateCategoryConstraint("3D")]
		public XSimpleSpriteAnimator AddAnimation(Bitmap bitmap, int width, int height, float x, float y, float z, float x2, float y2, float z2) {
			if(bitmap == null) {
				throw new ArgumentNullException("bitmap");
			}
			return this.AddAnimation(null, bitmap, width, height, x, y, z, x2, y2, z2);
		}

		/// <summary>
		/// Adds an image to the scene.
		/// </summary>
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, Bitmap bitmap) {
			if(bitmap == null) {
				throw new ArgumentNullException("bitmap");
			}
			Vector3 defaultPos = this.GetDefaultPosition();
			// Keyed bitmap form: same defaults as the unkeyed one, with width and height of 1 and
			// the default position.
			return this.AddAnimation(animationIndex, bitmap, 1, 1, defaultPos.X, defaultPos.Y, defaultPos.Z, defaultPos.X, defaultPos.Y, defaultPos.Z);
		}

		/// <summary>
		/// Adds an image to the scene.
		/// </summary>
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, Bitmap bitmap, int width, int height) {
			if(bitmap == null) {
				throw new ArgumentNullException("bitmap");
			}
			Vector3 defaultPos = this.GetDefaultPosition();
			return this.AddAnimation(animationIndex, bitmap, width, height, defaultPos.X, defaultPos.Y, defaultPos.Z, defaultPos.X, defaultPos.Y, defaultPos.Z);
		}

		/// <summary>
		/// Adds an image to the scene.
		/// </summary>
		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, Bitmap bitmap, int width, int height, float x, float y, float x2, float y2) {
			if(bitmap == null) {
				throw new ArgumentNullException("bitmap");
			}
			return this.AddAnimation(animationIndex, bitmap, width, height, x, y, 0, x2, y2, 0);
		}

		/// <summary>
		/// Adds an image to the scene.
		/// </summary>
		[TemplateCategoryConstraint("3D")]
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, Bitmap bitmap, int width, int height, float x, float y, float z, float x2, float y2, float z2) {
			if(bitmap == null) {
				throw new ArgumentNullException("bitmap");
			}
			// XSpace.CreateTextureTiles turns the bitmap into textures using the given width and
			// height. The result is wrapped in a new XSprite2D and passed to the core sprite
			// overload, which picks the animator type and attaches the sprite.
			return this.AddAnimation(animationIndex, new XSprite2D(XSpace.CreateTextureTiles(bitmap, width, height)), x, y, z, x2, y2, z2);
		}


		/// <summary>
		/// Adds an image to the scene.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSimpleSpriteAnimator AddAnimation(Texture texture) {
			if(texture == null) {
				throw new ArgumentNullException("texture");
			}
			Vector3 defaultPos = this.GetDefaultPosition();
			// Texture forms mirror the bitmap forms, with width and height defaulting to 1 and the
			// default position used for both ends.
			return this.AddAnimation(null, texture, 1, 1, defaultPos.X, defaultPos.Y, defaultPos.Z, defaultPos.X, defaultPos.Y, defaultPos.Z);
		}

		/// <summary>
		/// Adds an image to the scene.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSimpleSpriteAnimator AddAnimation(Texture texture, int width, int height) {
			if(texture == null) {
				throw new ArgumentNullException("texture");
			}
			Vector3 defaultPos = this.GetDefaultPosition();
			return this.AddAnimation(null, texture, width, height, defaultPos.X, defaultPos.Y, defaultPos.Z, defaultPos.X, defaultPos.Y, defaultPos.Z);
		}

		/// <summary>
		/// Adds an image to the scene.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation(Texture texture, int width, int height, float x, float y, float x2, float y2) {
			if(texture == null) {
				throw new ArgumentNullException("texture");
			}
			return this.AddAnimation(null, texture, width, height, x, y, 0, x2, y2, 0);
		}

		/// <summary>
		/// Adds an image to the scene.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[TemplateCategoryConstraint("3D")]
		public XSimpleSpriteAnimator AddAnimation(Texture texture, int width, int height, float x, float y, float z, float x2, float y2, float z2) {
			if(texture == null) {
				throw new ArgumentNullException("texture");
			}
			return this.AddAnimation(null, texture, width, height, x, y, z, x2, y2, z2);
		}

		/// <summary>
		/// Adds an image to the scene.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, Texture texture) {
			if(texture == null) {
				throw new ArgumentNullException("texture");
			}
			Vector3 defaultPos = this.GetDefaultPosition();
			return this.AddAnimation(animationIndex, texture, 1, 1, defaultPos.X, defaultPos.Y, defaultPos.Z, defaultPos.X, defaultPos.Y, defaultPos.Z);
		}

		/// <summary>
		/// Adds an image to the scene.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, Texture texture, int width, int height) {
			if(texture == null) {
				throw new ArgumentNullException("texture");
			}
			Vector3 defaultPos = this.GetDefaultPosition();
			return this.AddAnimation(animationIndex, texture, width, height, defaultPos.X, defaultPos.Y, defaultPos.Z, defaultPos.X, defaultPos.Y, defaultPos.Z);
		}

		/// <summary>
		/// Adds an image to the scene.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, Texture texture, int width, int height, float x, float y, float x2, float y2) {
			if(texture == null) {
				throw new ArgumentNullException("texture");
			}
			return this.AddAnimation(animationIndex, texture, width, height, x, y, 0, x2, y2, 0);
		}

		/// <summary>
		/// Adds an image to the scene.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[TemplateCategoryConstraint("3D")]
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, Texture texture, int width, int height, float x, float y, float z, float x2, float y2, float z2) {
			if(texture == null) {
				throw new ArgumentNullException("texture");
			}
			// Same route as the bitmap form: CreateTextureTiles with the given width and height, a
			// new XSprite2D, then the core sprite overload.
			return this.AddAnimation(animationIndex, new XSprite2D(XSpace.CreateTextureTiles(texture, width, height)), x, y, z, x2, y2, z2);
		}


		[TemplateCategoryConstraint("3D")]
		public XSimpleSpriteAnimator AddAnimation([LiteralType("Model")] string modelName) {
			Vector3 defaultPos = this.GetDefaultPosition();
			// A model with no coordinates starts and ends at the default position.
			return this.AddAnimation(null, modelName, defaultPos.X, defaultPos.Y, defaultPos.Z, defaultPos.X, defaultPos.Y, defaultPos.Z);
		}

		[TemplateCategoryConstraint("3D")]
		public XSimpleSpriteAnimator AddAnimation([LiteralType("Model")] string modelName, float x, float y) {
			// Only one point is given, so start and end are both (x, y, 0) and the model does not
			// travel.
			return this.AddAnimation(null, modelName, x, y, 0, x, y, 0);
		}

		[TemplateCategoryConstraint("3D")]
		public XSimpleSpriteAnimator AddAnimation([LiteralType("Model")] string modelName, float x, float y, float x2, float y2) {
			return this.AddAnimation(null, modelName, x, y, 0, x2, y2, 0);
		}

		[DefaultMethod]
		[TemplateCategoryConstraint("3D")]
		public XSimpleSpriteAnimator AddAnimation([LiteralType("Model")] string modelName, float x, float y, float z, float x2, float y2, float z2) {
			return this.AddAnimation(null, modelName, x, y, z, x2, y2, z2);
		}

		[TemplateCategoryConstraint("3D")]
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, [LiteralType("Model")] string modelName) {
			Vector3 defaultPos = this.GetDefaultPosition();
			return this.AddAnimation(animationIndex, modelName, defaultPos.X, defaultPos.Y, defaultPos.Z, defaultPos.X, defaultPos.Y, defaultPos.Z);
		}

		[TemplateCategoryConstraint("3D")]
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, [LiteralType("Model")] string modelName, float x, float y, float x2, float y2) {
			return this.AddAnimation(animationIndex, modelName, x, y, 0, x2, y2, 0);
		}

		[TemplateCategoryConstraint("3D")]
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, [LiteralType("Model")] string modelName, float x, float y, float z, float x2, float y2, float z2) {
			// When XModel.Get returns null, an empty XSprite is animated instead, so the call
			// still stores and returns an animator.
			XModel model = XModel.Get(modelName, true);
			XSprite sprite = model != null ? model.CreateSprite() : new XSprite();
			return this.AddAnimation(animationIndex, sprite, x, y, z, x2, y2, z2);
		}

		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation([DefaultValue(1)][LiteralType("Tile")] int tile) {
			Vector3 defaultPos = this.GetDefaultPosition();
			// A single tile is passed as both the first and the last index, so the strip built
			// later holds one frame.
			return this.AddAnimation(animationIndex: null, tile, tile, defaultPos.X, defaultPos.Y, defaultPos.Z, defaultPos.X, defaultPos.Y, defaultPos.Z);
		}

		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation([LiteralType("Tile")] Baltie2DTile tile) {
			Vector3 defaultPos = this.GetDefaultPosition();
			// Tile objects are reduced to their BankIndex and then follow the int route.
			return this.AddAnimation(animationIndex: null, tile.BankIndex, tile.BankIndex, defaultPos.X, defaultPos.Y, defaultPos.Z, defaultPos.X, defaultPos.Y, defaultPos.Z);
		}

		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation([LiteralType("Tile")][DefaultValue(1)] int tile, float x, float y) {
			return this.AddAnimation(animationIndex: null, tile, tile, x, y, 0, x, y, 0);
		}

		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation([LiteralType("Tile")] Baltie2DTile tile, float x, float y) {
			return this.AddAnimation(animationIndex: null, tile.BankIndex, tile.BankIndex, x, y, 0, x, y, 0);
		}

		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation([LiteralType("Tile")][DefaultValue(1)] int tile, float x, float y, float x2, float y2) {
			return this.AddAnimation(animationIndex: null, tile, tile, x, y, 0, x2, y2, 0);
		}

		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation([LiteralType("Tile")] Baltie2DTile tile, float x, float y, float x2, float y2) {
			return this.AddAnimation(animationIndex: null, tile.BankIndex, tile.BankIndex, x, y, 0, x2, y2, 0);
		}

		[DefaultMethod]
		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation([DefaultValue(1)][LiteralType("Tile")] int tileIndexFirst, [DefaultValue(1)][LiteralType("Tile")] int tileIndexLast) {
			Vector3 defaultPos = this.GetDefaultPosition();
			// Both range ends default to 1, and the strip is placed at the default position with
			// no movement.
			return this.AddAnimation(animationIndex: null, tileIndexFirst, tileIndexLast, defaultPos.X, defaultPos.Y, defaultPos.Z, defaultPos.X, defaultPos.Y, defaultPos.Z);
		}

		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation([LiteralType("Tile")] Baltie2DTile tileIndexFirst, [LiteralType("Tile")] Baltie2DTile tileIndexLast) {
			Vector3 defaultPos = this.GetDefaultPosition();
			return this.AddAnimation(animationIndex: null, tileIndexFirst.BankIndex, tileIndexLast.BankIndex, defaultPos.X, defaultPos.Y, defaultPos.Z, defaultPos.X, defaultPos.Y, defaultPos.Z);
		}

		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation([LiteralType("Tile")][DefaultValue(1)] int tileIndexFirst, [LiteralType("Tile")][DefaultValue(1)] int tileIndexLast, float x, float y) {
			// Only one point is given, so start and end are both (x, y, 0).
			return this.AddAnimation(animationIndex: null, tileIndexFirst, tileIndexLast, x, y, 0, x, y, 0);
		}

		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation([LiteralType("Tile")] Baltie2DTile tileIndexFirst, [LiteralType("Tile")] Baltie2DTile tileIndexLast, float x, float y) {
			return this.AddAnimation(animationIndex: null, tileIndexFirst.BankIndex, tileIndexLast.BankIndex, x, y, 0, x, y, 0);
		}

		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation([LiteralType("Tile")][DefaultValue(1)] int tileIndexFirst, [LiteralType("Tile")][DefaultValue(1)] int tileIndexLast, float x, float y, float x2, float y2) {
			return this.AddAnimation(animationIndex: null, tileIndexFirst, tileIndexLast, x, y, 0, x2, y2, 0);
		}

		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation([LiteralType("Tile")] Baltie2DTile tileIndexFirst, [LiteralType("Tile")] Baltie2DTile tileIndexLast, float x, float y, float x2, float y2) {
			return this.AddAnimation(animationIndex: null, tileIndexFirst.BankIndex, tileIndexLast.BankIndex, x, y, 0, x2, y2, 0);
		}

		[TemplateCategoryConstraint("3D")]
		public XSimpleSpriteAnimator AddAnimation([DefaultValue(1)][LiteralType("Tile")] int tileIndexFirst, [DefaultValue(1)][LiteralType("Tile")] int tileIndexLast, float x, float y, float z, float x2, float y2, float z2) {
			return this.AddAnimation(animationIndex: null, tileIndexFirst, tileIndexLast, x, y, z, x2, y2, z2);
		}

		[TemplateCategoryConstraint("3D")]
		public XSimpleSpriteAnimator AddAnimation([LiteralType("Tile")] Baltie2DTile tileIndexFirst, [LiteralType("Tile")] Baltie2DTile tileIndexLast, float x, float y, float z, float x2, float y2, float z2) {
			return this.AddAnimation(animationIndex: null, tileIndexFirst.BankIndex, tileIndexLast.BankIndex, x, y, z, x2, y2, z2);
		}

		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, [DefaultValue(1)][LiteralType("Tile")] int tile) {
			// Routes through the keyed first-and-last overload, which supplies the default
			// position.
			return this.AddAnimation(animationIndex, tile, tile);
		}

		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, [LiteralType("Tile")] Baltie2DTile tile) {
			// The same tile's BankIndex is used as both ends, which gives a one-frame strip.
			return this.AddAnimation(animationIndex, tile.BankIndex, tile.BankIndex);
		}

		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, [LiteralType("Tile")] Baltie2DTile tileIndexFirst, [LiteralType("Tile")] Baltie2DTile tileIndexLast) {
			Vector3 defaultPos = this.GetDefaultPosition();
			return this.AddAnimation(animationIndex, tileIndexFirst.BankIndex, tileIndexLast.BankIndex, defaultPos.X, defaultPos.Y, defaultPos.Z, defaultPos.X, defaultPos.Y, defaultPos.Z);
		}

		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, [LiteralType("Tile")] Baltie2DTile tileIndexFirst, [LiteralType("Tile")] Baltie2DTile tileIndexLast, float x, float y) {
			// Keyed tile-object form with a single point: start and end are both (x, y, 0).
			return this.AddAnimation(animationIndex, tileIndexFirst.BankIndex, tileIndexLast.BankIndex, x, y, 0, x, y, 0);
		}

		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, [LiteralType("Tile")] Baltie2DTile tileIndexFirst, [LiteralType("Tile")] Baltie2DTile tileIndexLast, float x, float y, float x2, float y2) {
			return this.AddAnimation(animationIndex, tileIndexFirst.BankIndex, tileIndexLast.BankIndex, x, y, 0, x2, y2, 0);
		}

		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, [LiteralType("Tile")][DefaultValue(1)] int tileIndexFirst, [LiteralType("Tile")][DefaultValue(1)] int tileIndexLast) {
			Vector3 defaultPos = this.GetDefaultPosition();
			return this.AddAnimation(animationIndex, tileIndexFirst, tileIndexLast, defaultPos.X, defaultPos.Y, defaultPos.Z, defaultPos.X, defaultPos.Y, defaultPos.Z);
		}

		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, [DefaultValue(1)][LiteralType("Tile")] int tileIndexFirst, [LiteralType("Tile")][DefaultValue(1)] int tileIndexLast, float x, float y) {
			return this.AddAnimation(animationIndex, tileIndexFirst, tileIndexLast, x, y, 0, x, y, 0);
		}

		[TemplateCategoryConstraint("2D")]
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, [DefaultValue(1)][LiteralType("Tile")] int tileIndexFirst, [LiteralType("Tile")][DefaultValue(1)] int tileIndexLast, float x, float y, float x2, float y2) {
			return this.AddAnimation(animationIndex, tileIndexFirst, tileIndexLast, x, y, 0, x2, y2, 0);
		}

		[TemplateCategoryConstraint("3D")]
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, [LiteralType("Tile")] Baltie2DTile tileIndexFirst, [LiteralType("Tile")] Baltie2DTile tileIndexLast, float x, float y, float z, float x2, float y2, float z2) {
			return this.AddAnimation(animationIndex, tileIndexFirst.BankIndex, tileIndexLast.BankIndex, x, y, z, x2, y2, z2);
		}

		[TemplateCategoryConstraint("3D")]
		public XSimpleSpriteAnimator AddAnimation(object animationIndex, [LiteralType("Tile")][DefaultValue(1)] int tileIndexFirst, [LiteralType("Tile")][DefaultValue(1)] int tileIndexLast, float x, float y, float z, float x2, float y2, float z2) {
			// Negative indices are raised to 0 before the tile count is worked out.
			if(tileIndexFirst < 0) {
				tileIndexFirst = 0;
			}
			if(tileIndexLast < 0) {
				tileIndexLast = 0;
			}
			// Each index is handled as a group (index/1000) and a position within that group
			// (index%1000). maxTiles is the highest position the walk below visits in a group
			// before moving to the next one.
			int maxTiles = 150;
			// Within one group the count is the span plus one. First 5 and last 8 gives 4 tiles,
			// and so does first 8 and last 5.
			int tileCount = Math.Abs(tileIndexLast-tileIndexFirst)+1;
			if(tileIndexFirst/1000 != tileIndexLast/1000) {
				// Across groups, each group strictly between the two ends adds maxTiles, and the
				// partial groups at both ends are added below. For example, first 148 and last
				// 1002 gives (1-1)*150 = 0 for the groups between.
				tileCount = (Math.Abs(tileIndexFirst/1000-tileIndexLast/1000)-1)*maxTiles;
				if(tileIndexFirst > tileIndexLast) {
					// Descending ranges count the first index's position within its group, plus
					// the last index's group from its position up to maxTiles. First 1002 and last
					// 148 gives 2 + (150-148+1) = 5.
					tileCount += tileIndexFirst%1000;
					tileCount += maxTiles-(tileIndexLast%1000)+1;
				}
				else {
					// Ascending ranges mirror this. First 148 and last 1002 gives 1002%1000 = 2,
					// plus 150-148+1 = 3, for 5 tiles: 148, 149, 150, 1001 and 1002.
					tileCount += tileIndexLast%1000;
					tileCount += maxTiles-(tileIndexFirst%1000)+1;
				}
			}
			// Width and height come from the first tile, and every tile is drawn at that size. The
			// strip is therefore tileCount*w pixels wide and one tile high.
			Baltie2DTilesBank bank = Baltie2DTilesBank.Instance;
			int w = bank[tileIndexFirst].Width;
			int h = bank[tileIndexFirst].Height;
			Bitmap texture = new Bitmap(tileCount*w, h);
			// The Graphics object is disposed by the using block once every tile has been drawn
			// into the strip.
			using(Graphics g = Graphics.FromImage(texture)) {
				int currentX = 0;
				// A range whose last index is below its first is walked downward, so the frames
				// appear in the order the caller gave.
				int direction = tileIndexLast >= tileIndexFirst ? 1 : -1;
				int currentTile = tileIndexFirst;
				// Each pass draws one tile at currentX and then steps one index in the chosen
				// direction. The checks below handle stepping past the edge of a group.
				for(int i = 0; i < tileCount; i++) {
					bank[currentTile].DrawImage(g, currentX, 0, w, h);
					currentX += w;
					currentTile += direction;
					// Going up past position maxTiles jumps to position 1 of the next group. After
					// 150 comes 151, which becomes 1151 and then 1151-(151-1) = 1001.
					if(currentTile%1000 > maxTiles && direction == 1) {
						currentTile += 1000;
						currentTile -= (currentTile%1000-1);
					}
					else if(currentTile%1000 == 0 && currentTile >= 1000 && direction == -1) {
						currentTile -= 1000;
						currentTile += 150;
					}
					else if(currentTile == 0) {
						currentTile = 1;
					}
				}
			}

			// The strip goes to CreateTextureTiles with tileCount and 1, matching its layout of
			// tileCount tiles side by side in one row. The resulting XSprite2D then goes through
			// the core sprite overload.
			XSprite2D tile = new XSprite2D(XSpace.CreateTextureTiles(texture, tileCount, 1));
			return this.AddAnimation(animationIndex, tile, x, y, z, x2, y2, z2);
		}


		/// <summary>
		/// Every stored animator is stopped under the table lock before the table is emptied. The
		/// root sprite's children are left untouched, so sprites added earlier stay attached.
		/// </summary>
		public void Clear() {
			lock(this.animations) {
				foreach(DictionaryEntry e in this.animations) {
					((XSpriteAnimator)e.Value).Stop();
				}
				this.animations.Clear();
			}
		}

		/// <summary>
		/// The number of keys in the table. Replacing an entry under a key that is already used
		/// does not change it.
		/// </summary>
		public int Count {
			get {
				return this.animations.Count;
			}
		}

		/// <summary>
		/// Allows you to retrieve an animation from the list.
		/// </summary>
		public XSimpleSpriteAnimator this[object animationIndex] {
			get {
				// A null key throws here, because a Hashtable cannot hold one.
				if(animationIndex == null) {
					throw new ArgumentNullException("animationIndex");
				}
				// A key with no entry returns null. Keys are matched by Hashtable equality, so a
				// boxed int 2 and a boxed long 2 are different keys.
				return (XSimpleSpriteAnimator)this.animations[animationIndex];
			}
		}

		/// <summary>
		/// Gets/sets a class that will return the default position for intializing an animation.
		/// </summary>
		public DefaultPositionDelegate DefaultPositionProvider {
			get {
				return this.defaultPositionProvider;
			}
			set {
				this.defaultPositionProvider = value;
			}
		}

		/// <summary>
		/// Returns the default position for intializing an animation.
		/// </summary>
		private Vector3 GetDefaultPosition() {
			// Without a provider, each overload that omits coordinates places the animation at (0,
			// 0, 0).
			if(this.defaultPositionProvider == null) {
				return new Vector3(0, 0, 0);
			}
			else {
				// The provider is called on every request, so the returned position is read fresh
				// rather than cached.
				return this.defaultPositionProvider();
			}
		}


		/// <summary>
		/// A root sprite is required because the core add overload attaches each animated sprite to
		/// it. The table starts empty.
		/// </summary>
		public XAnimationTable(XSprite rootSprite) {
			if(rootSprite == null) {
				throw new ArgumentNullException("rootSprite");
			}
			this.rootSprite = rootSprite;
			this.animations = new Hashtable();
		}

		/// <summary>
		/// The next key is the first unused integer, starting from the number of entries now in the table.
		/// </summary>
		private int GetNextIndex() {
			// Starting from Count finds the next key at once when the keys are 0 to n-1: keys 0, 1
			// and 2 give 3. Otherwise it steps past taken values: keys 1 and 2 give Count 2, which
			// is taken, so 3 is returned, while keys 0 and 5 give 2.
			int index = this.animations.Count;
			while(this.animations.ContainsKey(index)) {
				index++;
			}
			return index;
		}



		/// <summary>
		/// The type of DefaultPositionProvider. It takes no arguments and returns the position that
		/// coordinate-free overloads use as both start and end.
		/// </summary>
		public delegate Vector3 DefaultPositionDelegate();

	}

}
