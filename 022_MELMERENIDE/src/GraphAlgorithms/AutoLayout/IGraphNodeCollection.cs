using System.Collections;

namespace MELMEREN.IDE.GraphAlgorithms.AutoLayout
{
	/// <summary>
	/// The nodes of a graph or the neighbours of a node, by index.
	/// </summary>
	public interface IGraphNodeCollection : IEnumerable
	{
		int Count
		{
			get;
		}

		IGraphNode this[int index]
		{
			get;
		}
	}
}
