/*
 * Extends IXPath with Transform, which takes a DirectX Matrix to apply to the path.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	public interface IXPathTransformable:
		IXPath
	{
		void Transform(Matrix transform);
	}
}
