using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	/// <summary>Interface for 2D index-to-{index (<see cref="IXVertexArray"/>) | vertex} mapping.
	/// </summary>
	public interface IXFaceArray
  {
    /// <summary>
    /// Two indices yield a whole vertex; three indices yield one float component of it.
    /// </summary>
    Vector3 this[int i, int j]  {get;}
    float this[int i, int j, int k]  {get;}
		int Count {get;}
  }
}
