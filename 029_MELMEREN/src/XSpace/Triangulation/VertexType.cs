/*
 * Classifies a polygon vertex as convex or concave; zero is ErrorPoint.
 */
namespace MELMEREN.XSpace.Triangulation
{
    internal enum VertexType
    {
        ErrorPoint = 0,
        ConvexPoint,
        ConcavePoint
    }
}
