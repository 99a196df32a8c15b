/*
 * Box vertex source: GetVertex returns a Vector3 by index, and IsEmpty flags an empty box.
 */
using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	public interface IXBoxVertices
	{
		Vector3 GetVertex(int i);
		bool IsEmpty { get; }
	}
}
