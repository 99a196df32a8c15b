using System.Collections;

namespace MELMEREN.IDE.GraphAlgorithms.AutoLayout
{
	/// <summary>
	/// The edges that start or end at a node, enumerated once per pass.
	/// </summary>
	public interface IGraphEdgeEnumerator : IEnumerable
	{
	}
}
