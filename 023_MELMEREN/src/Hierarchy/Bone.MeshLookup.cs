using System;
using Microsoft.DirectX.Direct3D;
using MELMEREN.XSpace;

namespace MELMEREN.Hierarchy
{
	public partial class Bone
	{
		#region Private methods

		//*******************************
		private XMaterialMesh GetXMaterialMeshFromSprite(XSprite xsprite)
		{
			XMaterialMesh mesh = FindXMaterialMesh(xsprite);
			if (mesh != null)
				return mesh;
			// A frame without geometry still gets a bone sprite, holding a mesh of no faces.
			return new XMaterialMesh(new Mesh(0, 0, MeshFlags.Managed, VertexFormats.Position,
				MELMEREN.XSpace.XSpace.DefaultScreen.Device));
		}

		//*******************************
		private XMaterialMesh FindXMaterialMesh(XSprite xsprite)
		{
			// The same search as GetAnimationMeshMeshSpriteFromSprite: the mesh of the first named
			// mesh container, going down only through unnamed children, else the sprite's own
			// mesh; null when there is none.
			foreach(XSprite s in xsprite.Sprites)
				if (s.Name.IndexOf("MeshContainer") >= 0 && s is IXSpriteWithMesh)
					return ((IXSpriteWithMesh) s).Mesh;
				else if (s.Name == string.Empty)
				{
					XMaterialMesh mesh = FindXMaterialMesh(s);
					if (mesh != null)
						return mesh;
				}
			if (xsprite is IXSpriteWithMesh)
				return ((IXSpriteWithMesh) xsprite).Mesh;
			return null;
		}

		#endregion
	}
}
