namespace MELMEREN.XSpace
{
    using System;
    using Microsoft.DirectX;

    /// <summary>
    /// Represents an object that is able to test for collision between a pair of convex faces.
    /// </summary>
    /// <remarks>
    /// The implementation of the <see cref="XFaceCollisionSolver"/> class is based on an original article
    /// in the December 1997 issue of Game Developer Magazine by Thomas Larsson, <citeref name="GDM_Collision"/> which
    /// described a collision detection algorithm in the separating axis paradigm based on the face normal and the
    /// normals of all its edges.
    /// </remarks>
    public class XFaceCollisionSolver
    {
        /// <summary>
        /// Determines whether a pair of convex faces defined by triples of vertices are in collision.
        /// </summary>
        /// <param name="face1Vertices">
        /// Array of three vertices defining the first face.
        /// </param>
        /// <param name="face2Vertices">
        /// Array of three vertices defining the second face.
        /// </param>
        /// <returns>
        /// <code>true</code> if <code>face1Vertices</code> and <code>face2Vertices</code> are in collision.
        /// <para>--or--</para>
        /// <code>false</code> if <code>face1Vertices</code> and <code>face2Vertices</code> are not in collision.
        /// </returns>
        [CLSCompliant(false)]
        public unsafe bool TestCollision(Vector3* face1Vertices, Vector3* face2Vertices)
        {
            /* get the edges of the first face and the normal of the first face */
            Vector3* face1Edges = stackalloc Vector3[3];
            // Edges run 0→1, 1→2, 2→0 for both faces; the edge cross products below are computed
            // from these.
            Vector3* face2Edges = stackalloc Vector3[3];
            *face1Edges = face1Vertices[1] - *face1Vertices;
            face1Edges[1] = face1Vertices[2] - face1Vertices[1];
            face1Edges[2] = *face1Vertices - face1Vertices[2];
            // Normal from edge0 × edge1; its sign depends on the winding, but only the projection
            // interval is compared, so either sign works.
            Vector3 face1Normal = Vector3.Normalize(Vector3.Cross(*face1Edges, face1Edges[1]));

            /* project the first face's normal onto the second face */
            float face1DotNormal = Vector3.Dot(face1Normal, *face1Vertices);
            float face2Min, face2Max;
            // Separating axis 1: if the plane of face 1 lies outside the range of face 2 along the
            // face 1 normal, face 2 is entirely on one side and the faces cannot touch.
            ProjectFace(face2Vertices, face1Normal, out face2Min, out face2Max);

            /* check that the first face's normal contains the plane */
            if (face1DotNormal < face2Min || face1DotNormal > face2Max)
            {
                return false;
            }

            /* get the edges of the second face and the normal of the second face */
            *face2Edges = face2Vertices[1] - *face2Vertices;
            face2Edges[1] = face2Vertices[2] - face2Vertices[1];
            face2Edges[2] = *face2Vertices - face2Vertices[2];
            Vector3 face2Normal = Vector3.Normalize(Vector3.Cross(*face2Edges, face2Edges[1]));

            /* degenerate check */
            Vector3 edgesCross;
            float face1Min, face1Max;
            edgesCross = Vector3.Cross(face1Normal, face2Normal);
            // The threshold is the float machine epsilon. A cross product near zero means the
            // normals are parallel, so the faces are coplanar or lie in parallel planes and the
            // edge-edge axes are useless.
            if (Vector3.Dot(edgesCross, edgesCross) >= 1.1920929e-07f)
            {
                /* project the second face's normal onto the first face */
                float face2DotNormal = Vector3.Dot(face2Normal, *face2Vertices);
                // Separating axis 2: the same plane test with the roles of the faces swapped.
                ProjectFace(face1Vertices, face2Normal, out face1Min, out face1Max);

                /* check that the second face's normal contains the plane */
                if (face2DotNormal < face1Min || face2DotNormal > face1Max)
                {
                    return false;
                }

                /* check cross products of all edges from both triangles */
                for (int i1 = 0; i1 < 3; i1++)
                {
                    for (int i2 = 0; i2 < 3; i2++)
                    {
                        // The other nine axes: every edge of one face crossed with every edge of
                        // the other. The loop indices run over all 9 pairs, so their order does
                        // not matter.
                        Vector3 axis = Vector3.Normalize(Vector3.Cross(face1Edges[i2], face2Edges[i1]));
                        ProjectFace(face1Vertices, axis, out face1Min, out face1Max);
                        ProjectFace(face2Vertices, axis, out face2Min, out face2Max);

                        // Projections that do not overlap on any one axis prove there is no
                        // contact; touching endpoints still count as a collision.
                        if (face1Max < face2Min || face2Max < face1Min)
                        {
                            return false;
                        }
                    }
                }
            }
            else
            {
                /* check normal of the first triangle and its edges */
                for(int i1 = 0; i1 < 3; i1++)
                {
                    // For coplanar faces the axes lie in the plane, each one at right angles to an
                    // edge of face 1, so this is a 2D separating test.
                    Vector3 axis = Vector3.Normalize(Vector3.Cross(face1Normal, face1Edges[i1]));
                    ProjectFace(face1Vertices, axis, out face1Min, out face1Max);
                    ProjectFace(face2Vertices, axis, out face2Min, out face2Max);

                    if (face1Max < face2Min || face2Max < face1Min)
                    {
                        return false;
                    }
                }

                /* check normal of the second triangle and its edges */
                for (int i1 = 0; i1 < 3; i1++)
                {
                    // The same in-plane edge axes, now taken from face 2, complete the 2D test.
                    Vector3 axis = Vector3.Normalize(Vector3.Cross(face2Normal, face2Edges[i1]));
                    ProjectFace(face1Vertices, axis, out face1Min, out face1Max);
                    ProjectFace(face2Vertices, axis, out face2Min, out face2Max);

                    if (face1Max < face2Min || face2Max < face1Min)
                    {
                        return false;
                    }
                }
            }

            // No separating axis was found, so the faces overlap or touch.
            return true;
        }

