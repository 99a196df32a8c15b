using System;
using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Where a ray hits a mesh, in the mesh's coordinates: the face, the barycentric place on it,
	/// the point and the normal there, and the subset (material) of the face.
	/// </summary>
	public struct XMeshRayIntersectionInfo
	{
		/// <summary>The mesh hit.</summary>
		public XMaterialMesh Mesh;
		/// <summary>The subset the hit face belongs to; null when none does.</summary>
		public XMaterialMeshSubset MeshSubset;
		/// <summary>The ray, in the mesh's coordinates.</summary>
		public XRay Ray;
		/// <summary>Index of the hit face.</summary>
		public int FaceIndex;
		/// <summary>Distance along the ray, in multiples of its direction.</summary>
		public float Distance;
		/// <summary>Barycentric weight of the face's second corner.</summary>
		public float FaceU;
		/// <summary>Barycentric weight of the face's third corner.</summary>
		public float FaceV;
		/// <summary>The point hit.</summary>
		public Vector3 Position;
		/// <summary>The normal at the point hit, blended from the corner normals.</summary>
		public Vector3 Normal;
		/// <summary>True when the face hit is of a transparent material and a face behind it was not chosen.</summary>
		public bool IsTransparent;
		/// <summary>Vertex indices of the face's corners.</summary>
		public int[] FaceVertexIndices;
		/// <summary>Positions of the face's corners.</summary>
		public Vector3[] FaceVertices;
		/// <summary>Normals of the face's corners; null when the mesh has none.</summary>
		public Vector3[] FaceNormals;
	}
}
