using System;
using System.Collections.Generic;
using Microsoft.DirectX;

namespace MELMEREN.XSpace.Triangulation
{
    /// <summary>
    /// A simple polygon cut into triangles by ear clipping: <see cref="CutEar"/> repeatedly cuts
    /// off a convex corner whose triangle holds no other corner of the polygon.
    /// </summary>
    internal class PolygonShape
    {
        private readonly Vector2[] vertices;
        private readonly List<Vector2[]> triangles = new List<Vector2[]>();

        /// <summary>
        /// The polygon through the points (x0, y0, x1, y1, ...), in either direction.
        /// </summary>
        public PolygonShape(float[] points)
        {
            if (points == null) throw new ArgumentNullException("points");
            if (points.Length % 2 != 0 || points.Length < 6) throw new ArgumentException(null, "points");
            vertices = new Vector2[points.Length / 2];
            for (int i = 0; i < vertices.Length; i++)
                vertices[i] = new Vector2(points[2 * i], points[2 * i + 1]);
        }

        /// <summary>
        /// Number of triangles after <see cref="CutEar"/>.
        /// </summary>
        public int NumberOfPolygons
        {
            get { return triangles.Count; }
        }

        /// <summary>
        /// Corner <paramref name="vertex"/> (0 to 2) of triangle <paramref name="polygon"/>; the
        /// corners of each triangle turn the same way as the polygon's.
        /// </summary>
        public Vector2 this[int polygon, int vertex]
        {
            get { return triangles[polygon][vertex]; }
        }

        /// <summary>
        /// The direction the polygon's corners turn in (by the sign of its area).
        /// </summary>
        public PolygonDirection Direction
        {
            get
            {
                double area = SignedArea(vertices);
                return area > 0 ? PolygonDirection.Count_Clockwise : (area < 0 ? PolygonDirection.Clockwise : PolygonDirection.Unknown);
            }
        }

        /// <summary>
        /// Cuts the polygon into triangles.
        /// </summary>
        public void CutEar()
        {
            triangles.Clear();
            List<Vector2> rest = new List<Vector2>(vertices);
            double turn = Math.Sign(SignedArea(vertices));
            if (turn == 0) return;

            while (rest.Count > 3)
            {
                bool cut = false;
                for (int i = 0; i < rest.Count && !cut; i++)
                {
                    Vector2 a = rest[(i + rest.Count - 1) % rest.Count];
                    Vector2 b = rest[i];
                    Vector2 c = rest[(i + 1) % rest.Count];
                    if (GetVertexType(a, b, c, turn) != VertexType.ConvexPoint) continue;
                    bool empty = true;
                    foreach (Vector2 p in rest)
                    {
                        if (p == a || p == b || p == c) continue;
                        if (Inside(p, a, b, c, turn)) { empty = false; break; }
                    }
                    if (!empty) continue;
                    triangles.Add(new Vector2[] { a, b, c });
                    rest.RemoveAt(i);
                    cut = true;
                }
                // A polygon that crosses itself may have no ear left: the rest is cut as a fan.
                if (!cut) break;
            }
            for (int i = 1; i + 1 < rest.Count; i++)
                triangles.Add(new Vector2[] { rest[0], rest[i], rest[i + 1] });
        }

        private static double Cross(Vector2 a, Vector2 b, Vector2 c)
        {
            return (double)(b.X - a.X) * (c.Y - a.Y) - (double)(b.Y - a.Y) * (c.X - a.X);
        }

        private static VertexType GetVertexType(Vector2 a, Vector2 b, Vector2 c, double turn)
        {
            double cross = Cross(a, b, c) * turn;
            return cross > 0 ? VertexType.ConvexPoint : (cross < 0 ? VertexType.ConcavePoint : VertexType.ErrorPoint);
        }

        private static bool Inside(Vector2 p, Vector2 a, Vector2 b, Vector2 c, double turn)
        {
            return Cross(a, b, p) * turn >= 0 && Cross(b, c, p) * turn >= 0 && Cross(c, a, p) * turn >= 0;
        }

        private static double SignedArea(IList<Vector2> polygon)
        {
            double area = 0;
            for (int i = 0; i < polygon.Count; i++)
            {
                Vector2 p = polygon[i], q = polygon[(i + 1) % polygon.Count];
                area += (double)p.X * q.Y - (double)q.X * p.Y;
            }
            return area / 2;
        }
    }
}
