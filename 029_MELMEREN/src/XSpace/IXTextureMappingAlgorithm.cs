/*
 * Strategy that applies texture mapping to vertexCount vertices of a VertexBuffer, starting at
 * vertexIndex, for one texture layer.
 */
namespace MELMEREN.XSpace
{
	using Microsoft.DirectX.Direct3D;

	public interface IXTextureMappingAlgorithm
	{

		void MapTexture(VertexBuffer buffer, int vertexIndex, int vertexCount, int textureLayer);
	}
}