        /// <summary>
        /// Determines whether a pair of convex faces contained in different meshes are in collision.
        /// </summary>
        /// <param name="faces1">
        /// A type implementing the <see cref="IXFaceArray"/> that allows access to the faces in the first mesh.
        /// </param>
        /// <param name="face1Index">
        /// The index of the face in the first mesh that defines the first face.
        /// </param>
        /// <param name="faces2">
        /// A type implementing the <see cref="IXFaceArray"/> that allows access to the faces in the second mesh.
        /// </param>
        /// <param name="face2Index">
        /// The index of the face in the second mesh that defines the second face.
        /// </param>
        /// <param name="transform">
        /// The model transformation to apply to the second face's vertices.
        /// </param>
        /// <returns>
        /// <code>true</code> if the specified faces are in collision.
        /// <para>--or--</para>
        /// <code>false</code> if the specified faces are not in collision.
        /// </returns>
        public unsafe bool TestCollision(IXFaceArray faces1, int face1Index, IXFaceArray faces2, int face2Index, ref Matrix transform)
        {
            // Only the second face is transformed, into the model space of the first face, before
            // testing.
            Vector3* faceVertices1 = stackalloc Vector3[3];

            for (int i = 0; i < 3; i++)
            {
                faceVertices1[i] = faces1[face1Index, i];
            }

            Vector3* faceVertices2 = stackalloc Vector3[3];

            for (int i = 0; i < 3; i++)
            {
                faceVertices2[i] = Vector3.TransformCoordinate(faces2[face2Index, i], transform);
            }

            return TestCollision(faceVertices1, faceVertices2);
        }

        /// <summary>
        /// Determines whether a pair of convex faces defined by triples of vertices are in collision.
        /// </summary>
        /// <param name="vertices1">
        /// Array of vertices containing the first face.
        /// </param>
        /// <param name="face1Index">
        /// Index into <code>vertices1</code> of the beginning of the triple defining the first face.
        /// </param>
        /// <param name="vertices2">
        /// Array of vertices containing the second face.
        /// </param>
        /// <param name="face2Index">
        /// Index into <code>vertices2</code> of the beginning of the triple defining the second face.
        /// </param>
        /// <returns>
        /// <code>true</code> if the specified faces are in collision.
        /// <para>--or--</para>
        /// <code>false</code> if the specified faces are not in collision.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// <para>
        /// <code>vertices1</code> is a null reference or does not contain at least 3 vertices starting from index
        /// <code>face1Index</code>.
        /// </para>
        /// <para>- or -</para>
        /// <para>
        /// <code>vertices2</code> is a null reference or does not contain at least 3 vertices starting from index
        /// <code>face2Index</code>.
        /// </para>
        /// </exception>
        public unsafe bool TestCollision(Vector3[] vertices1, int face1Index, Vector3[] vertices2, int face2Index)
        {
            // The check face1Index + 3 > Length makes sure a whole triangle starts at the index; a
            // negative index is left to the array access in the fixed statement.
            if (vertices1 == null || face1Index + 3 > vertices1.Length)
            {
                throw new System.ArgumentException("at least 3 vertices must be specified", "vertices1");
            }

            if (vertices2 == null || face2Index + 3 > vertices2.Length)
            {
                throw new System.ArgumentException("at least 3 vertices must be specified", "vertices2");
            }

            // The arrays are pinned so the pointer overload can read three consecutive vertices
            // without the garbage collector moving them.
            fixed (Vector3* v1 = &vertices1[face1Index])
            {
                fixed (Vector3* v2 = &vertices2[face2Index])
                {
                    return TestCollision(v1, v2);
                }
            }
        }

