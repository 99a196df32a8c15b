using System;
using System.ComponentModel;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A sprite that shows a mesh. Its bounding volume and ray hits are those of the mesh.
	/// </summary>
	public class XMeshSprite : XMaterialSprite, IXSpriteWithMesh
	{
		private XMaterialMesh mesh;

		/// <summary>
		/// For derived sprites that make their mesh after construction and set <see cref="Mesh"/>.
		/// </summary>
		protected XMeshSprite()
		{
		}

		/// <summary>Creates a sprite showing <paramref name="mesh"/>.</summary>
		public XMeshSprite(XMaterialMesh mesh)
		{
			if (mesh == null) throw new ArgumentNullException("mesh");
			this.mesh = mesh;
		}

		/// <summary>The mesh shown; meshes are shared, so changing it changes every sprite showing it.</summary>
		public XMaterialMesh Mesh
		{
			get { return mesh; }
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				lock (SyncRoot) {
					mesh = value;
				}
				InvalidateBoundingVolume();
			}
		}

		/// <summary>The material of the mesh.</summary>
		public override XMaterial Material
		{
			get { return mesh != null ? mesh.Material : base.Material; }
			set
			{
				if (mesh != null) mesh.Material = value;
				else base.Material = value;
			}
		}

		/// <summary>The mesh's bounding volume.</summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override XAxisAlignedBox GetModelBoundingVolume()
		{
			return mesh.BoundingVolume;
		}

		/// <summary>The mesh's bounding box.</summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override XOrientedBox GetModelBoundingBox()
		{
			return mesh.BoundingBox;
		}

		/// <summary>Intersects the mesh.</summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override bool ModelRayIntersect(XRay modelRay, XSpriteRayIntersectFlags flags, ref XSpriteRayIntersectionInfo info, XCameraCullMode cameraCull)
		{
			if (!mesh.Intersect(modelRay, flags, ref info.meshInfo, cameraCull))
				return false;
			info.Sprite = this;
			return true;
		}

		/// <summary>Queues each subset of the mesh at the sprite's transformation, then the subsprites.</summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void PutRenderable(XRenderQueue queue, XRenderContext context)
		{
			if (mesh != null)
				foreach (XMaterialMeshSubset subset in mesh.Subsets)
					queue.Add(subset, this, subset);
			base.PutRenderable(queue, context);
		}

		Matrix IXSpriteWithMesh.GetMeshWorldTransformation()
		{
			return ModelWorldTransformation;
		}

		Matrix IXSpriteWithMesh.GetMeshWorldTransformationInverted()
		{
			return Matrix.Invert(ModelWorldTransformation);
		}
	}
}
