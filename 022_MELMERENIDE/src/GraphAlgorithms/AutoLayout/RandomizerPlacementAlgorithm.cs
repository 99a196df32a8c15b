/*
 * Gives every node a random position centred on the origin and writes it through the placement
 * provider. It then raises one iteration-completed and one layout-completed event, so a single
 * call is the whole layout. The span comes from Settings.L, and the constructor only checks that
 * the graph and its node list exist.
 */
using System;
using System.Drawing;

namespace MELMEREN.IDE.GraphAlgorithms.AutoLayout
{
    /// <summary>
    /// Randomizes the node placement. Used for example to setup a random graph before launching a 
    /// force based placement algorithm to evaluate the goodness of the algorithm
    /// </summary>
    public class RandomizerPlacementAlgorithm : AbstractAutoLayoutAlgorithm
    {
        public RandomizerPlacementAlgorithm(IGraph graph)
            : base(graph)
        {
            if (graph == null) throw new ArgumentNullException("graph");
            if (graph.Nodes == null) throw new ArgumentNullException("graph.Nodes");
        }

        public override void CalculatePlacement(IGraphNodePlacementProvider provider)
        {
            if (provider == null) throw new ArgumentNullException("provider");

            PointF min = new Point(0, 0);
            PointF max = new Point(0, 0);

            float height = Settings.L;
            float width = Settings.L;

            foreach (IGraphNode node in Graph.Nodes)
            {
                if (node.Position.X < min.X)
                    min.X = node.Position.X;
                if (node.Position.Y < min.Y)
                    min.Y = node.Position.Y;
                if (node.Position.X > max.X)
                    max.X = node.Position.X;
                if (node.Position.Y > max.Y)
                    max.Y = node.Position.Y;
            }

            // Halving is done before scaling, so each coordinate is (r - 0.5) * L/2 with r in
            // [0,1). That gives the range [-L/4, L/4). Example: L = 100 places nodes within [-25,
            // 25) on both axes.
            width /= 2;
            height /= 2;

            // A new generator is made per call. Two calls made close together may therefore not
            // differ.
            Random rand = new Random();

            for (int i = 0; i < Graph.Nodes.Count; i++)
            {
                IGraphNode node = Graph.Nodes[i];
                provider[node] = new PointF((float)(rand.NextDouble() - .5d) * width, (float)(rand.NextDouble() - .5d) * height);
            }

            // Both events carry null arguments, and no intermediate iterations are reported.
            OnIterationCompleted(new AutoLayoutEventArgs(null));
            OnLayoutCompleted(new AutoLayoutEventArgs(null));
        }
    }
}
