namespace MELMEREN.XSpace.Algorithms
{
    /// <summary>
    /// An edge of a mesh being subdivided, between its end vertices A and B.
    /// </summary>
    internal class Edge
    {
        public LoopVertex A = null;
        public LoopVertex B = null;

        public Edge()
        { }

        public Edge(LoopVertex a, LoopVertex b)
        {
            A = a;
            B = b;
        }
    }
}
