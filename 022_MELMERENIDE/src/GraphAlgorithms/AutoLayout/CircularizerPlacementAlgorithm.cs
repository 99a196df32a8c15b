/*
 * Places every graph node evenly on a circle centred at the origin, in the order of Graph.Nodes.
 * It writes each position into the provider, then raises one iteration event and the
 * layout-completed event.
 */
using System;
using System.Drawing;

namespace MELMEREN.IDE.GraphAlgorithms.AutoLayout
{
	/// <summary>
	/// Summary description for CircularizerPlacementAlgorithm.
	/// </summary>
	public class CircularizerPlacementAlgorithm : AbstractAutoLayoutAlgorithm
	{
		#region Constructors and Destructor
		public CircularizerPlacementAlgorithm(IGraph graph) : base(graph)
		{
			if(graph==null)
			{
				throw new ArgumentNullException("graph");
			}
			if (graph.Nodes == null)
			{
				throw new ArgumentNullException("graph.Nodes");
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Calculates the placement of the nodes based on the layout of the
		/// algorithm.
		/// </summary>
		/// <param name="provider">The provider where the nodes can be positioned.</param>
		public override void CalculatePlacement( IGraphNodePlacementProvider provider )
		{
			if (provider == null)
			{
				throw new ArgumentNullException("provider");
			}
			PointF minpos = new Point(0, 0);
			PointF maxpos = new Point(0, 0);

			foreach (IGraphNode node in Graph.Nodes)
			{
				if (node.Position.X < minpos.X)
					minpos.X = node.Position.X;
				if (node.Position.Y < minpos.Y)
					minpos.Y = node.Position.Y;
				if (node.Position.X > maxpos.X)
					maxpos.X = node.Position.X;
				if (node.Position.Y > maxpos.Y)
					maxpos.Y = node.Position.Y;
			}

			// rx and ry are equal, so the ellipse formula below draws a circle whose radius is
			// half of Settings.L.
			float rx = Settings.L / 2;
			float ry = Settings.L / 2;
			
			float a = 0;
			// The angle step is a full turn divided by the node count. With four nodes it is π/2,
			// giving (rx,0), (0,ry), (-rx,0) and (0,-ry). With no nodes the float division yields
			// infinity, but the loop never runs.
			float offset = (float) (Math.PI * 2) / Graph.Nodes.Count;
			for ( int i = 0; i < Graph.Nodes.Count; i++ )
			{
				IGraphNode node = Graph.Nodes[i];
				provider[node] = new PointF((float) (rx * Math.Cos(a)), (float) (ry * Math.Sin(a)));
				a += offset;
			}
			OnIterationCompleted(new AutoLayoutEventArgs(null));
			OnLayoutCompleted(new AutoLayoutEventArgs(null));
		}
		#endregion
	}
}
