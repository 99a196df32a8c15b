using System;
using System.Collections.Generic;
using Microsoft.DirectX;

namespace MELMEREN.XSpace.QuickHull
{
    /// <summary>
    /// Convex hull of a point set in 3D. <see cref="Build"/> starts from the tetrahedron of four
    /// extreme points and adds each point lying outside the hull so far: the faces it sees are
    /// removed and the hole is closed by faces from their horizon edges to the point.
    /// <see cref="Triangulate"/> then lists the hull's triangles for <see cref="GetTriangleFaces"/>.
    /// </summary>
    class QuickHull3
    {
        private IXVertexArray points;
        private readonly FaceList faces = new FaceList();
        private double tolerance;
        private int[] triangles;

        public int FaceCount
        {
            get { return triangles != null ? triangles.Length / 3 : faces.Count; }
        }

        /// <summary>
        /// Builds the hull of <paramref name="vertices"/>.
        /// </summary>
        /// <exception cref="ArgumentException">Fewer than four points, or all of them in one plane.</exception>
        public void Build(IXVertexArray vertices)
        {
            if (vertices == null) throw new ArgumentNullException("vertices");
            points = vertices;
            faces.Clear();
            triangles = null;
            int n = vertices.Count;
            if (n < 4) throw new ArgumentException(null, "vertices");

            // Tolerance relative to the size of the point set.
            float extent = 0;
            for (int i = 0; i < n; i++) {
                Vector3 p = vertices[i];
                extent = Math.Max(extent, Math.Max(Math.Abs(p.X), Math.Max(Math.Abs(p.Y), Math.Abs(p.Z))));
            }
            tolerance = Math.Max(extent, 1f) * 1e-5;

            // Initial tetrahedron: the point of least X, the point farthest from it, the point
            // farthest from their line and the point farthest from the plane of the three.
            int i0 = 0;
            for (int i = 1; i < n; i++)
                if (vertices[i].X < vertices[i0].X) i0 = i;
            int i1 = Farthest(n, delegate(Vector3 p) { return (p - points[i0]).Length(); });
            Vector3 dir = points[i1] - points[i0];
            if (dir.Length() <= tolerance) throw new ArgumentException(null, "vertices");
            int i2 = Farthest(n, delegate(Vector3 p) { return Vector3.Cross(p - points[i0], dir).Length() / dir.Length(); });
            Vector3 normal = Vector3.Cross(dir, points[i2] - points[i0]);
            if (normal.Length() <= tolerance * dir.Length()) throw new ArgumentException(null, "vertices");
            normal.Normalize();
            int i3 = Farthest(n, delegate(Vector3 p) { return Math.Abs(Vector3.Dot(p - points[i0], normal)); });
            if (Math.Abs(Vector3.Dot(points[i3] - points[i0], normal)) <= tolerance) throw new ArgumentException(null, "vertices");

            Vector3 inside = (points[i0] + points[i1] + points[i2] + points[i3]) * 0.25f;
            AddFace(i0, i1, i2, inside);
            AddFace(i0, i1, i3, inside);
            AddFace(i0, i2, i3, inside);
            AddFace(i1, i2, i3, inside);

            for (int i = 0; i < n; i++) {
                if (i == i0 || i == i1 || i == i2 || i == i3) continue;
                AddPoint(i, inside);
            }
        }

        /// <summary>
        /// Lists the hull's triangles, three vertex indices each.
        /// </summary>
        public void Triangulate()
        {
            if (points == null) throw new InvalidOperationException();
            List<int> list = new List<int>(faces.Count * 3);
            for (Face f = faces.First; f != null; f = (Face)f.Next) {
                list.Add(f.A);
                list.Add(f.B);
                list.Add(f.C);
            }
            triangles = list.ToArray();
        }

        /// <summary>
        /// The triangles of the hull with their centroids and areas, and the hull's whole area.
        /// </summary>
        public void GetTriangleFaces(out int[] faceIndices, out Vector3[] faceCentroids, out double[] faceAreas, out double hullArea)
        {
            if (triangles == null) throw new InvalidOperationException();
            int count = triangles.Length / 3;
            faceIndices = (int[])triangles.Clone();
            faceCentroids = new Vector3[count];
            faceAreas = new double[count];
            hullArea = 0;
            for (int i = 0; i < count; i++) {
                Vector3 a = points[triangles[3 * i]];
                Vector3 b = points[triangles[3 * i + 1]];
                Vector3 c = points[triangles[3 * i + 2]];
                faceCentroids[i] = (a + b + c) * (1f / 3f);
                faceAreas[i] = 0.5 * Vector3.Cross(b - a, c - a).Length();
                hullArea += faceAreas[i];
            }
        }

        private delegate float Measure(Vector3 p);

        private int Farthest(int n, Measure measure)
        {
            int best = 0;
            float bestValue = float.MinValue;
            for (int i = 0; i < n; i++) {
                float value = measure(points[i]);
                if (value > bestValue) {
                    bestValue = value;
                    best = i;
                }
            }
            return best;
        }

        /// <summary>
        /// Adds the triangle a, b, c turned so that its normal points away from
        /// <paramref name="inside"/>.
        /// </summary>
        private void AddFace(int a, int b, int c, Vector3 inside)
        {
            Face f = new Face(a, b, c, points[a], points[b], points[c]);
            if (f.Distance(inside) > 0)
                f = new Face(a, c, b, points[a], points[c], points[b]);
            faces.Add(f);
        }

        private void AddPoint(int index, Vector3 inside)
        {
            Vector3 p = points[index];
            List<Face> visible = new List<Face>();
            for (Face f = faces.First; f != null; f = (Face)f.Next)
                if (f.Distance(p) > tolerance)
                    visible.Add(f);
            if (visible.Count == 0) return;

            // Directed edges of the visible faces; an edge whose reverse is not among them
            // lies on the horizon.
            Dictionary<long, bool> edges = new Dictionary<long, bool>();
            foreach (Face f in visible)
                for (int k = 0; k < 3; k++)
                    edges[EdgeKey(f[k], f[(k + 1) % 3])] = true;
            foreach (Face f in visible)
                faces.Remove(f);
            foreach (Face f in visible) {
                for (int k = 0; k < 3; k++) {
                    int a = f[k], b = f[(k + 1) % 3];
                    if (!edges.ContainsKey(EdgeKey(b, a)))
                        AddFace(a, b, index, inside);
                }
            }
        }

        private static long EdgeKey(int a, int b)
        {
            return ((long)a << 32) | (uint)b;
        }
    }
}
