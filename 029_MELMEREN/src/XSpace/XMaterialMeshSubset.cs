using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// One part of an <see cref="XMaterialMesh"/> drawn with one material: a range of the mesh's
	/// attribute table (its attribute id, faces and vertices) and the material it is drawn with.
	/// </summary>
	public class XMaterialMeshSubset : IXRenderableMaterial, IXRenderablePrimitive
	{
		internal XMaterialMesh mesh;
		internal int index;
		internal AttributeRange attribute;
		internal XMaterial material;
		private XAxisAlignedBox boundingVolume;
		private bool boundingVolumeValid;

		/// <summary>
		/// Creates the subset <paramref name="index"/> of <paramref name="mesh"/> over the range
		/// <paramref name="attribute"/>, drawn with <paramref name="material"/>.
		/// </summary>
		public XMaterialMeshSubset(XMaterialMesh mesh, int index, AttributeRange attribute, XMaterial material)
		{
			if (mesh == null) throw new ArgumentNullException("mesh");
			this.mesh = mesh;
			this.index = index;
			this.attribute = attribute;
			this.material = material;
		}

		/// <summary>
		/// The mesh the subset belongs to.
		/// </summary>
		public XMaterialMesh Mesh
		{
			get { return mesh; }
		}

		/// <summary>
		/// Position of the subset in the mesh's subsets.
		/// </summary>
		public int Index
		{
			get { return index; }
		}

		/// <summary>
		/// The material the subset is drawn with; setting it raises <see cref="MaterialChanged"/>.
		/// </summary>
		public XMaterial Material
		{
			get { return material; }
			set
			{
				if (material == value) return;
				material = value;
				OnMaterialChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raised after <see cref="Material"/> changes.
		/// </summary>
		public event EventHandler MaterialChanged;

		protected virtual void OnMaterialChanged(EventArgs e)
		{
			EventHandler handler = MaterialChanged;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// The attribute id of the subset's faces in the mesh.
		/// </summary>
		public int AttributeId
		{
			get { return attribute.AttributeId; }
		}

		public int FaceStart
		{
			get { return attribute.FaceStart; }
		}

		public int FaceCount
		{
			get { return attribute.FaceCount; }
		}

		public int VertexStart
		{
			get { return attribute.VertexStart; }
		}

		public int VertexCount
		{
			get { return attribute.VertexCount; }
		}

		/// <summary>
		/// The box of the subset's vertices, computed when first asked for after the mesh changed.
		/// </summary>
		public unsafe XAxisAlignedBox BoundingVolume
		{
			get
			{
				if (!boundingVolumeValid)
				{
					XAxisAlignedBox result = XAxisAlignedBox.Empty;
					Mesh dxMesh = mesh.Mesh;
					lock (dxMesh)
					{
						int stride = VertexInformation.GetFormatSize(dxMesh.VertexFormat);
						GraphicsStream stream = dxMesh.LockVertexBuffer(LockFlags.ReadOnly);
						try
						{
							byte* data = (byte*)stream.InternalDataPointer;
							for (int i = attribute.VertexStart, end = attribute.VertexStart + attribute.VertexCount; i < end; i++)
								result.Include(*(Vector3*)(data + i * stride));
						}
						finally
						{
							dxMesh.UnlockVertexBuffer();
						}
					}
					boundingVolume = result;
					boundingVolumeValid = true;
				}
				return boundingVolume;
			}
		}

		/// <summary>
		/// A copy drawn with the same material and over the same range, with no handlers of
		/// <see cref="MaterialChanged"/>; the caller sets the copy's mesh.
		/// </summary>
		public XMaterialMeshSubset Clone()
		{
			XMaterialMeshSubset clone = (XMaterialMeshSubset)MemberwiseClone();
			clone.MaterialChanged = null;
			clone.boundingVolumeValid = false;
			return clone;
		}

		XMaterial IXRenderableMaterial.GetMaterial()
		{
			return material;
		}

		object IXRenderablePrimitive.RenderLock
		{
			get { return mesh.SyncRoot; }
		}

		/// <summary>
		/// Draws the subset's faces with the device's current state.
		/// </summary>
		void IXRenderablePrimitive.Render(XRenderContext context)
		{
			Mesh dxMesh = mesh.Mesh;
			context.NumberOfRenderedFaces += attribute.FaceCount;
			context.NumberOfRenderedVertices += attribute.VertexCount;
			try
			{
				dxMesh.DrawSubset(attribute.AttributeId);
			}
			catch (Exception exception)
			{
				// The failure is reported to the screen and then rethrown, so callers still see it.
				context.Screen.ReportDrawSubsetFailed(exception, dxMesh, attribute);
				throw;
			}
		}

		/// <summary>
		/// Marks <see cref="BoundingVolume"/> stale after the mesh's vertices changed.
		/// </summary>
		public void InvalidateBoundingVolume()
		{
			boundingVolumeValid = false;
		}
	}
}
