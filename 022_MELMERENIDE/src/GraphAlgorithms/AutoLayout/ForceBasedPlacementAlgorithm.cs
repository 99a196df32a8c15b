/*
 * Sets up the shared state for force-based layouts. The constructor wraps every graph node in a
 * NodeInfo, which holds a working position and an accumulated displacement. It also gathers every
 * edge into a table keyed by the edge, with the NodeInfos at its two ends linked in. NodeInfo
 * turns forces into displacement (ApplyForce), applies displacement to position (InteractForce)
 * and measures distances. Dispose releases both collections.
 */
using System;
using System.Collections;
using System.Drawing;

namespace MELMEREN.IDE.GraphAlgorithms.AutoLayout
{
    public abstract class ForceBasedPlacementAlgorithm : AbstractAutoLayoutAlgorithm
    {

        protected const float MinimalDistance = 0.00001F;
        protected const float DefaultMinDistance = 0.0001F;
        protected const float MinimalForce = 0.00001F;



        public ForceBasedPlacementAlgorithm(IGraph graph)
            : base(graph)
        {
            if (graph == null) throw new ArgumentNullException("graph");
            if (graph.Nodes == null) throw new ArgumentNullException("graph.Nodes");

            // The array is sized to the node count and filled in the order graph.Nodes enumerates,
            // so NodeInfos[i] matches the i-th enumerated node.
            NodeInfos = new NodeInfo[graph.Nodes.Count];
            int nodeinfopos = 0;
            edgeTable = new Hashtable();

            foreach (IGraphNode node in graph.Nodes)
            {
                NodeInfo nodeinfo = NodeInfos[nodeinfopos++] = new NodeInfo(node);
                foreach (IGraphEdge edge in node.Edges)
                {
                    // The check runs before any EdgeInfo is created, so an edge with a missing end
                    // never enters the table.
                    if (edge.End == null || edge.Start == null)
                    {
                        throw new ArgumentNullException("Edge start or end nodes cannot be null.");
                    }

                    // An edge listed by several nodes reuses the EdgeInfo from its first visit.
                    // Each visit fills in only the end that matches the current node.
                    EdgeInfo edgeinfo = (EdgeInfo)edgeTable[edge];

                    if (edgeinfo == null)
                        edgeTable.Add(edge, edgeinfo = new EdgeInfo(edge));

                    // If an end node of an edge is not in graph.Nodes, that side of the EdgeInfo
                    // stays null.
                    edgeinfo.InternalUpdateEdgeStartEnd(nodeinfo);
                }
            }
        }


        /// <summary>
        /// An enumerator that yields nothing: MoveNext always returns false, so Current is never
        /// read during a normal enumeration.
        /// </summary>
        protected class PositionEnumerator : IAutoLayoutPositionEnumerator
        {
            #region IAutoLayoutPositionEnumerator Members


            public void Reset()
            {
                // nothing to do
            }

            public object Current
            {
                // will never be reached
                get { return null; }
            }

            public bool MoveNext()
            {
                // we are finished, after one time (after resetting)
                return false;
            }

            #endregion
        }



        /// <summary>
        /// Links a graph edge to the NodeInfos of its endpoints once both have been visited in the
        /// constructor.
        /// </summary>
        protected class EdgeInfo
        {
            public readonly IGraphEdge Edge;
            public NodeInfo Start = null;
            public NodeInfo End = null;
            public float SavedLength;


            /// <summary>
            /// The two checks are independent, so for a self-loop (Start == End) one call fills
            /// both sides.
            /// </summary>
            public void InternalUpdateEdgeStartEnd(NodeInfo node)
            {
                if (node.Node == Edge.Start)
                    Start = node;
                if (node.Node == Edge.End)
                    End = node;
            }

            public EdgeInfo(IGraphEdge edge)
            {
                Edge = edge;
            }
        }


        protected class NodeInfo
        {
            public readonly IGraphNode Node;
            /// <summary>
            /// One static generator is shared by all NodeInfo instances and is used only for the
            /// tie-breaking jitter.
            /// </summary>
            private static Random rand = new Random();

            public PointF Displacement;
            public PointF Position;

            /// <summary>
            /// Adds (this - to) * force to Displacement. A positive force pushes away from `to`, a
            /// negative one pulls toward it. Example: this at (0,0), to at (2,0), force 0.5 gives
            /// Displacement.X -= 1, which is away from `to`.
            /// </summary>
            public void ApplyForce(NodeInfo to, float force)
            {

                // When a coordinate is equal, this node's Position itself (not Displacement) is
                // nudged by up to 2 * DefaultMinDistance, so coincident nodes get a direction to
                // separate along.
                if (Position.X == to.Position.X)
                    Position.X += DefaultMinDistance * (float)rand.NextDouble() * 2;
                if (Position.Y == to.Position.Y)
                    Position.Y += DefaultMinDistance * (float)rand.NextDouble() * 2;

                Displacement.Y += ((Position.Y - to.Position.Y) * force);
                Displacement.X += ((Position.X - to.Position.X) * force);
            }

            public void InteractForce(float force)
            {
                // Moves the node by its displacement scaled by a step factor. Displacement is not
                // cleared here.
                Position.X += Displacement.X * force;
                Position.Y += Displacement.Y * force;
            }

            /// <summary>
            /// Length of the accumulated displacement, e.g. (3,4) gives 5.
            /// </summary>
            public float DeltaForce()
            {
                return (float)Math.Sqrt((double)(Displacement.X * Displacement.X + Displacement.Y * Displacement.Y));
            }

            public float CalcDistance(NodeInfo to)
            {
                return (float)Math.Sqrt((double)((Position.X - to.Position.X) * (Position.X - to.Position.X)
                    + (Position.Y - to.Position.Y) * (Position.Y - to.Position.Y)));
            }


            /// <summary>
            /// Distance the two nodes would have if each moved by its full current displacement,
            /// e.g. positions 10 apart on X with displacements +1 and -1 give 12.
            /// </summary>
            public float CalcCurrentDistance(NodeInfo to)
            {
                float dx = Position.X - to.Position.X + Displacement.X - to.Displacement.X;
                float dy = Position.Y - to.Position.Y + Displacement.Y - to.Displacement.Y;

                return (float)Math.Sqrt((double)(dx * dx + dy * dy));
            }


            public NodeInfo(IGraphNode node)
            {
                this.Node = node;
                // The working position starts at the node's current position, with no displacement
                // yet.
                this.Position = node.Position;
                Displacement = PointF.Empty;
            }
        }

        protected NodeInfo[] NodeInfos;
        protected Hashtable edgeTable;

        /// <summary>
        /// Empties the edge table before dropping both references, then defers to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (NodeInfos != null)
            {
                NodeInfos = null;
            }

            if (edgeTable != null)
            {
                edgeTable.Clear();
                edgeTable = null;
            }

            base.Dispose(disposing);
        }



    }
}
