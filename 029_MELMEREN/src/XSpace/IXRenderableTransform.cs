/*
 * Per-renderable transform queries: the fill mode, the squared view depth for a camera, the depth
 * bias, a counted list of transform matrices read by index, and flags for scaling and for software
 * vertex processing.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	public interface IXRenderableTransform
	{
		FillMode GetDetailMode();
		float GetViewDepthSq(XCamera camera);
		float GetDepthBias();
		int GetTransformMatrixCount();
		Matrix GetTransformMatrix(XRenderContext context, int index);
		bool GetIsScaled();
		bool GetSoftwareVertexProcessing();
	}
}
