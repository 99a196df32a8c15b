using Microsoft.DirectX;

namespace MELMEREN.XSpace.QuickHull
{
    /// <summary>
    /// A triangle of the hull: three vertex indices in counter-clockwise order seen from
    /// outside, and the plane they lie in with its normal pointing out.
    /// </summary>
    class Face : ILinkedListNode
    {
        public readonly int A;
        public readonly int B;
        public readonly int C;
        public Vector3 Normal;
        public double Offset;

        private ILinkedListNode next;
        private ILinkedListNode prev;

        public Face(int a, int b, int c, Vector3 pa, Vector3 pb, Vector3 pc)
        {
            A = a;
            B = b;
            C = c;
            Normal = Vector3.Cross(pb - pa, pc - pa);
            Normal.Normalize();
            Offset = Vector3.Dot(Normal, pa);
        }

        /// <summary>
        /// Signed distance of <paramref name="p"/> from the face's plane; positive outside.
        /// </summary>
        public double Distance(Vector3 p)
        {
            return Vector3.Dot(Normal, p) - Offset;
        }

        /// <summary>
        /// Vertex index <paramref name="i"/> (0 to 2) of the triangle.
        /// </summary>
        public int this[int i]
        {
            get { return i == 0 ? A : (i == 1 ? B : C); }
        }

        public ILinkedListNode Next
        {
            get { return next; }
            set { next = value; }
        }

        public ILinkedListNode Prev
        {
            get { return prev; }
            set { prev = value; }
        }
    }
}
