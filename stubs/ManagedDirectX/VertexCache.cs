// Stands in for Managed DirectX: Microsoft.DirectX.Direct3D.VertexCache (the vertex cache
// description D3DX optimizes for).
namespace Microsoft.DirectX.Direct3D
{
	/// <summary>The kind and size of a vertex cache.</summary>
	public struct VertexCache
	{
		public int CacheSize;
	}
}
