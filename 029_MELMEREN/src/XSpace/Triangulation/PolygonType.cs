/*
 * Classifies a polygon as convex or concave, with Unknown as the zero default.
 */
namespace MELMEREN.XSpace.Triangulation
{
    internal enum PolygonType
    {
        Unknown = 0,
        Convex,
        Concave
    }
}
