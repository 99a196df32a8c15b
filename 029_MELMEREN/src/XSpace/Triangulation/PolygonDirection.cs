/*
 * Winding direction of a polygon, with Unknown as the zero default.
 */
namespace MELMEREN.XSpace.Triangulation
{
    internal enum PolygonDirection
    {
        Unknown = 0,
        Clockwise,
        Count_Clockwise
    }
}
