namespace MELMEREN.ModelEditor
{
	using System;
	using Microsoft.DirectX;
	using MELMEREN.XSpace;

	/// <summary>
	/// Provides the XSprite Decorator class for drawing grid boxes.
	/// </summary>
	/// <remarks>This class is thread-safe.</remarks>
	public class SpriteGridBox : XSpriteDecoratorBase
	{
		/// <summary>
		/// The name of this class when used by XScenes and XSprites.
		/// </summary>
		public static readonly string DefaultName = typeof(SpriteGridBox).FullName;

		/// <summary>
		/// Gets or sets the GridBox object contained herein.
		/// </summary>
		protected GridBox Box
		{
			get
			{
				return box;
			}

			set
			{
				box = value;
			}
		}

		#region Private Member Variables
		/// <summary>
		/// The wrapped box is created here so it is never null; Clone replaces it with a copy so
		/// two sprites never share one box.
		/// </summary>
		private GridBox box = new GridBox();
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes an instance of the SpriteGridBox class using the specified name, vertices, and material.
		/// </summary>
		/// <param name="name">The name of the instance, eg. DefaultName.</param>
		/// <param name="vertices">The 8 vertices of the parallelepiped.</param>
		/// <param name="material">The material to render the box with.</param>
		/// <exception cref="ArgumentException">If vertices is not null and not of length 8.</exception>
		public SpriteGridBox(string name, Vector3[] vertices, XMaterial material)
			: base(name)
		{
			BoxMaterial = material;
			// Material is set before vertices, so a null vertex array still leaves the box with
			// its material and marks it empty.
			SetVertices(vertices);
		}

		/// <summary>
		/// Initializes an instance of the SpriteGridBox class using the specified vertices and material.
		/// </summary>
		/// <param name="vertices">The 8 vertices of the parallelepiped.</param>
		/// <param name="material">The material to render the box with.</param>
		/// <exception cref="ArgumentException">If vertices is not null and not of length 8.</exception>
		public SpriteGridBox(Vector3[] vertices, XMaterial material)
			: this(DefaultName, vertices, material)
		{
		}

		/// <summary>
		/// Initializes an instance of the SpriteGridBox class using the specified name and vertices, and the default material.
		/// </summary>
		/// <param name="name">The name of the instance, eg. DefaultName.</param>
		/// <param name="vertices">The 8 vertices of the parallelepiped.</param>
		/// <exception cref="ArgumentException">If vertices is not null and not of length 8.</exception>
		public SpriteGridBox(string name, Vector3[] vertices)
			: this(name, vertices, GridBox.DefaultMaterial)
		{
		}

		/// <summary>
		/// Initializes an empty instance of the SpriteGridBox class using the specified name and the default material.
		/// </summary>
		/// <param name="name">The name of the instance, eg. DefaultName.</param>
		public SpriteGridBox(string name)
			: this(name, null)
		{
		}

		#endregion


		/// <summary>
		/// Sets the vertices for this parallelepiped using the specified array.
		/// </summary>
		/// <param name="vertices">The 8 vertices of the parallelepiped.</param>
		/// <exception cref="ArgumentException">If vertices is not null and not of length 8.</exception>
		public void SetVertices(Vector3[] vertices, int segments)
		{
			lock (this)
			{
				// A null array does not clear the old vertices; it only sets IsEmpty, so the old
				// geometry is kept for when IsEmpty is set back to false.
				if (vertices != null)
				{
					box.SetVertices(vertices, segments);
				}
				else
				{
					IsEmpty = true;
				}
			}
		}

		/// <summary>
		/// Sets the vertices for this parallelepiped using the specified array.
		/// </summary>
		/// <param name="vertices">The 8 vertices of the parallelepiped.</param>
		/// <exception cref="ArgumentException">If vertices is not null and not of length 8.</exception>
		public void SetVertices(Vector3[] vertices)
		{
			lock (this)
			{
				if (vertices != null)
				{
					box.SetVertices(vertices);
				}
				else
				{
					IsEmpty = true;
				}
			}
		}

		/// <summary>
		/// Sets the vertices for this parallelepiped using the box vertices.
		/// </summary>
		/// <param name="abox">The XAxisAlignedBox whose vertices to use.</param>
		public void SetVertices(XAxisAlignedBox abox, int segments)
		{
			lock (this)
			{
				// No null check here, unlike the array overloads; a null box goes straight to the
				// wrapped box.
				box.SetVertices(abox, segments);
			}
		}
		/// <summary>
		/// Sets the vertices for this parallelepiped using the box vertices.
		/// </summary>
		/// <param name="abox">The XAxisAlignedBox whose vertices to use.</param>
		public void SetVertices(XAxisAlignedBox abox)
		{
			lock (this)
			{
				box.SetVertices(abox);
			}
		}

		/// <summary>
		/// Gets the material information for this type of sprite.
		/// </summary>
		protected override XMaterial GetMaterial()
		{
			return BoxMaterial;
		}

		/// <summary>
		/// Renders the specified context.
		/// </summary>
		/// <param name="context">The context to be rendered to.</param>
		protected override void Render(XRenderContext context)
		{
			((IXRenderablePrimitive)box).Render(context);
		}

		/// <summary>
		/// Gets the render lock object for this object.
		/// </summary>
		protected override object RenderLock
		{
			get
			{
				// Rendering locks on the box's own lock object rather than on this sprite, while
				// the setters here lock on this sprite.
				return ((IXRenderablePrimitive)box).RenderLock;
			}
		}

		/// <summary>
		/// Gets or sets the rendering material for the parallelepiped.
		/// </summary>
		public XMaterial BoxMaterial
		{
			get
			{
				return box.Material;
			}

			set
			{
				// Writes lock on this sprite so they never interleave with SetVertices or Clone,
				// but the getter reads without the lock.
				lock (this)
				{
					box.Material = value;
				}
			}
		}

		/// <summary>
		/// Gets or set whether the sprite is empty.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return box.IsEmpty;
			}

			set
			{
				lock (this)
				{
					box.IsEmpty = value;
				}
			}
		}

		/// <summary>
		/// Gets a copy of the current instance.
		/// </summary>
		public override object Clone()
		{
			lock (this)
			{
				// The base clone copies the box reference, so the box is cloned again below so the
				// copy and the original never draw the same box.
				SpriteGridBox spriteBox = (SpriteGridBox)base.Clone();
				spriteBox.box = (GridBox)box.Clone();
				return spriteBox;
			}
		}
	}
}
