using System;
using System.Collections;
using System.Drawing;


namespace MELMEREN.IDE.GraphAlgorithms.AutoLayout
{
	/// <summary>
	/// Summary description for RelaxerPlacementAlgorithm.
	/// </summary>
	public class RelaxerPlacementAlgorithm : ForceBasedPlacementAlgorithm
	{
		#region Constructors and Destructor
		public RelaxerPlacementAlgorithm(IGraph graph)
			: base(graph)
		{
			if (graph == null)
			{
				throw new ArgumentNullException("graph");
			}
			if (graph.Nodes == null)
			{
				throw new ArgumentNullException("graph.Nodes");
			}
		}
		#endregion

		/// <summary>
		/// Each iteration measures edge lengths, pulls edge ends together, pushes near nodes apart,
		/// then moves every node by a clamped step.
		/// </summary>
		public override void CalculatePlacement(IGraphNodePlacementProvider provider)
		{
			if (provider == null)
			{
				throw new ArgumentNullException("provider");
			}
			for (int q = 0; q < Settings.IterationCount; q++)
			{
				float k = Settings.K;

				foreach (DictionaryEntry de in edgeTable)
				{
					ForceBasedPlacementAlgorithm.EdgeInfo ei = (ForceBasedPlacementAlgorithm.EdgeInfo)de.Value;
					// Every edge's rest length is set to k before any force is applied, so each
					// edge pulls or pushes its ends towards that length this iteration.
					ei.SavedLength = k;
				}
				foreach (DictionaryEntry de in edgeTable)
				{
					ForceBasedPlacementAlgorithm.EdgeInfo ei = (ForceBasedPlacementAlgorithm.EdgeInfo)de.Value;
					ForceBasedPlacementAlgorithm.NodeInfo start = ei.Start;
					ForceBasedPlacementAlgorithm.NodeInfo end = ei.End;
					if (start != end)
					{
						float d = start.CalcDistance(end);
						// A zero distance is replaced to avoid division by zero.
						if (d == 0)
						{
							d = DefaultMinDistance;
						}
						// An edge longer than SavedLength gets a negative f that pulls its ends
						// together, a shorter one pushes them apart; e.g. 30 and 20 give 10/60,
						// about 0.17.
						float f = (ei.SavedLength - d) / (3 * d);
						end.ApplyForce(start, f);
						start.ApplyForce(end, f);
					}
				}
				foreach (ForceBasedPlacementAlgorithm.NodeInfo left in NodeInfos)
				{
					PointF saved = left.Displacement;
					left.Displacement = new PointF(0, 0);
					foreach (ForceBasedPlacementAlgorithm.NodeInfo right in NodeInfos)
					{
						float d = right.CalcDistance(left);
						// Only nodes within 3k repel; with k 10 a node 31 units away has no
						// effect.
						if (d <= 3 * k)
						{
							if (d == 0)
							{
								d = DefaultMinDistance;
							}
							left.ApplyForce(right, 1 / d);
						}
					}

					float m = left.DeltaForce();
					if (m > 0)
					{
						// Repulsion is rescaled so its total has magnitude 2 whatever the node
						// count, e.g. m 8 becomes a factor of 0.25.
						left.Displacement.X *= (2 / m);
						left.Displacement.Y *= (2 / m);
					}
					
					
					//Put the original displacement back, because we used it to
					//calculate how much forces were applied.
					left.Displacement.X += saved.X;
					left.Displacement.Y += saved.Y;
				}
				foreach (ForceBasedPlacementAlgorithm.NodeInfo n in NodeInfos)
				{
					// Each step is clamped to 5 units per axis so one iteration cannot fling a
					// node far away.
					n.Position.X += (float) Math.Max(-5, Math.Min(5, n.Displacement.X));
					n.Position.Y += (float) Math.Max(-5, Math.Min(5, n.Displacement.Y));
					provider[n.Node] = n.Position;
					//Dampen the displacement so we dont start bouncing around.
					n.Displacement.X *= 0.5f;
					n.Displacement.Y *= 0.5f;
				}
				OnIterationCompleted(new AutoLayoutEventArgs(null));
			}
			OnLayoutCompleted(new AutoLayoutEventArgs(null));
		}
	}
}