        /// <summary>
        /// Determines whether a pair of convex faces defined by triples of vertices are in collision.
        /// </summary>
        /// <param name="vertices1">
        /// Array of vertices containing the first face.
        /// </param>
        /// <param name="face1Index">
        /// Index into <code>vertices1</code> of the beginning of the triple defining the first face.
        /// </param>
        /// <param name="vertices2">
        /// Array of vertices containing the second face.
        /// </param>
        /// <param name="face2Index">
        /// Index into <code>vertices2</code> of the beginning of the triple defining the second face.
        /// </param>
        /// <param name="transform">
        /// The model transformation to apply to the second face's vertices.
        /// </param>
        /// <returns>
        /// <code>true</code> if the specified faces are in collision.
        /// <para>--or--</para>
        /// <code>false</code> if the specified faces are not in collision.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// <para>
        /// <code>vertices1</code> is a null reference or does not contain at least 3 vertices starting from index
        /// <code>face1Index</code>.
        /// </para>
        /// <para>- or -</para>
        /// <para>
        /// <code>vertices2</code> is a null reference or does not contain at least 3 vertices starting from index
        /// <code>face2Index</code>.
        /// </para>
        /// </exception>
        public unsafe bool TestCollision(Vector3[] vertices1, int face1Index, Vector3[] vertices2, int face2Index, ref Matrix transform)
        {
            if (vertices1 == null || face1Index + 3 > vertices1.Length)
            {
                throw new System.ArgumentException("at least 3 vertices must be specified", "vertices1");
            }

            if (vertices2 == null || face2Index + 3 > vertices2.Length)
            {
                throw new System.ArgumentException("at least 3 vertices must be specified", "vertices2");
            }

            fixed (Vector3* v1 = &vertices1[face1Index])
            {
                fixed (Vector3* v2 = &vertices2[face2Index])
                {
                    Vector3* transformedVertices = stackalloc Vector3[3];

                    for (int i = 0; i < 3; i++)
                    {
                        // Transformed copies go to the stack so the caller's array is left
                        // unchanged.
                        transformedVertices[i] = Vector3.TransformCoordinate(v2[i], transform);
                    }

                    return TestCollision(v1, transformedVertices);
                }
            }
        }

        /// <summary>
        /// Determines whether a pair of convex faces defined by triples of vertices are in collision.
        /// </summary>
        /// <param name="vertices1">
        /// Array of vertices defining the first face.
        /// </param>
        /// <param name="vertices2">
        /// Array of vertices defining the second face.
        /// </param>
        /// <returns>
        /// <code>true</code> if the specified faces are in collision.
        /// <para>--or--</para>
        /// <code>false</code> if the specified faces are not in collision.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// <para>
        /// <code>vertices1</code> is a null reference or does not contain at least 3 vertices.
        /// </para>
        /// <para>- or -</para>
        /// <para>
        /// <code>vertices2</code> is a null reference or does not contain at least 3 vertices.
        /// </para>
        /// </exception>
        public bool TestCollision(Vector3[] vertices1, Vector3[] vertices2)
        {
            return TestCollision(vertices1, 0, vertices2, 0);
        }

        /// <summary>
        /// Determines whether a pair of convex faces defined by triples of vertices are in collision.
        /// </summary>
        /// <param name="vertices1">
        /// Array of vertices defining the first face.
        /// </param>
        /// <param name="vertices2">
        /// Array of vertices defining the second face.
        /// </param>
        /// <param name="transform">
        /// The model transformation to apply to the second face's vertices.
        /// </param>
        /// <returns>
        /// <code>true</code> if the specified faces are in collision.
        /// <para>--or--</para>
        /// <code>false</code> if the specified faces are not in collision.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// <para>
        /// <code>vertices1</code> is a null reference or does not contain at least 3 vertices.
        /// </para>
        /// <para>- or -</para>
        /// <para>
        /// <code>vertices2</code> is a null reference or does not contain at least 3 vertices.
        /// </para>
        /// </exception>
        public bool TestCollision(Vector3[] vertices1, Vector3[] vertices2, Matrix transform)
        {
            return TestCollision(vertices1, 0, vertices2, 0, ref transform);
        }

        /// <summary>
        /// Called by <see cref="TestCollision"/> to project a face onto a given axis.
        /// </summary>
        /// <param name="faceVertices">
        /// Array of three vertices defining the face.
        /// </param>
        /// <param name="axis">
        /// The axis onto which the face is projected.
        /// </param>
        /// <param name="min">
        /// The minimum projected value of the face.
        /// </param>
        /// <param name="max">
        /// The maximum projected value of the face.
        /// </param>
        private unsafe void ProjectFace(Vector3* faceVertices, Vector3 axis, out float min, out float max)
        {
            float d0 = Vector3.Dot(axis, *faceVertices);
            float d1 = Vector3.Dot(axis, faceVertices[1]);
            float d2 = Vector3.Dot(axis, faceVertices[2]);

            // One comparison per new value is enough: a value below min can never also raise max,
            // because max starts equal to min at d0.
            max = min = d0;
            if (d1 < min)
            {
                min = d1;
            }
            else if (d1 > max)
            {
                max = d1;
            }

            if(d2 < min)
            {
                min = d2;
            }
            else if (d2 > max)
            {
                max = d2;
            }
        }

    }
}
