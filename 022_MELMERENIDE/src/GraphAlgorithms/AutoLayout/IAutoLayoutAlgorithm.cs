using System;

namespace MELMEREN.IDE.GraphAlgorithms.AutoLayout
{
	/// <summary>This interface defines properties and methods for a class implementing a AutoLayout Algorithm</summary>
	public interface IAutoLayoutAlgorithm:IDisposable
	{
		/// <summary>This method calculates the placement of the nodes in the graph using the given node placement provider.</summary>
		void CalculatePlacement(IGraphNodePlacementProvider provider);

		/// <summary>This method calculates the placement of the nodes in the graph.</summary>
		void CalculatePlacement();
	
		/// <summary>This property returns the graph associated with the layout algorithm</summary>
		IGraph Graph {get;}

		/// <summary>This event is raised when one iteration of the AutoLayout Algorithm is completed</summary>
		event AutoLayoutEventHandler IterationCompleted;

		/// <summary>This event is raised when the layout of the nodes completes</summary>
		event AutoLayoutEventHandler LayoutCompleted;
	}
}
