using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using MELMEREN.XUtility;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Builds the frames and mesh containers of an animation mesh while it loads: frames are
	/// <see cref="XAnimationFrame"/>s, and each mesh becomes an <see cref="XMaterialMesh"/> with
	/// the materials (and textures beside <paramref name="resource"/>) the file names.
	/// </summary>
	internal class XAnimationAllocateHierarchy : AllocateHierarchy
	{
		private readonly IXResourceLocation resource;
		private readonly XMaterialCullMode cull;

		/// <summary>Creates the allocator for the mesh loaded from <paramref name="resource"/>.</summary>
		public XAnimationAllocateHierarchy(IXResourceLocation resource, XMaterialCullMode cull)
		{
			this.resource = resource;
			this.cull = cull;
		}

		/// <summary>A frame named <paramref name="name"/>.</summary>
		public override Frame CreateFrame(string name)
		{
			XAnimationFrame frame = new XAnimationFrame();
			frame.Name = name;
			frame.TransformationMatrix = Matrix.Identity;
			return frame;
		}

		/// <summary>
		/// A container with the mesh made into an <see cref="XMaterialMesh"/>. Skinning data is
		/// kept on the container; the mesh is drawn as loaded.
		/// </summary>
		public override MeshContainer CreateMeshContainer(string name, MeshData meshData, ExtendedMaterial[] materials,
			EffectInstance[] effectInstances, GraphicsStream adjacency, SkinInformation skinInfo)
		{
			if (meshData.Mesh == null) throw new ArgumentException("The container has no mesh.", "meshData");
			XAnimationMeshContainer container = new XAnimationMeshContainer();
			container.Name = name;
			container.MeshData = meshData;
			container.SetMaterials(materials ?? new ExtendedMaterial[0]);
			if (adjacency != null) container.SetAdjacency(adjacency);
			container.SkinInformation = skinInfo;
			container.MaterialMesh = XSpace.CreateMesh(resource, meshData.Mesh, materials ?? new ExtendedMaterial[0], cull);
			return container;
		}
	}
}
