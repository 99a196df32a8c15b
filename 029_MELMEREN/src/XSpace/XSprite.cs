using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using MELMEREN.XUtility;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A thing in the 3D space: a node of the sprite tree with its own position, orientation,
	/// scale and pivot relative to its parent. Subclasses bring geometry (meshes, text, lights,
	/// cameras); the sprite itself computes transformations, bounding volumes, movement by
	/// velocity and auto-rotation, and takes part in the world's collision detection.
	/// </summary>
	/// <remarks>
	/// The local transformation is <c>T(pivot) * S(scale) * R(orientation) * R(auto-rotation) *
	/// T(position)</c> (row vectors, as Direct3D), the world transformation is the local one times
	/// the parent's world transformation, and the model transformation (set by animations) comes
	/// in front of both for the sprite's own geometry.
	/// </remarks>
	public class XSprite : XDisposableObject, IXSpriteCollectionOwner, ICloneable, IXRenderableTransform
	{
		#region Nested types

		/// <summary>
		/// What changed in an ancestor, as passed to <see cref="ChangedNotifyFromParent"/>.
		/// </summary>
		[Flags]
		public enum ChangedNotification
		{
			/// <summary>Nothing.</summary>
			None = 0,
			/// <summary>The transformation of an ancestor changed.</summary>
			Transformation = 1,
			/// <summary>The sprite or an ancestor got another parent.</summary>
			Parent = 2
		}

		/// <summary>
		/// Values attached to a sprite under keys (e.g. the model a sprite was made from under
		/// <c>typeof(XModel)</c>). A missing key reads as null.
		/// </summary>
		public class AttributesCollection
		{
			private readonly Hashtable table = new Hashtable();

			/// <summary>The value under <paramref name="key"/>; null when there is none.</summary>
			public object this[object key]
			{
				get { lock (table) { return table[key]; } }
				set
				{
					lock (table) {
						if (value == null) table.Remove(key);
						else table[key] = value;
					}
				}
			}

			internal void CopyTo(AttributesCollection other)
			{
				lock (table) {
					foreach (DictionaryEntry entry in table)
						other.table[entry.Key] = entry.Value;
				}
			}
		}

		/// <summary>
		/// An ordered list of sprites that tells its owner about every change (a sprite about its
		/// subsprites, a Baltie cube about the sprites in it).
		/// </summary>
		public class XSpriteCollection : IList
		{
			private readonly IXSpriteCollectionOwner owner;
			private readonly List<XSprite> list = new List<XSprite>();
			private readonly object syncRoot = new object();

			/// <summary>Creates an empty collection owned by <paramref name="owner"/>.</summary>
			public XSpriteCollection(IXSpriteCollectionOwner owner)
			{
				if (owner == null) throw new ArgumentNullException("owner");
				this.owner = owner;
			}

			/// <summary>Lock of the list itself; taken after the owner's lock.</summary>
			public object SyncRoot
			{
				get { return syncRoot; }
			}

			/// <summary>Number of sprites.</summary>
			public int Count
			{
				get { lock (syncRoot) { return list.Count; } }
			}

			/// <summary>Number of sprites, for a caller that holds <see cref="SyncRoot"/>.</summary>
			[EditorBrowsable(EditorBrowsableState.Advanced)]
			public int NoLock_Count
			{
				get { return list.Count; }
			}

			/// <summary>The sprite at <paramref name="index"/>, for a caller that holds <see cref="SyncRoot"/>.</summary>
			[EditorBrowsable(EditorBrowsableState.Advanced)]
			public XSprite NoLock_GetAt(int index)
			{
				return list[index];
			}

			/// <summary>The sprite at <paramref name="index"/>.</summary>
			public XSprite this[int index]
			{
				get { lock (syncRoot) { return list[index]; } }
				set
				{
					if (value == null) throw new ArgumentNullException("value");
					lock (owner.SyncRoot) {
						XSprite old = this[index];
						owner.OnSpriteSet(index, old, value);
						lock (syncRoot) { list[index] = value; }
						owner.OnSpriteSetComplete(index, old, value);
					}
				}
			}

			/// <summary>Appends <paramref name="sprite"/>.</summary>
			public int Add(XSprite sprite)
			{
				lock (owner.SyncRoot) {
					int index = Count;
					Insert(index, sprite);
					return index;
				}
			}

			/// <summary>Inserts <paramref name="sprite"/> at <paramref name="index"/>.</summary>
			public void Insert(int index, XSprite sprite)
			{
				if (sprite == null) throw new ArgumentNullException("sprite");
				lock (owner.SyncRoot) {
					owner.OnSpriteInsert(index, sprite);
					lock (syncRoot) { list.Insert(index, sprite); }
					owner.OnSpriteInsertComplete(index, sprite);
				}
			}

			/// <summary>Removes <paramref name="sprite"/> if it is in the collection.</summary>
			public void Remove(XSprite sprite)
			{
				lock (owner.SyncRoot) {
					int index = IndexOf(sprite);
					if (index >= 0) RemoveAt(index);
				}
			}

			/// <summary>Removes the sprite at <paramref name="index"/>.</summary>
			public void RemoveAt(int index)
			{
				lock (owner.SyncRoot) {
					XSprite sprite = this[index];
					owner.OnSpriteRemove(index, sprite);
					lock (syncRoot) { list.RemoveAt(index); }
					owner.OnSpriteRemoveComplete(index, sprite);
				}
			}

			/// <summary>Removes all sprites.</summary>
			public void Clear()
			{
				lock (owner.SyncRoot) {
					owner.OnSpritesClear();
					lock (syncRoot) { list.Clear(); }
					owner.OnSpritesClearComplete();
				}
			}

			/// <summary>True when <paramref name="sprite"/> is in the collection.</summary>
			public bool Contains(XSprite sprite)
			{
				lock (syncRoot) { return list.Contains(sprite); }
			}

			/// <summary>Position of <paramref name="sprite"/>; -1 when it is not in the collection.</summary>
			public int IndexOf(XSprite sprite)
			{
				lock (syncRoot) { return list.IndexOf(sprite); }
			}

			/// <summary>
			/// The first sprite (searching each sprite and then its subsprites) made from
			/// <paramref name="model"/>; null when there is none.
			/// </summary>
			public XSprite FindModelSprite(XModel model)
			{
				foreach (XSprite sprite in ToArray()) {
					XSprite found = sprite.FindSprite(typeof(XModel), model);
					if (found != null) return found;
				}
				return null;
			}

			/// <summary>
			/// The first sprite (searching each sprite and then its subsprites) made from the
			/// model named <paramref name="modelName"/>; null when there is none.
			/// </summary>
			public XSprite FindModelSprite([LiteralType("Model")] string modelName)
			{
				foreach (XSprite sprite in ToArray()) {
					XSprite found = FindModelSprite(sprite, modelName);
					if (found != null) return found;
				}
				return null;
			}

			/// <summary>
			/// Like <see cref="FindModelSprite(string)"/>, but the sprites of the collection are
			/// searched from the last one, so the sprite added last is found first.
			/// </summary>
			public XSprite LastFindModelSprite([LiteralType("Model")] string modelName)
			{
				XSprite[] sprites = ToArray();
				for (int i = sprites.Length - 1; i >= 0; i--) {
					XSprite found = FindModelSprite(sprites[i], modelName);
					if (found != null) return found;
				}
				return null;
			}

			private static XSprite FindModelSprite(XSprite sprite, string modelName)
			{
				if (XModel.IsSpriteFromModel(sprite, modelName)) return sprite;
				foreach (XSprite sub in sprite.Sprites.ToArray()) {
					XSprite found = FindModelSprite(sub, modelName);
					if (found != null) return found;
				}
				return null;
			}

			internal XSprite[] ToArray()
			{
				lock (syncRoot) { return list.ToArray(); }
			}

			/// <summary>Enumerates a snapshot of the sprites.</summary>
			public IEnumerator GetEnumerator()
			{
				return ToArray().GetEnumerator();
			}

			#region IList

			/// <summary>False: sprites can be added and removed.</summary>
			public bool IsFixedSize
			{
				get { return false; }
			}

			/// <summary>False: sprites can be added and removed.</summary>
			public bool IsReadOnly
			{
				get { return false; }
			}

			/// <summary>True: every access takes <see cref="SyncRoot"/>.</summary>
			public bool IsSynchronized
			{
				get { return true; }
			}

			object IList.this[int index]
			{
				get { return this[index]; }
				set { this[index] = (XSprite)value; }
			}

			int IList.Add(object value) { return Add((XSprite)value); }
			void IList.Insert(int index, object value) { Insert(index, (XSprite)value); }
			void IList.Remove(object value) { Remove(value as XSprite); }
			bool IList.Contains(object value) { return Contains(value as XSprite); }
			int IList.IndexOf(object value) { return IndexOf(value as XSprite); }

			void ICollection.CopyTo(Array array, int index)
			{
				ToArray().CopyTo(array, index);
			}

			#endregion
		}

		#endregion

		#region Fields

		private static int lastId;

		/// <summary>Direction the sprite looks to, unrotated: +Z unless a derived sprite faces another way.</summary>
		protected Vector3 ForwardDirection = new Vector3(0f, 0f, 1f);

		/// <summary>
		/// Length of one unit of the space in metres, as the 3D sound measures distances.
		/// </summary>
		public static float LengthUnit = 1f;

		/// <summary>Turns a direction in the parent's coordinates into the orientation that faces it.</summary>
		protected internal delegate Quaternion PointAtHandler(Vector3 parentLocalDirection);

		/// <summary>How <see cref="PointAtParentLocalDirection"/> turns the sprite; the shortest turn unless a derived sprite sets another.</summary>
		protected internal PointAtHandler pointAtAlgorithm;
		/// <summary>Upward direction of the sprite, unrotated: +Y.</summary>
		protected static readonly Vector3 UpwardDirection = new Vector3(0f, 1f, 0f);

		private int id;
		private string name;
		internal XSprite parent;
		/// <summary>Set on the root sprite of a world.</summary>
		internal XWorld world;
		private XSpriteCollection sprites;
		private AttributesCollection attributes = new AttributesCollection();
		private List<IXSpriteDecorator> decorators;
		private XLineBoxSpriteDecorator boundingVolumeLineBox;
		private bool visible = true;
		private Color color = Color.White;
		private string text;
		private XCullingTechniques cullingTechnique = XCullingTechniques.None;
		private FillMode renderDetail = FillMode.Solid;
		private XCollisionDetection collisionDetection = XCollisionDetection.AxisAlignedBox;

		internal Vector3 position;
		private Quaternion orientation = Quaternion.Identity;
		private Vector3 scale = new Vector3(1f, 1f, 1f);
		private Vector3 pivotLocalPosition;
		private Vector3 velocity;

		private Vector3 autoRotationAxis = new Vector3(0f, 1f, 0f);
		private float autoRotationSpeed;
		private float autoRotationAngle;
		private bool autoRotationPaused;
		private bool autoAnimationPaused;

		private Matrix modelTransform = Matrix.Identity;
		/// <summary>Local transformation times the parent's world transformation.</summary>
		protected Matrix worldTransform = Matrix.Identity;
		/// <summary>Orientation of the sprite in the world (its own and its ancestors').</summary>
		protected Quaternion worldOrientation = Quaternion.Identity;
		/// <summary>Model transformation times the world transformation.</summary>
		protected Matrix worldModelTransform = Matrix.Identity;

		private XAxisAlignedBox boundingVolume;
		private bool boundingVolumeValid;

		// Sweep-and-prune collision detection state, kept by XSweepAndPruneCollisionTable.
		internal XSweepAndPruneCollisionTable.SpriteBoundingIntervalLimits cdMin;
		internal XSweepAndPruneCollisionTable.SpriteBoundingIntervalLimits cdMax;
		internal XSprite cdMovingNext;
		internal XSprite cdMovingPrev;
		internal bool cdMovingProcessed;
		internal bool cdInList;
		internal XSweepAndPruneCollisionTable cdTable;
		internal CollisionPairTable.SpritePairs cdPairs;

		#endregion

		#region Events

		/// <summary>Raised when the bounding box of this sprite meets another sprite's.</summary>
		public event XSpriteCollisionHandler Collision;
		/// <summary>Raised in each animation step before the sprite moves.</summary>
		public event XSpriteAnimateHandler BeforeAnimate;
		/// <summary>Raised in each animation step after the sprite and its subsprites moved.</summary>
		public event XSpriteAnimateHandler AfterAnimate;
		/// <summary>Raised after a subsprite was added.</summary>
		public event XSpriteSubspriteInsertedHandler SubspriteInserted;
		/// <summary>Raised after a subsprite was removed.</summary>
		public event XSpriteSubspriteRemovedHandler SubspriteRemoved;
		/// <summary>Raised after the sprite got another parent.</summary>
		public event XSpriteParentChangedHandler ParentChanged;
		/// <summary>Raised after the local transformation changed.</summary>
		public event XSpriteLocalTransformationChangedHandler LocalTransformationChanged;

		#endregion

		/// <summary>
		/// Creates a sprite at the origin, unrotated, unscaled and visible.
		/// </summary>
		public XSprite()
		{
			id = Interlocked.Increment(ref lastId);
		}

		#region State

		/// <summary>Number unique to the sprite within the program run.</summary>
		public int Id
		{
			get { return id; }
		}

		/// <summary>Name of the sprite, e.g. the bone name of an animation frame.</summary>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>Values attached to the sprite under keys.</summary>
		public AttributesCollection Attributes
		{
			get { return attributes; }
		}

		/// <summary>Whether the sprite and its subsprites are drawn.</summary>
		public virtual bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		/// <summary>Colour of the sprite, used by sprites that draw in one colour.</summary>
		public virtual Color Color
		{
			get { return color; }
			set { color = value; }
		}

		/// <summary>Text of the sprite, used by sprites that show text.</summary>
		public virtual string Text
		{
			get { return text; }
			set { text = value; }
		}

		/// <summary>Whether the sprite is drawn solid, as wire frame or as points.</summary>
		public FillMode RenderDetail
		{
			get { return renderDetail; }
			set { renderDetail = value; }
		}

		/// <summary>How the sprite is culled before drawing.</summary>
		public XCullingTechniques CullingTechnique
		{
			get { return cullingTechnique; }
			set { cullingTechnique = value; }
		}

		/// <summary>How collisions of the sprite are detected.</summary>
		public XCollisionDetection CollisionDetection
		{
			get { return collisionDetection; }
			set { collisionDetection = value; }
		}

		/// <summary>
		/// The world the sprite is in (the world of the root of its tree); null when it is in none.
		/// </summary>
		public XWorld World
		{
			get
			{
				XSprite root = this;
				while (root.parent != null) root = root.parent;
				return root.world;
			}
		}

		/// <summary>
		/// The timer the sprite's animation runs on: its world's, or the space's when it is in no world.
		/// </summary>
		public XTimer Timer
		{
			get
			{
				XWorld w = World;
				return w != null ? w.Timer : XSpace.Timer;
			}
		}

		#endregion

		#region Tree

		/// <summary>
		/// The lock of the sprite: a subsprite shares the lock of its root, so locks are taken
		/// root first everywhere (the world's step holds the root, then its collision table, then
		/// the sprites it updates).
		/// </summary>
		public new object SyncRoot
		{
			get { XSprite p = parent; return p != null ? p.SyncRoot : base.SyncRoot; }
		}

		/// <summary>The sprite this one is a subsprite of; setting it moves the sprite.</summary>
		public XSprite Parent
		{
			get { return parent; }
			set
			{
				if (value == parent) return;
				if (parent != null) parent.Sprites.Remove(this);
				if (value != null) value.Sprites.Add(this);
			}
		}

		/// <summary>The subsprite at <paramref name="index"/> of <see cref="Sprites"/>.</summary>
		public XSprite this[int index]
		{
			get { return Sprites[index]; }
		}

		/// <summary>The subsprites.</summary>

		public XSpriteCollection Sprites
		{
			get
			{
				lock (SyncRoot) {
					if (sprites == null) sprites = new XSpriteCollection(this);
					return sprites;
				}
			}
		}

		/// <summary>Adds <paramref name="sprite"/> as the last subsprite.</summary>
		public void Add(XSprite sprite)
		{
			Sprites.Add(sprite);
		}

		/// <summary>Removes the sprite from its parent.</summary>
		public void Remove()
		{
			XSprite p = parent;
			if (p != null) p.Sprites.Remove(this);
		}

		/// <summary>Removes all subsprites.</summary>
		public virtual void Clear()
		{
			Sprites.Clear();
		}

		/// <summary>
		/// True when <paramref name="sprite"/> is this sprite or one of its ancestors.
		/// </summary>
		public bool IsSubordinateOf(XSprite sprite)
		{
			for (XSprite s = this; s != null; s = s.parent)
				if (s == sprite) return true;
			return false;
		}

		/// <summary>
		/// This sprite or the first descendant (depth first) named <paramref name="name"/>; null
		/// when there is none.
		/// </summary>
		public XSprite FindSprite(string name)
		{
			if (this.name == name) return this;
			foreach (XSprite sub in Sprites.ToArray()) {
				XSprite found = sub.FindSprite(name);
				if (found != null) return found;
			}
			return null;
		}

		/// <summary>
		/// This sprite or the first descendant (depth first) whose attribute
		/// <paramref name="attributeKey"/> equals <paramref name="attributeValue"/>; null when there is none.
		/// </summary>
		public XSprite FindSprite(object attributeKey, object attributeValue)
		{
			if (Equals(attributes[attributeKey], attributeValue)) return this;
			foreach (XSprite sub in Sprites.ToArray()) {
				XSprite found = sub.FindSprite(attributeKey, attributeValue);
				if (found != null) return found;
			}
			return null;
		}

		#endregion

		#region IXSpriteCollectionOwner

		/// <summary>Called before <paramref name="value"/> becomes a subsprite; takes it from its former parent.</summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual void OnSpriteInsert(int index, XSprite value)
		{
			if (value == this || IsSubordinateOf(value))
				throw new ArgumentException("A sprite cannot be a subsprite of itself.", "value");
			if (value.parent != null) value.parent.Sprites.Remove(value);
		}

		/// <summary>Called after <paramref name="value"/> became a subsprite.</summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual void OnSpriteInsertComplete(int index, XSprite value)
		{
			XSprite old = value.parent;
			value.parent = this;
			value.OnParentChanged(value, old, this);
			InvalidateBoundingVolume();
			XWorld w = World;
			if (w != null) w.OnSpriteAdded(value);
			XSpriteSubspriteInsertedHandler handler = SubspriteInserted;
			if (handler != null) handler(this, value);
		}

		/// <summary>Called before the subsprite <paramref name="value"/> is removed.</summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual void OnSpriteRemove(int index, XSprite value)
		{
			XWorld w = World;
			if (w != null) w.OnSpriteRemoved(value);
		}

		/// <summary>Called after the subsprite <paramref name="value"/> was removed.</summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual void OnSpriteRemoveComplete(int index, XSprite value)
		{
			value.parent = null;
			value.OnParentChanged(value, this, null);
			InvalidateBoundingVolume();
			XSpriteSubspriteRemovedHandler handler = SubspriteRemoved;
			if (handler != null) handler(this, value);
		}

		void IXSpriteCollectionOwner.OnSpriteInsert(int index, XSprite value) { OnSpriteInsert(index, value); }
		void IXSpriteCollectionOwner.OnSpriteInsertComplete(int index, XSprite value) { OnSpriteInsertComplete(index, value); }
		void IXSpriteCollectionOwner.OnSpriteRemove(int index, XSprite value) { OnSpriteRemove(index, value); }
		void IXSpriteCollectionOwner.OnSpriteRemoveComplete(int index, XSprite value) { OnSpriteRemoveComplete(index, value); }

		void IXSpriteCollectionOwner.OnSpriteSet(int index, XSprite oldValue, XSprite newValue)
		{
			OnSpriteRemove(index, oldValue);
			OnSpriteInsert(index, newValue);
		}

		void IXSpriteCollectionOwner.OnSpriteSetComplete(int index, XSprite oldValue, XSprite newValue)
		{
			OnSpriteRemoveComplete(index, oldValue);
			OnSpriteInsertComplete(index, newValue);
		}

		void IXSpriteCollectionOwner.OnSpritesClear()
		{
			XSprite[] subs = Sprites.ToArray();
			for (int i = 0; i < subs.Length; i++) OnSpriteRemove(i, subs[i]);
			clearing = subs;
		}

		void IXSpriteCollectionOwner.OnSpritesClearComplete()
		{
			XSprite[] subs = clearing;
			clearing = null;
			if (subs != null)
				for (int i = 0; i < subs.Length; i++) OnSpriteRemoveComplete(i, subs[i]);
		}

		private XSprite[] clearing;

		/// <summary>
		/// Called after the sprite got another parent; raises <see cref="ParentChanged"/> and
		/// tells the subsprites.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual void OnParentChanged(XSprite sender, XSprite oldParent, XSprite newParent)
		{
			cdMarkMoving();
			XSpriteParentChangedHandler handler = ParentChanged;
			if (handler != null) handler(sender, oldParent, newParent);
			NotifySubsprites(ChangedNotification.Parent);
		}

		/// <summary>
		/// Called when an ancestor changed; passes the notification on to the subsprites.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual void ChangedNotifyFromParent(ChangedNotification flags)
		{
			if ((flags & (ChangedNotification.Transformation | ChangedNotification.Parent)) != 0)
				cdMarkMoving();
			NotifySubsprites(flags);
		}

		private void NotifySubsprites(ChangedNotification flags)
		{
			if (sprites == null) return;
			foreach (XSprite sub in sprites.ToArray())
				sub.ChangedNotifyFromParent(flags);
		}

		#endregion

		#region Local transformation

		/// <summary>Position in the parent's coordinates.</summary>
		public Vector3 Position
		{
			get { return position; }
			set
			{
				lock (SyncRoot) {
					position = value;
					OnLocalTransformationChanged();
				}
			}
		}

		/// <summary>Moves the sprite to (<paramref name="x"/>, <paramref name="y"/>, <paramref name="z"/>) in the parent's coordinates.</summary>
		public void SetPosition(float x, float y, float z)
		{
			Position = new Vector3(x, y, z);
		}

		/// <summary>Moves the sprite to (<paramref name="x"/>, <paramref name="y"/>) in the parent's plane, keeping its Z (for 2D sprites).</summary>
		public void SetPosition(float x, float y)
		{
			SetPosition(x, y, position.Z);
		}

		/// <summary>The X of <see cref="Position"/>.</summary>
		public float X
		{
			get { return position.X; }
			set { SetPosition(value, position.Y, position.Z); }
		}

		/// <summary>The Y of <see cref="Position"/>.</summary>
		public float Y
		{
			get { return position.Y; }
			set { SetPosition(position.X, value, position.Z); }
		}

		/// <summary>
		/// The position in whole units on the Z = 0 plane, as 2D sprites are placed (coordinates
		/// are truncated toward zero).
		/// </summary>
		public Point PointPosition
		{
			get { return new Point((int)position.X, (int)position.Y); }
			set { Position = new Vector3(value.X, value.Y, 0f); }
		}

		/// <summary>
		/// Moves the sprite by <paramref name="delta"/> given in its own turned axes (e.g. (0, 0, 1)
		/// is one step forward, whichever way the sprite faces).
		/// </summary>
		public void MoveLocalInDirection(Vector3 delta)
		{
			lock (SyncRoot) {
				Position = position + Vector3.TransformCoordinate(delta, Matrix.RotationQuaternion(orientation));
			}
		}

		/// <summary>
		/// Velocity in the parent's coordinates, per second; the sprite moves by it in each
		/// animation step.
		/// </summary>
		public Vector3 Velocity
		{
			get { return velocity; }
			set { velocity = value; }
		}

		/// <summary>Sets <see cref="Velocity"/>.</summary>
		public void SetVelocity(float x, float y, float z)
		{
			Velocity = new Vector3(x, y, z);
		}

		/// <summary>Orientation relative to the parent.</summary>
		public Quaternion Orientation
		{
			get { return orientation; }
			set
			{
				lock (SyncRoot) {
					orientation = value;
					OnLocalTransformationChanged();
				}
			}
		}

		/// <summary>
		/// The turn that brings +Z onto <see cref="ForwardDirection"/>.
		/// </summary>
		public Quaternion DirectionOrientation
		{
			get { return XSpaceUtility.Vector3RotationTo(XSpaceUtility.AxisZ, ForwardDirection); }
		}

		/// <summary>
		/// Turns the sprite so that it faces <paramref name="direction"/>, given in the parent's
		/// coordinates.
		/// </summary>
		public void PointAtParentLocalDirection(Vector3 direction)
		{
			if (direction.X == 0f && direction.Y == 0f && direction.Z == 0f) return;
			PointAtHandler algorithm = pointAtAlgorithm;
			Orientation = algorithm != null ? algorithm(direction) : PointAtShortestRotation(direction);
		}

		/// <summary>
		/// The orientation reached from the unturned one by the shortest turn that brings the
		/// forward direction onto <paramref name="direction"/>.
		/// </summary>
		protected internal Quaternion PointAtShortestRotation(Vector3 direction)
		{
			return XSpaceUtility.Vector3RotationTo(ForwardDirection, direction);
		}

		/// <summary>
		/// The orientation facing <paramref name="direction"/> by a turn about the vertical axis
		/// and a tilt up or down, without rolling: the sprite's up direction stays upward.
		/// </summary>
		protected internal Quaternion PointAtYawUpRotation(Vector3 direction)
		{
			float yaw = (float)Math.Atan2(direction.X, direction.Z);
			float pitch = -(float)Math.Atan2(direction.Y, Math.Sqrt(direction.X * direction.X + direction.Z * direction.Z));
			return Quaternion.Conjugate(DirectionOrientation) * Quaternion.RotationYawPitchRoll(yaw, pitch, 0f);
		}

		private static Quaternion FromAngles(float x, float y, float z)
		{
			return Quaternion.RotationYawPitchRoll(y, x, z);
		}

		/// <summary>
		/// Sets the orientation from the angles about the X, Y and Z axes, in radians (the turn
		/// about Y first, then about X, then about Z).
		/// </summary>
		public void SetOrientation(float x, float y, float z)
		{
			Orientation = FromAngles(x, y, z);
		}

		/// <summary>Sets the orientation from the angles about the X, Y and Z axes, in radians.</summary>
		public void SetOrientation(Vector3 angles)
		{
			SetOrientation(angles.X, angles.Y, angles.Z);
		}

		/// <summary>Sets the orientation from the angles about the X, Y and Z axes, in degrees.</summary>
		public void SetOrientationDgr(float x, float y, float z)
		{
			SetOrientation(XMath.DegreeToRadian(x), XMath.DegreeToRadian(y), XMath.DegreeToRadian(z));
		}

		/// <summary>
		/// Turns the sprite by <paramref name="rotation"/> about its own axes (after the
		/// orientation it has).
		/// </summary>
		public void Rotate(Quaternion rotation)
		{
			lock (SyncRoot) {
				Orientation = rotation * orientation;
			}
		}

		/// <summary>Turns the sprite about its own axes by the angles in radians.</summary>
		public void Rotate(float x, float y, float z)
		{
			Rotate(FromAngles(x, y, z));
		}

		/// <summary>Turns the sprite about its own axes by the angles in degrees.</summary>
		public void RotateDgr(float x, float y, float z)
		{
			Rotate(XMath.DegreeToRadian(x), XMath.DegreeToRadian(y), XMath.DegreeToRadian(z));
		}

		/// <summary>Turns the sprite about <paramref name="axis"/> (its own) by <paramref name="angleDgr"/> degrees.</summary>
		public void RotateDgr(Vector3 axis, float angleDgr)
		{
			Rotate(Quaternion.RotationAxis(axis, XMath.DegreeToRadian(angleDgr)));
		}

		/// <summary>Scale along the sprite's X, Y and Z axes.</summary>
		public Vector3 Scale
		{
			get { return scale; }
			set
			{
				lock (SyncRoot) {
					scale = value;
					OnLocalTransformationChanged();
				}
			}
		}

		/// <summary>The scale as one number (its X); setting it scales all axes alike.</summary>
		public float ScaleXYZ
		{
			get { return scale.X; }
			set { Scale = new Vector3(value, value, value); }
		}

		/// <summary>Scales all axes alike.</summary>
		public void SetScale(float scaleXYZ)
		{
			ScaleXYZ = scaleXYZ;
		}

		/// <summary>Sets the scale along each axis.</summary>
		public void SetScale(float x, float y, float z)
		{
			Scale = new Vector3(x, y, z);
		}

		/// <summary>Multiplies the scale by <paramref name="scaling"/>, axis by axis.</summary>
		public void Rescale(Vector3 scaling)
		{
			lock (SyncRoot) {
				Scale = new Vector3(scale.X * scaling.X, scale.Y * scaling.Y, scale.Z * scaling.Z);
			}
		}

		/// <summary>
		/// Offset of the sprite's geometry from its <see cref="Position"/>, in the sprite's own
		/// (unscaled, unturned) coordinates; the sprite turns and scales about its position.
		/// </summary>
		public Vector3 PivotLocalPosition
		{
			get { return pivotLocalPosition; }
			set
			{
				lock (SyncRoot) {
					pivotLocalPosition = value;
					OnLocalTransformationChanged();
				}
			}
		}

		/// <summary>The Y of <see cref="PivotLocalPosition"/>.</summary>
		public float PivotLocalPositionY
		{
			get { return pivotLocalPosition.Y; }
			set { PivotLocalPosition = new Vector3(pivotLocalPosition.X, value, pivotLocalPosition.Z); }
		}

		/// <summary>Sets <see cref="PivotLocalPosition"/>.</summary>
		public void SetPivotLocalPosition(float x, float y, float z)
		{
			PivotLocalPosition = new Vector3(x, y, z);
		}

		/// <summary>
		/// Shifts the geometry so that the named point of the bounding volume lies at <see cref="Position"/>.
		/// </summary>
		public void SetPivotLocalPosition(XRelativePoint point)
		{
			PivotLocalPosition = -BoundingVolume.GetPoint(point);
		}

		/// <summary>Turn about <see cref="AutoRotationAxis"/>, in radians per second.</summary>
		public float AutoRotationSpeed
		{
			get { return autoRotationSpeed; }
			set { autoRotationSpeed = value; }
		}

		/// <summary>Turn about <see cref="AutoRotationAxis"/>, in degrees per second.</summary>
		public float AutoRotationSpeedDgr
		{
			get { return XMath.RadianToDegree(autoRotationSpeed); }
			set { autoRotationSpeed = XMath.DegreeToRadian(value); }
		}

		/// <summary>Angle turned so far about <see cref="AutoRotationAxis"/>, in radians.</summary>
		public float AutoRotationAngle
		{
			get { return autoRotationAngle; }
			set
			{
				lock (SyncRoot) {
					autoRotationAngle = value;
					OnLocalTransformationChanged();
				}
			}
		}

		/// <summary>Angle turned so far about <see cref="AutoRotationAxis"/>, in degrees.</summary>
		public float AutoRotationAngleDgr
		{
			get { return XMath.RadianToDegree(autoRotationAngle); }
			set { AutoRotationAngle = XMath.DegreeToRadian(value); }
		}

		/// <summary>Axis (in the parent's coordinates) the sprite keeps turning about; +Y at first.</summary>
		public Vector3 AutoRotationAxis
		{
			get { return autoRotationAxis; }
			set
			{
				lock (SyncRoot) {
					autoRotationAxis = value;
					OnLocalTransformationChanged();
				}
			}
		}

		/// <summary>While true, the auto-rotation keeps its angle.</summary>
		public bool AutoRotationPaused
		{
			get { return autoRotationPaused; }
			set { autoRotationPaused = value; }
		}

		/// <summary>Sets the axis, speed (radians per second) and angle of the auto-rotation.</summary>
		public void SetAutoRotation(Vector3 axis, float speed, float angle)
		{
			lock (SyncRoot) {
				autoRotationAxis = axis;
				autoRotationSpeed = speed;
				autoRotationAngle = angle;
				OnLocalTransformationChanged();
			}
		}

		/// <summary>Moves the sprite to the parent's origin.</summary>
		public void ResetPosition()
		{
			Position = Vector3.Empty;
		}

		/// <summary>Turns the sprite back to the parent's orientation.</summary>
		public void ResetOrientation()
		{
			Orientation = Quaternion.Identity;
		}

		/// <summary>
		/// Puts the sprite back to the origin, unturned, unscaled, without pivot, velocity or auto-rotation.
		/// </summary>
		public void Reset()
		{
			lock (SyncRoot) {
				position = Vector3.Empty;
				orientation = Quaternion.Identity;
				scale = new Vector3(1f, 1f, 1f);
				pivotLocalPosition = Vector3.Empty;
				velocity = Vector3.Empty;
				autoRotationAxis = new Vector3(0f, 1f, 0f);
				autoRotationSpeed = 0f;
				autoRotationAngle = 0f;
				OnLocalTransformationChanged();
			}
		}

		/// <summary>
		/// The local transformation: pivot, scale, orientation, auto-rotation, position.
		/// </summary>
		public Matrix LocalTransformation
		{
			get
			{
				lock (SyncRoot) {
					Matrix m = Matrix.Translation(pivotLocalPosition)
						* Matrix.Scaling(scale)
						* Matrix.RotationQuaternion(orientation);
					if (autoRotationAngle != 0f && autoRotationAxis.LengthSq() > 0f)
						m = m * Matrix.RotationQuaternion(Quaternion.RotationAxis(autoRotationAxis, autoRotationAngle));
					return m * Matrix.Translation(position);
				}
			}
		}

		private Quaternion LocalOrientation
		{
			get
			{
				if (autoRotationAngle != 0f && autoRotationAxis.LengthSq() > 0f)
					return orientation * Quaternion.RotationAxis(autoRotationAxis, autoRotationAngle);
				return orientation;
			}
		}

		/// <summary>
		/// Called after the position, orientation, scale, pivot or auto-rotation changed.
		/// </summary>
		private void OnLocalTransformationChanged()
		{
			NotifySubsprites(ChangedNotification.Transformation);
			XSprite p = parent;
			if (p != null) p.InvalidateBoundingVolume();
			cdMarkMoving();
			XSpriteLocalTransformationChangedHandler handler = LocalTransformationChanged;
			if (handler != null) handler(this);
		}

		#endregion

		#region World transformation

		/// <summary>
		/// Makes <see cref="worldTransform"/> and <see cref="worldOrientation"/> current. They are
		/// computed anew on each call, because subclasses may change the local state directly.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected void NeedValidWorldTransform()
		{
			lock (SyncRoot) {
				// A derived UpdateWorldTransform that reads the world transformation after the
				// base part (the camera does) finds it current and must not start over.
				if (updatingWorldTransform) return;
				if (parent != null) parent.NeedValidWorldTransform();
				updatingWorldTransform = true;
				try {
					UpdateWorldTransform();
				} finally {
					updatingWorldTransform = false;
				}
			}
		}

		private bool updatingWorldTransform;

		/// <summary>
		/// Computes the world transformation from the local one and the parent's.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual void UpdateWorldTransform()
		{
			if (parent != null) {
				worldTransform = LocalTransformation * parent.worldTransform;
				worldOrientation = LocalOrientation * parent.worldOrientation;
			} else {
				worldTransform = LocalTransformation;
				worldOrientation = LocalOrientation;
			}
		}

		/// <summary>Makes <see cref="worldModelTransform"/> current.</summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected void NeedValidWorldModelTransform()
		{
			lock (SyncRoot) {
				NeedValidWorldTransform();
				UpdateWorldModelTransform();
			}
		}

		/// <summary>Computes the model-to-world transformation.</summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual void UpdateWorldModelTransform()
		{
			worldModelTransform = modelTransform * worldTransform;
		}

		/// <summary>Transformation from the sprite's coordinates to the world's.</summary>
		public Matrix WorldTransformation
		{
			get
			{
				lock (SyncRoot) {
					NeedValidWorldTransform();
					return worldTransform;
				}
			}
		}

		/// <summary>Orientation in the world.</summary>
		public Quaternion WorldOrientation
		{
			get
			{
				lock (SyncRoot) {
					NeedValidWorldTransform();
					return worldOrientation;
				}
			}
		}

		/// <summary>Where the point <paramref name="local"/> of the sprite's coordinates is in the world.</summary>
		public Vector3 GetWorldPosition(Vector3 local)
		{
			return Vector3.TransformCoordinate(local, WorldTransformation);
		}

		/// <summary>
		/// Where the sprite is in the world; setting it moves the sprite there, whatever its
		/// parent's transformation.
		/// </summary>
		public Vector3 WorldPosition
		{
			get { return GetWorldPosition(Vector3.Empty); }
			set
			{
				lock (SyncRoot) {
					Vector3 local = value;
					if (parent != null)
						local = Vector3.TransformCoordinate(value, Matrix.Invert(parent.WorldTransformation));
					// The local origin sits at position plus the turned, scaled pivot.
					Vector3 pivot = Vector3.TransformCoordinate(pivotLocalPosition, LocalTransformation) - position;
					Position = local - pivot;
				}
			}
		}

		/// <summary>
		/// Transformation of the sprite's own geometry in front of the local one; animations set it.
		/// </summary>
		public Matrix ModelTransformation
		{
			get { return modelTransform; }
		}

		/// <summary>
		/// Sets <see cref="ModelTransformation"/> (used by animations, which move frames without
		/// changing their local transformation).
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void ForceSetModelTransformation(Matrix transformation)
		{
			lock (SyncRoot) {
				modelTransform = transformation;
				boundingVolumeValid = false;
			}
		}

		/// <summary>Transformation from the sprite's geometry to the world.</summary>
		public Matrix ModelWorldTransformation
		{
			get
			{
				lock (SyncRoot) {
					NeedValidWorldModelTransform();
					return worldModelTransform;
				}
			}
		}

		#endregion

		#region Bounding volumes

		/// <summary>
		/// Bounding volume of the sprite's own geometry in its model coordinates; empty for a
		/// sprite without geometry.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual XAxisAlignedBox GetModelBoundingVolume()
		{
			return XAxisAlignedBox.Empty;
		}

		/// <summary>Oriented bounding box of the sprite's own geometry in its model coordinates.</summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual XOrientedBox GetModelBoundingBox()
		{
			XAxisAlignedBox box = GetModelBoundingVolume();
			Vector3 half = box.Size * 0.5f;
			return new XOrientedBox(box.Center, new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1), half);
		}

		/// <summary>
		/// Bounding volume of the sprite and its subsprites in the sprite's coordinates (before
		/// its own position, orientation and scale).
		/// </summary>
		public XAxisAlignedBox BoundingVolume
		{
			get
			{
				lock (SyncRoot) {
					if (!boundingVolumeValid) {
						XAxisAlignedBox box = GetModelBoundingVolume();
						box.Transform(modelTransform);
						foreach (XSprite sub in Sprites.ToArray()) {
							XAxisAlignedBox subBox = sub.BoundingVolume;
							if (subBox.IsEmpty) continue;
							subBox.Transform(sub.LocalTransformation);
							box.Include(subBox.Minimum);
							box.Include(subBox.Maximum);
						}
						boundingVolume = box;
						boundingVolumeValid = true;
					}
					return boundingVolume;
				}
			}
		}

		/// <summary>The bounding volume in world coordinates.</summary>
		public XAxisAlignedBox WorldBoundingVolume
		{
			get
			{
				XAxisAlignedBox box = BoundingVolume;
				box.Transform(WorldTransformation);
				return box;
			}
		}

		/// <summary>
		/// Marks the bounding volume of the sprite and of its ancestors as to be computed again
		/// (after its geometry changed).
		/// </summary>
		public void InvalidateBoundingVolume()
		{
			for (XSprite s = this; s != null; s = s.parent) {
				s.boundingVolumeValid = false;
				s.cdMarkMoving();
			}
		}

		/// <summary>
		/// A line box around the bounding volume, shown while it is visible; made on first use.
		/// </summary>
		public XLineBoxSpriteDecorator BoundingVolumeLineBox
		{
			get
			{
				lock (SyncRoot) {
					if (boundingVolumeLineBox == null) {
						boundingVolumeLineBox = new XLineBoxSpriteDecorator(typeof(XSprite).FullName + ".BoundingVolume");
						boundingVolumeLineBox.SetVertices(BoundingVolume);
						AddDecorator(boundingVolumeLineBox);
					}
					return boundingVolumeLineBox;
				}
			}
		}

		#endregion

		#region Ray intersection

		/// <summary>
		/// Intersects a ray given in the sprite's model coordinates with the sprite's own
		/// geometry; a sprite without geometry is never hit.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual bool ModelRayIntersect(XRay modelRay, XSpriteRayIntersectFlags flags, ref XSpriteRayIntersectionInfo info, XCameraCullMode cameraCull)
		{
			return false;
		}

		/// <summary>
		/// Finds the nearest point where <paramref name="ray"/> (in world coordinates) hits the
		/// sprite or, unless <see cref="XSpriteRayIntersectFlags.OnlyThisSprite"/> is given, one
		/// of its subsprites.
		/// </summary>
		public bool WorldRayIntersect(XRay ray, out XSpriteRayIntersectionInfo info, XSpriteRayIntersectFlags flags)
		{
			return WorldRayIntersect(ray, out info, flags, XCameraCullMode.Material, null);
		}

		/// <summary>As <see cref="WorldRayIntersect(XRay, out XSpriteRayIntersectionInfo, XSpriteRayIntersectFlags)"/>, culling faces as the camera does.</summary>
		public bool WorldRayIntersect(XRay ray, out XSpriteRayIntersectionInfo info, XSpriteRayIntersectFlags flags, XCameraCullMode cameraCull)
		{
			return WorldRayIntersect(ray, out info, flags, cameraCull, null);
		}

		/// <summary>As <see cref="WorldRayIntersect(XRay, out XSpriteRayIntersectionInfo, XSpriteRayIntersectFlags)"/>, ignoring <paramref name="exclude"/> and its subsprites.</summary>
		public bool WorldRayIntersect(XRay ray, out XSpriteRayIntersectionInfo info, XSpriteRayIntersectFlags flags, XSprite exclude)
		{
			return WorldRayIntersect(ray, out info, flags, XCameraCullMode.Material, exclude);
		}

		private bool WorldRayIntersect(XRay ray, out XSpriteRayIntersectionInfo info, XSpriteRayIntersectFlags flags, XCameraCullMode cameraCull, XSprite exclude)
		{
			info = new XSpriteRayIntersectionInfo();
			info.WorldDistance = float.PositiveInfinity;
			bool found = false;
			RayIntersectTree(ray, ref info, ref found, flags, cameraCull, exclude);
			return found;
		}

		private void RayIntersectTree(XRay ray, ref XSpriteRayIntersectionInfo best, ref bool found, XSpriteRayIntersectFlags flags, XCameraCullMode cameraCull, XSprite exclude)
		{
			if (exclude != null && this == exclude) return;
			if ((flags & XSpriteRayIntersectFlags.OnlyVisible) != 0 && !Visible) return;
			if ((flags & XSpriteRayIntersectFlags.Terrain) == 0 || this is XTerrain) {
				Matrix toWorld = ModelWorldTransformation;
				XRay modelRay = ray;
				modelRay.Transform(Matrix.Invert(toWorld));
				XSpriteRayIntersectionInfo candidate = new XSpriteRayIntersectionInfo();
				if (ModelRayIntersect(modelRay, flags, ref candidate, cameraCull)) {
					Vector3 world = Vector3.TransformCoordinate(candidate.meshInfo.Position, toWorld);
					float distance = (world - ray.Origin).Length();
					if (distance < best.WorldDistance) {
						best = candidate;
						if (best.Sprite == null) best.Sprite = this;
						best.WorldPosition = world;
						best.WorldDistance = distance;
						found = true;
					}
				}
			}
			if ((flags & XSpriteRayIntersectFlags.OnlyThisSprite) != 0) return;
			foreach (XSprite sub in Sprites.ToArray())
				sub.RayIntersectTree(ray, ref best, ref found, flags, cameraCull, exclude);
		}

		#endregion

		#region Collision detection

		internal virtual bool cdIsBoundingEmpty
		{
			get { return WorldBoundingVolume.IsEmpty; }
		}

		/// <summary>
		/// Puts the sprite on its collision table's list of moving sprites, whose collisions are
		/// checked in the next step.
		/// </summary>
		private void cdMarkMoving()
		{
			XSweepAndPruneCollisionTable table = cdTable;
			if (table == null) return;
			lock (SyncRoot)
			lock (table.SyncRoot) {
				if (XSweepAndPruneCollisionTable.IsInMovingList(this)) return;
				cdMovingProcessed = false;
				table.AddMoving(this);
			}
		}

		internal float cdGetBoundingCoordinate(int axis, int minmax)
		{
			XAxisAlignedBox box = WorldBoundingVolume;
			Vector3 v = minmax == 0 ? box.Minimum : box.Maximum;
			return axis == 0 ? v.X : (axis == 1 ? v.Y : v.Z);
		}

		internal XSweepAndPruneCollisionTable.SpriteBoundingIntervalLimit cdGetLimits(int axis, int minmax)
		{
			return minmax == 0 ? cdMin[axis] : cdMax[axis];
		}

		internal void cdSetLimits(int axis, int minmax, XSweepAndPruneCollisionTable.SpriteBoundingIntervalLimit limit)
		{
			if (minmax == 0) cdMin[axis] = limit;
			else cdMax[axis] = limit;
		}

		/// <summary>
		/// Called when the bounding box of <paramref name="sender"/> meets that of
		/// <paramref name="collision"/>; raises <see cref="Collision"/>.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public virtual void OnCollision(XSprite sender, XSprite collision, double time, XCollisionInfo collisionInfo)
		{
			XSpriteCollisionHandler handler = Collision;
			if (handler != null) handler(sender, collision, time, collisionInfo);
		}

		#endregion

		#region Animation

		/// <summary>While true, the sprite's own animation (not its movement) stands still.</summary>
		public bool AutoAnimationPaused
		{
			get { return autoAnimationPaused; }
			set { autoAnimationPaused = value; }
		}

		/// <summary>
		/// One animation step of the sprite and its subsprites: <see cref="BeforeAnimate"/>, the
		/// sprite's own movement (<see cref="AutoAnimate"/>), the subsprites, <see cref="AfterAnimate"/>.
		/// </summary>
		/// <param name="time">World time in seconds.</param>
		/// <param name="timeDiff">Seconds since the previous step.</param>
		public void Animate(double time, double timeDiff)
		{
			XSpriteAnimateHandler before = BeforeAnimate;
			if (before != null) before(this, time, timeDiff);
			lock (SyncRoot) {
				AutoAnimate(time, timeDiff);
			}
			foreach (XSprite sub in Sprites.ToArray())
				sub.Animate(time, timeDiff);
			XSpriteAnimateHandler after = AfterAnimate;
			if (after != null) after(this, time, timeDiff);
		}

		/// <summary>
		/// The sprite's own movement in one step: it moves by <see cref="Velocity"/> and turns by
		/// <see cref="AutoRotationSpeed"/> over <paramref name="timeDiff"/> seconds.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual void AutoAnimate(double time, double timeDiff)
		{
			if (velocity.X != 0f || velocity.Y != 0f || velocity.Z != 0f)
				Position = position + velocity * (float)timeDiff;
			if (autoRotationSpeed != 0f && !autoRotationPaused)
				AutoRotationAngle = XMath.NormalizeAngle(autoRotationAngle + autoRotationSpeed * (float)timeDiff);
		}

		/// <summary>Resets the auto-rotation angle, and with <paramref name="recursive"/> that of the subsprites.</summary>
		public virtual void ResetAutoAnimation(bool recursive)
		{
			AutoRotationAngle = 0f;
			if (recursive)
				foreach (XSprite sub in Sprites.ToArray())
					sub.ResetAutoAnimation(true);
		}

		/// <summary>Number of animations of the sprite's geometry; none for a plain sprite.</summary>
		public virtual int AnimationCount
		{
			get { return 0; }
		}

		/// <summary>The animation played; a plain sprite has none (-1) and takes none.</summary>
		public virtual int Animation
		{
			get { return -1; }
			set { throw new InvalidOperationException(GetType().Name + " has no animations."); }
		}

		/// <summary>Speed the animations play at (1 is normal).</summary>
		public virtual float AnimationSpeed
		{
			get { return 1f; }
			set { }
		}

		/// <summary>Time within the animation played; 0 for a plain sprite.</summary>
		public virtual double AnimationTime
		{
			get { return 0.0; }
			set { }
		}

		/// <summary>The animations; none for a plain sprite.</summary>
		public virtual AnimationSet[] Animations
		{
			get { return new AnimationSet[0]; }
		}

		/// <summary>Names of the animations; none for a plain sprite.</summary>
		public virtual string[] AnimationNames
		{
			get { return new string[0]; }
		}

		/// <summary>Whether the animation advances with time.</summary>
		public virtual bool AutoAnimation
		{
			get { return false; }
			set { }
		}

		/// <summary>Index of the animation named <paramref name="name"/>; -1 when there is none.</summary>
		public virtual int GetAnimationIndex(string name)
		{
			string[] names = AnimationNames;
			for (int i = 0; i < names.Length; i++)
				if (string.Compare(names[i], name, StringComparison.OrdinalIgnoreCase) == 0)
					return i;
			return -1;
		}

		/// <summary>Puts the animation back to its start.</summary>
		public virtual void ResetAnimation()
		{
		}

		/// <summary>Plays animation <paramref name="anim"/> from <paramref name="fromPos"/> for <paramref name="duration"/> seconds at <paramref name="speed"/>.</summary>
		public virtual void PlayAnimation(int anim, double fromPos, double duration, double speed)
		{
			CheckAnimation(anim);
		}

		/// <summary>Plays animation <paramref name="anim"/> from <paramref name="fromPos"/> for <paramref name="duration"/> seconds.</summary>
		public virtual void PlayAnimation(int anim, double fromPos, double duration)
		{
			PlayAnimation(anim, fromPos, duration, AnimationSpeed);
		}

		/// <summary>Plays animation <paramref name="anim"/> once, forward or backward.</summary>
		public virtual void PlayAnimation(int anim, bool forward, double speed)
		{
			CheckAnimation(anim);
		}

		/// <summary>Plays animation <paramref name="anim"/> once.</summary>
		public virtual void PlayAnimation(int anim)
		{
			PlayAnimation(anim, true, AnimationSpeed);
		}

		/// <summary>Plays the animation named <paramref name="name"/>.</summary>
		public virtual void PlayAnimation(string name, double fromPos, double duration, double speed)
		{
			PlayAnimation(GetAnimationIndex(name), fromPos, duration, speed);
		}

		/// <summary>Plays the animation named <paramref name="name"/>.</summary>
		public virtual void PlayAnimation(string name, double fromPos, double duration)
		{
			PlayAnimation(GetAnimationIndex(name), fromPos, duration);
		}

		/// <summary>Plays the animation named <paramref name="name"/> once.</summary>
		public virtual void PlayAnimation(string name, bool forward, double speed)
		{
			PlayAnimation(GetAnimationIndex(name), forward, speed);
		}

		/// <summary>Plays the animation named <paramref name="name"/> once.</summary>
		public virtual void PlayAnimation(string name)
		{
			PlayAnimation(GetAnimationIndex(name));
		}

		private void CheckAnimation(int anim)
		{
			if (anim < 0 || anim >= AnimationCount)
				throw new ArgumentOutOfRangeException("anim", anim, GetType().Name + " has no animation " + anim + ".");
		}

		#endregion

		#region Decorators and rendering

		/// <summary>The decorators attached to the sprite.</summary>
		public IXSpriteDecorator[] Decorators
		{
			get
			{
				lock (SyncRoot) {
					return decorators == null ? new IXSpriteDecorator[0] : decorators.ToArray();
				}
			}
		}

		/// <summary>Attaches <paramref name="decorator"/> (it draws with the sprite).</summary>
		public void AddDecorator(IXSpriteDecorator decorator)
		{
			if (decorator == null) throw new ArgumentNullException("decorator");
			lock (SyncRoot) {
				if (decorators == null) decorators = new List<IXSpriteDecorator>();
				if (decorators.Contains(decorator)) return;
				decorators.Add(decorator);
			}
			decorator.OnAttached(this);
		}

		/// <summary>Detaches <paramref name="decorator"/>.</summary>
		public void RemoveDecorator(IXSpriteDecorator decorator)
		{
			bool removed;
			lock (SyncRoot) {
				removed = decorators != null && decorators.Remove(decorator);
				if (decorator == boundingVolumeLineBox) boundingVolumeLineBox = null;
			}
			if (removed) decorator.OnDetached(this);
		}

		/// <summary>
		/// Puts what the sprite draws into <paramref name="queue"/>: the base class puts its
		/// decorators and its visible subsprites.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual void PutRenderable(XRenderQueue queue, XRenderContext context)
		{
			foreach (IXSpriteDecorator decorator in Decorators)
				decorator.PutRenderable(this, queue, context);
			foreach (XSprite sub in Sprites.ToArray())
				if (sub.Visible) sub.PutRenderable(queue, context);
		}

		/// <summary>Queues the sprite and its subsprites when it is visible (the viewport's entry).</summary>
		internal void QueueRenderable(XRenderQueue queue, XRenderContext context)
		{
			if (Visible) PutRenderable(queue, context);
		}

		#endregion

		#region IXRenderableTransform defaults

		/// <summary>The <see cref="RenderDetail"/>.</summary>
		public virtual FillMode GetDetailMode()
		{
			return renderDetail;
		}

		/// <summary>Squared distance of the sprite from <paramref name="camera"/>, for sorting transparent sprites.</summary>
		public virtual float GetViewDepthSq(XCamera camera)
		{
			return (WorldPosition - camera.WorldPosition).LengthSq();
		}

		/// <summary>No depth bias.</summary>
		public virtual float GetDepthBias()
		{
			return 0f;
		}

		/// <summary>One transformation.</summary>
		public virtual int GetTransformMatrixCount()
		{
			return 1;
		}

		/// <summary>The model-to-world transformation.</summary>
		public virtual Matrix GetTransformMatrix(XRenderContext context, int index)
		{
			return ModelWorldTransformation;
		}

		/// <summary>True when the world transformation scales (normals then need renormalizing).</summary>
		public bool IsScaled
		{
			get { return GetIsScaled(); }
		}

		/// <summary>True when the world transformation scales (normals then need renormalizing).</summary>
		public virtual bool GetIsScaled()
		{
			for (XSprite s = this; s != null; s = s.parent)
				if (s.scale.X != 1f || s.scale.Y != 1f || s.scale.Z != 1f) return true;
			return false;
		}

		/// <summary>Vertices are processed by the device.</summary>
		public virtual bool GetSoftwareVertexProcessing()
		{
			return false;
		}

		#endregion

		#region Cloning and disposing

		/// <summary>
		/// A copy of the sprite and its subsprites: same name, transformation, state, attributes
		/// and decorators (cloned), without parent.
		/// </summary>
		public virtual XSprite Clone()
		{
			lock (SyncRoot) {
				// The copy shares the lock object of XDisposableObject with the original, which
				// only makes their locking coarser.
				XSprite clone = (XSprite)MemberwiseClone();
				clone.id = Interlocked.Increment(ref lastId);
				clone.InitClone();
				attributes.CopyTo(clone.attributes);
				if (decorators != null)
					foreach (IXSpriteDecorator decorator in decorators)
						if (decorator != boundingVolumeLineBox)
							clone.AddDecorator((IXSpriteDecorator)decorator.Clone());
				foreach (XSprite sub in Sprites.ToArray())
					clone.Add(sub.Clone());
				return clone;
			}
		}

		private void InitClone()
		{
			attributes = new AttributesCollection();
			parent = null;
			world = null;
			sprites = null;
			decorators = null;
			boundingVolumeLineBox = null;
			clearing = null;
			Collision = null;
			BeforeAnimate = null;
			AfterAnimate = null;
			SubspriteInserted = null;
			SubspriteRemoved = null;
			ParentChanged = null;
			LocalTransformationChanged = null;
			cdMin = new XSweepAndPruneCollisionTable.SpriteBoundingIntervalLimits();
			cdMax = new XSweepAndPruneCollisionTable.SpriteBoundingIntervalLimits();
			cdMovingNext = cdMovingPrev = null;
			cdMovingProcessed = false;
			cdInList = false;
			cdTable = null;
			cdPairs = null;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>Disposes the subsprites and the decorators and takes the sprite out of its parent.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				Remove();
				foreach (XSprite sub in Sprites.ToArray())
					sub.Dispose();
				foreach (IXSpriteDecorator decorator in Decorators) {
					RemoveDecorator(decorator);
					decorator.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
