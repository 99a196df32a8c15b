namespace MELMEREN.IDE.GraphAlgorithms.AutoLayout
{

	/// <summary>This interface defines the properties and methods that need to be implemented,
	/// in order to make a graph to be used with these classes.</summary>
	public interface IGraph
	{
		/// <summary>This list contains a view of the nodes in the graph.</summary>
		IGraphNodeCollection Nodes
		{
			// The contract is read-only, so nodes can only be enumerated, never added, through
			// IGraph.
			get;
		}
	}
}
