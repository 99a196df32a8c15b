/*
 * Sprite exposing an XMaterialMesh together with its mesh world transformation matrix and that
 * matrix inverted.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	public interface IXSpriteWithMesh
	{
		XMaterialMesh Mesh {get;}
		Matrix GetMeshWorldTransformation();
		Matrix GetMeshWorldTransformationInverted();
	}
}
