using System.Drawing;

namespace MELMEREN.IDE.GraphAlgorithms.AutoLayout
{
	/// <summary>This interface contracts all the properties required by the node that has to be implemented.</summary>
	public interface IGraphNode
	{
		/// <summary>This property allows both to get and set the position for the node.The position refer to the
		/// center of the circle.</summary>
		PointF Position
		{
			// Position is the centre, so a node at (50,40) with Size 20x10 spans x 40 to 60 and y
			// 35 to 45.
			get;
			set;
		}

		/// <summary>This property returns the enumerator of the edges associated with this node.</summary>
		IGraphEdgeEnumerator Edges
		{
			get;
		}

		/// <summary>This property returns the size of the node</summary>
		SizeF Size
		{
			get;
		}

		/// <summary>This property gets the nodes that are connected to this node.</summary>
		IGraphNodeCollection Nodes
		{
			get;
		}
	}
}
