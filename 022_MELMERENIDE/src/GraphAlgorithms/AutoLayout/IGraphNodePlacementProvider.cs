using System.Drawing;

namespace MELMEREN.IDE.GraphAlgorithms.AutoLayout
{
	/// <summary>This interface defines all the Properties and Methods required for a graph node placement provider</summary>
	public interface IGraphNodePlacementProvider
	{
		/// <summary>Gets or Sets the co-ordinates for the particular node.</summary>
		PointF this[IGraphNode node]
		{
			// Keyed by node, so coordinates can be kept apart from IGraphNode.Position.
			get;
			set;
		}
		
		/// <summary>This property gets the graph</summary>
		IGraph Graph
		{
			get;
		}
	}
}
