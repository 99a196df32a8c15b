/*
 * Extends Edge with a midpoint vertex and two new edges; all three stay null until assigned.
 */
namespace MELMEREN.XSpace.Algorithms
{
    internal class LoopEdge : Edge
    {
        public LoopVertex MidVertex = null;

        public LoopEdge NewEdgeAM = null; //创建的新边
        public LoopEdge NewEdgeBM = null;

        public LoopEdge()
        { }

        public LoopEdge(LoopVertex v1, LoopVertex v2)
            : base(v1, v2)
        { }
    }
}
