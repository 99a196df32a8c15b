using System;
using System.ComponentModel;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A flat filled face: a polygon whose triangles fan out from its first point, or a strip of
	/// triangles (each three consecutive points, as a rectangle's corners a, b, d, c make two).
	/// </summary>
	public class XFaceSprite : XPrimitiveSprite
	{
		private readonly XMaterialMesh mesh;

		/// <summary>
		/// A face through <paramref name="vertices"/>, as a triangle strip when
		/// <paramref name="strip"/> is true and as a polygon otherwise.
		/// </summary>
		public XFaceSprite(bool strip, Vector3[] vertices, XMaterial material)
			: base(null, material)
		{
			mesh = new XMaterialMesh(CreateMesh(strip, vertices), material, 1);
		}

		public XFaceSprite(bool strip, Vector3[] vertices, Color color)
			: this(strip, vertices, GetSimpleMaterial(color, true))
		{
		}

		/// <summary>
		/// A polygon through <paramref name="vertices"/>.
		/// </summary>
		public XFaceSprite(Vector3[] vertices, Color color)
			: this(false, vertices, color)
		{
		}

		/// <summary>
		/// The face's mesh.
		/// </summary>
		public XMaterialMesh Mesh
		{
			get { return mesh; }
		}

		public override XMaterial Material
		{
			get { return mesh != null ? mesh.Material : base.Material; }
			set
			{
				base.Material = value;
				if (mesh != null)
					mesh.Material = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public override IXRenderablePrimitive Primitive
		{
			get { return mesh.Subsets.Length > 0 ? mesh.Subsets[0] : null; }
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override XAxisAlignedBox GetModelBoundingVolume()
		{
			return mesh.BoundingVolume;
		}

		/// <summary>
		/// Triangles of the face: (i, i+1, i+2) alternately turned for a strip, (0, i, i+1) for
		/// a polygon.
		/// </summary>
		internal static int[] GetTriangles(bool strip, int vertexCount)
		{
			if (vertexCount < 3) throw new ArgumentException(null, "vertices");
			int[] indices = new int[(vertexCount - 2) * 3];
			for (int i = 0, n = 0; i < vertexCount - 2; i++) {
				if (!strip) {
					indices[n++] = 0;
					indices[n++] = i + 1;
					indices[n++] = i + 2;
				} else if ((i & 1) == 0) {
					indices[n++] = i;
					indices[n++] = i + 1;
					indices[n++] = i + 2;
				} else {
					indices[n++] = i + 1;
					indices[n++] = i;
					indices[n++] = i + 2;
				}
			}
			return indices;
		}

		private static unsafe Mesh CreateMesh(bool strip, Vector3[] vertices)
		{
			if (vertices == null) throw new ArgumentNullException("vertices");
			int[] triangles = GetTriangles(strip, vertices.Length);

			// The face is flat: all its points share the normal of its first triangle.
			Vector3 normal = Vector3.Cross(vertices[triangles[1]] - vertices[triangles[0]], vertices[triangles[2]] - vertices[triangles[0]]);
			normal.Normalize();

			XScreen screen = XSpace.DefaultScreen;
			screen.CheckDevicePrepared();
			Mesh m = new Mesh(triangles.Length / 3, vertices.Length, screen.MeshCreationFlags,
				CustomVertex.PositionNormalTextured.Format, screen.Device);
			VertexBuffer buffer = m.VertexBuffer;
			GraphicsStream stream = buffer.Lock(0, 0, LockFlags.NoSystemLock);
			try {
				foreach (Vector3 v in vertices) {
					CustomVertex.PositionNormalTextured vertex = new CustomVertex.PositionNormalTextured();
					vertex.X = v.X;
					vertex.Y = v.Y;
					vertex.Z = v.Z;
					vertex.Nx = normal.X;
					vertex.Ny = normal.Y;
					vertex.Nz = normal.Z;
					GraphicsStreamUtility.Write(stream, &vertex);
				}
			} finally {
				buffer.Unlock();
			}
			IndexBuffer indexBuffer = m.IndexBuffer;
			GraphicsStream indexStream = indexBuffer.Lock(0, 0, LockFlags.NoSystemLock);
			try {
				foreach (int index in triangles)
					GraphicsStreamUtility.Write(indexStream, (ushort)index);
			} finally {
				indexBuffer.Unlock();
			}
			return m;
		}
	}
}
