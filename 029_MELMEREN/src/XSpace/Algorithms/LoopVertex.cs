using Microsoft.DirectX;

namespace MELMEREN.XSpace.Algorithms
{
    /// <summary>
    /// A vertex of a mesh being subdivided by Loop's scheme.
    /// </summary>
    internal class LoopVertex
    {
        public Vector3 Position;

        public LoopVertex()
        { }

        public LoopVertex(Vector3 position)
        {
            Position = position;
        }
    }
}
