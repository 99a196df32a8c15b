using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	/// <summary>Interface for (1D and 2D) index-to-vertex mapping.
	/// </summary>
	public interface IXVertexArray
  {
    /// <summary>
    /// One index yields a vertex; two yield a single float component.
    /// </summary>
    Vector3 this[int i]  {get;}
    float this[int i, int j]  {get;}
		int Count {get;}
  }
}
