using System;
using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	#region XLineSpriteDecorator

	/// <summary>
	/// Draws line segments with a sprite (e.g. the axes of the model editor): each pair of
	/// vertices is one segment, in the sprite's coordinates.
	/// </summary>
	public class XLineSpriteDecorator : XSpriteDecoratorBase
	{
		#region Construction and finalization

		// public
		public XLineSpriteDecorator(string name, Vector3[] vertices, XMaterial material) : base(name)
		{
			Material = material;
			SetVertices(vertices);
		}

		// public
		public XLineSpriteDecorator(string name) : this(name, null, XLinePrimitive.DefaultMaterial)
		{
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				base.Dispose(disposing);
			}
			finally
			{
				if(disposing && line != null)
				{
					line.Dispose();
					line = null;
				}
			}
		}
		#endregion Construction and finalization

		/// <summary>
		/// Sets the segments, two vertices each; null leaves the vertices and draws nothing.
		/// </summary>
		public void SetVertices(Vector3[] vertices)
		{
			lock(SyncRoot)
			{
				if(vertices != null)
				{
					line.SetVertices(vertices);
				}
				else
				{
					line.IsEmpty = true;
				}
			}
		}

		/// <summary>
		/// The renderer locks on the inner primitive, so rendering and vertex updates share one lock.
		/// </summary>
		protected override object RenderLock
		{
			get
			{
				return ((IXRenderablePrimitive)line).RenderLock;
			}
		}

		public XMaterial Material
		{
			get
			{
				return line.Material;
			}
			set
			{
				lock(SyncRoot)
				{
					line.Material = value;
				}
			}
		}

		protected override XMaterial GetMaterial()
		{
			return this.Material;
		}

		protected override void Render(XRenderContext context)
		{
			((IXRenderablePrimitive)line).Render(context);
		}

		/// <summary>
		/// Initialized with its declaration, before the base constructor runs, because the
		/// constructors reach Material and SetVertices through it.
		/// </summary>
		internal XLinePrimitive line = new XLinePrimitive();

		#region ICloneable Members

		public override object Clone()
		{
			lock(SyncRoot)
			{
				XLineSpriteDecorator clone = ((XLineSpriteDecorator)base.Clone());
				// Each clone gets its own primitive, so the clone and the original never dispose
				// the same one.
				clone.line = (XLinePrimitive)line.Clone();
				return clone;
			}
		}

		#endregion
	}

	#endregion XLineSpriteDecorator
}
