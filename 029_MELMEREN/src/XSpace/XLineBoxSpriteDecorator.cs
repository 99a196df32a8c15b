/*
 * Sprite decorator that renders a wire box from an owned XLineBoxPrimitive. Vertices, material and
 * emptiness are forwarded to that primitive under the decorator's lock. Passing null vertices
 * marks the box empty instead of setting points. Cloning copies the primitive, and disposal
 * releases it.
 */
using System;
using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	#region XLineBoxSpriteDecorator

	public class XLineBoxSpriteDecorator : XSpriteDecoratorBase
	{
		#region Construction and finalization

		// public
		public XLineBoxSpriteDecorator(string name, Vector3[] vertices, XMaterial material) : base(name)
		{
			Material = material;
			// With null vertices the box starts out empty.
			SetVertices(vertices);
		}

		// public
		public XLineBoxSpriteDecorator(Vector3[] vertices, XMaterial material) : this(DefaultName, vertices, material)
		{
		}

		// public
		public XLineBoxSpriteDecorator(string name, Vector3[] vertices) : this(name, vertices, XLineBoxPrimitive.DefaultMaterial)
		{
		}

		// public
		public XLineBoxSpriteDecorator(string name) : this(name, null)
		{
		}
		
		protected override void Dispose(bool disposing)
		{
			try
			{
				base.Dispose (disposing);
			}
			finally
			{
				// Runs after the base disposal, which removes the decorator from its sprite, and
				// still runs if that step throws.
				if(disposing && box != null)
				{
					box.Dispose();
					box = null;
				}
			}
		}
		#endregion Construction and finalization

		/// <summary>
		/// Default name for instances of this class.
		/// </summary>
		public static readonly string DefaultName = typeof(XLineBoxSpriteDecorator).FullName;

		public void SetVertices(Vector3[] vertices)
		{
			lock(SyncRoot)
			{
				if(vertices != null)
				{
					box.SetVertices(vertices);
				}
				else
				{
					IsEmpty = true;
				}
			}
		}

		public void SetVertices(IXBoxVertices box)
		{
			lock(SyncRoot)
			{
				if(box != null)
				{
					this.box.SetVertices(box);
				}
				else
				{
					IsEmpty = true;
				}
			}
		}

		protected override object RenderLock
		{
			get
			{
				// Rendering locks on the primitive, so callers synchronize with the primitive's
				// own lock.
				return ((IXRenderablePrimitive)box).RenderLock;
			}
		}

		public XMaterial Material
		{
			get
			{
				return box.Material;
			}
			set
			{
				lock(SyncRoot)
				{
					box.Material = value;
				}
			}
		}
		
		protected override XMaterial GetMaterial()
		{
			return this.Material;
		}

		protected override void Render(XRenderContext context)
		{
			((IXRenderablePrimitive)box).Render(context);
		}

		public bool IsEmpty
		{
			get
			{
				return box.IsEmpty;
			}
			set
			{
				lock(SyncRoot)
				{
					box.IsEmpty = value;
				}
			}
		}

		/// <summary>
		/// Initialized with the field declaration, so it exists before the constructor body sets
		/// the material and vertices.
		/// </summary>
		internal XLineBoxPrimitive box = new XLineBoxPrimitive();

		#region ICloneable Members

		public override object Clone()
		{
			lock(SyncRoot)
			{
				XLineBoxSpriteDecorator clone = ((XLineBoxSpriteDecorator)base.Clone());
				// MemberwiseClone in the base leaves the primitive shared, so the clone gets its
				// own copy before it is returned.
				clone.box = (XLineBoxPrimitive)box.Clone();
				return clone;
			}
		}

		#endregion

	}

	#endregion XLineBoxSpriteDecorator
}
