namespace MELMEREN.IDE.GraphAlgorithms.AutoLayout
{
	/// <summary>This interface defines all the properties that the Edge of the graph should implement.</summary>
	public interface IGraphEdge
	{
		/// <summary>This property gets the start node of the edge</summary>
		IGraphNode Start
		{
			// Start and End are get-only, so an edge cannot be re-attached through this contract.
			get;
		}

		/// <summary>This property gets the end node of the edge</summary>
		IGraphNode End
		{
			get;
		}
	}
}
