using System;
using System.ComponentModel;
using System.Drawing;
using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A sprite drawn as one primitive (a line, a path, a face) with the sprite's material.
	/// </summary>
	public class XPrimitiveSprite : XMaterialSprite, IXRenderableMaterial
	{
		private IXRenderablePrimitive primitive;

		/// <summary>
		/// Creates a sprite drawing <paramref name="primitive"/> with <paramref name="material"/>.
		/// </summary>
		protected XPrimitiveSprite(IXRenderablePrimitive primitive, XMaterial material)
		{
			this.primitive = primitive;
			Material = material;
		}

		/// <summary>
		/// The material of a line drawn in <paramref name="color"/>: unlit and seen from both sides.
		/// </summary>
		protected static XMaterial GetLineMaterial(Color color)
		{
			return GetSimpleMaterial(color, false, false);
		}

		/// <summary>
		/// The primitive the sprite draws.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public virtual IXRenderablePrimitive Primitive
		{
			get { return primitive; }
		}

		XMaterial IXRenderableMaterial.GetMaterial()
		{
			return Material;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void PutRenderable(XRenderQueue queue, XRenderContext context)
		{
			IXRenderablePrimitive p = Primitive;
			if (p != null)
				queue.Add(this, this, p);
			base.PutRenderable(queue, context);
		}

		/// <summary>
		/// The box of the line's points.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override XAxisAlignedBox GetModelBoundingVolume()
		{
			XLinePrimitiveBase line = primitive as XLinePrimitiveBase;
			if (line == null || line.IsEmpty)
				return base.GetModelBoundingVolume();
			XAxisAlignedBox box = XAxisAlignedBox.Empty;
			foreach (Vector3 v in line.GetVertices())
				box.Include(v);
			return box;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				IDisposable d = primitive as IDisposable;
				if (d != null)
					d.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
