/*
 * Builds Direct3D meshes by revolving a 2D profile around the Y axis: each Vector2 gives a radius
 * (X) and a height (Y), and CreateMesh sweeps the profile through an angle in a set number of
 * slices. It writes positions, texture coordinates and triangle indices into the locked mesh
 * buffers, then computes normals. The hemisphere, sphere, cylinder and torus helpers only build
 * profile arrays and hand them to CreateMesh. The mesh classes wrap those results in XMaterialMesh
 * with a material and a default texture-mapping algorithm, while the teapot takes its geometry
 * from the library's built-in teapot. Every mesh is created on XSpace.DefaultScreen's device.
 */
using System;
using System.Threading;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.ComponentModel;
using System.ComponentModel.Design;
using MELMEREN.Toolkit;

namespace MELMEREN.XSpace
{
	public class XCircularMesh : XMaterialMesh
	{
#region Construction

		public XCircularMesh(Vector2[] points, int segments, float angle)
			: base(CreateMesh(points, segments, angle), XMaterial.Default, 1)
		{
		}

		/// <summary>
		/// Unlike the material-less overload, this one also turns on UsingProgressiveMesh.
		/// </summary>
		public XCircularMesh(Vector2[] points, int segments, float angle, XMaterial material)
			: base(CreateMesh(points, segments, angle), material, 1)
		{
			UsingProgressiveMesh = true;
		}

#endregion Construction
#region Methods

		internal static unsafe Mesh CreateMesh(Vector2[] points, int segments, float angle)
		{
			if (points == null)
				throw new ArgumentNullException("points");
			else if (points.Length < 2)
				throw new ArgumentOutOfRangeException("points", points, String.Empty);
			else if (segments < 3)
				throw new ArgumentOutOfRangeException("segments", segments, String.Empty);

			// A non-zero sweep is reduced modulo 2π, and an exact multiple of 2π becomes a full 2π
			// rather than zero; for example, 4π reduces to 0 and is then reset to 2π.
			if (angle != 0)
			{
				angle %= (float) (Math.PI * 2);
				if (angle == 0)
					angle = (float) (Math.PI * 2);
			}

			CustomVertex.PositionNormalTextured vertex = new CustomVertex.PositionNormalTextured();

			int vertices = points.Length;
			int count = 0;
			int ring = 0;
			int segment = 0;

			float segmentAngle = (float) (angle / segments);
			float min = points[0].Y;
			float max = points[0].Y;
			for (int n = 1; n < points.Length; n++)
			{
				if (points[n].Y > max)
					max = points[n].Y;
				if (points[n].Y < min)
					min = points[n].Y;
			}
			// Tv is the vertex height scaled by this span, so the lowest profile point maps to 0
			// and the highest maps to 1.
			float height = max - min;

			XScreen screen = XSpace.DefaultScreen;
			// The device must be prepared before the Mesh constructor uses it.
			XSpace.DefaultScreen.CheckDevicePrepared();
			// Each ring holds segments+1 vertices, because the seam vertex is repeated so Tu can
			// run from 1 down to 0. Each band between two adjacent rings holds 2*segments
			// triangles, so 3 profile points with 4 segments give 15 vertices and 16 faces.
			Mesh mesh = new Mesh((vertices - 1) * (segments) * 2, vertices * (segments + 1),
				screen.MeshCreationFlags,
				CustomVertex.PositionNormalTextured.Format, XSpace.DefaultScreen.Device);

			VertexBuffer vb = mesh.VertexBuffer;
			GraphicsStream vertexStream = vb.Lock(0, 0, LockFlags.NoSystemLock);

			IndexBuffer ib = mesh.IndexBuffer;
            GraphicsStream indexStream = ib.Lock(0, 0, LockFlags.NoSystemLock);

			for (ring = 0; ring < vertices; ring++)
			{
				Vector2 point = points[((ring == vertices)?0:ring)];
				float radius = point.X;
				float y = point.Y;

				// The vertex at slice s has index count = ring*(segments+1)+s. The same slice on
				// the next ring is count+segments+1.
				for (segment = 0; segment < segments+1; segment++)
				{
					float x = radius * (float) Math.Sin(segment * segmentAngle);
					float z = radius * (float) Math.Cos(segment * segmentAngle);

					vertex.X = x;
					vertex.Y = y;
					vertex.Z = z;
					vertex.Tu = 1.0f -segment / (float) segments;
					vertex.Tv = (y - min) / height;

					GraphicsStreamUtility.Write(vertexStream, &vertex);

					// The last ring only supplies vertices, because each band's triangles are
					// emitted from its upper ring, and count only advances while triangles are
					// being emitted.
					if (ring != vertices - 1)
					{
						// This triangle joins the current vertex to the previous slice and the
						// current slice on the next ring. Slice 0 has no previous slice, so it is
						// skipped there.
						if (segment != 0)
						{
							GraphicsStreamUtility.Write(indexStream, ((ushort) (count)));
							GraphicsStreamUtility.Write(indexStream, ((ushort) (count + segments)));
							GraphicsStreamUtility.Write(indexStream, ((ushort) (count + segments + 1)));
						}
						// This triangle joins the current vertex, the next slice on this ring and
						// the current slice on the next ring. The last slice has no next slice, so
						// it is skipped there.
						if (segment != segments)
						{
							GraphicsStreamUtility.Write(indexStream, ((ushort) (count + 1)));
							GraphicsStreamUtility.Write(indexStream, ((ushort) (count)));
							GraphicsStreamUtility.Write(indexStream, ((ushort) (count + segments + 1)));
						}
						count++;
					}
				}
			}

			// Both buffers are unlocked before ComputeNormals, which works through the mesh on
			// their contents.
			ib.Unlock();
			vb.Unlock();

			mesh.ComputeNormals();
			return mesh;
		}

		internal static Mesh CreateHemisphereMesh(float radius, int rings, int segments, float angle)
		{
			if (segments < 3)
				throw new ArgumentOutOfRangeException("segments", segments, String.Empty);
			if (rings < 1)
				throw new ArgumentOutOfRangeException("rings", rings, String.Empty);

			// There are rings+1 points on a quarter arc, from the pole (0, radius) to the equator
			// (radius, 0). The extra point (0,0) closes the open base with a flat disc.
			Vector2[] points = new Vector2[rings + 2];
			float normal = (float) ((float) Math.PI / (2 * rings));

			for (int ring = 0; ring < rings+1; ring++)
			{
				float x = (float) Math.Sin(ring * normal) * radius;
				float y = (float) Math.Cos(ring * normal) * radius;

				points[ring] = new Vector2(x, y);
			}
			points[rings + 1] = new Vector2(0,0);

			return CreateMesh(points, segments, angle);
		}

		internal static Mesh CreateSphereMesh(float radius, int rings, int segments, float angle)
		{
			if (segments < 3)
				throw new ArgumentOutOfRangeException("segments", segments, String.Empty);
			if (rings < 1)
				throw new ArgumentOutOfRangeException("rings", rings, String.Empty);

			Vector2[] points = new Vector2[rings + 1];
			// The step is π/rings, so the rings+1 points run from the top pole (0, radius) to the
			// bottom pole (0, -radius).
			float normal = (float) ((float) Math.PI / (rings));

			for (int ring = 0; ring < rings+1; ring++)
			{
				float x = (float) Math.Sin(ring * normal) * radius;
				float y = (float) Math.Cos(ring * normal) * radius;

				points[ring] = new Vector2(x, y);
			}

			return CreateMesh(points, segments, angle);
		}

		internal static Mesh CreateCylinderMesh(float radius1, float radius2, float length, int segments, float angle)
		{
			if (segments < 3)
				throw new ArgumentOutOfRangeException("segments", segments, String.Empty);

			// The profile runs top axis, top rim (radius1), bottom rim (radius2), bottom axis, so
			// the revolved mesh has both end caps and a side that tapers when the radii differ.
			Vector2[] points = new Vector2[4];

			points[0].X = 0;
			points[0].Y = length / 2;

			points[1].X = radius1;
			points[1].Y = length / 2;

			points[2].X = radius2;
			points[2].Y = -length / 2;

			points[3].X = 0;
			points[3].Y = -length / 2;

			return CreateMesh(points, segments, angle);
		}

		internal static Mesh CreateTorusMesh(float innerRadius, float outerRadius, int sides, int rings, float angle)
		{
			if (sides < 3)
				throw new ArgumentOutOfRangeException("sides", sides, String.Empty);
			if (rings < 1)
				throw new ArgumentOutOfRangeException("rings", rings, String.Empty);

			// The profile is a circle of rings+1 points, where the last point repeats the first to
			// close the tube. With inner 1 and outer 3, ringRadius is 1 and offset is 2, so the
			// tube spans radii 1 to 3. The sides argument sets the slice count around the Y axis.
			Vector2[] points = new Vector2[rings + 1];

			float segment = (float) ((float) (2*Math.PI) / rings);
			float ringRadius = (outerRadius - innerRadius) / 2;
			float offset = innerRadius + ringRadius;

			for (int n = 0; n < rings+1; n++)
			{
				float x = (float) Math.Sin(n * segment) * ringRadius;
				float y = (float) Math.Cos(n * segment) * ringRadius;
				points[n] = new Vector2(x + offset, y);
			}

			return CreateMesh(points, sides, angle);
		}

#endregion Methods
	}

	public class XCylinderMesh : XMaterialMesh
	{
		public XCylinderMesh(float radius1, float radius2, float length, int stacks, float angle, XMaterial material)
			: base(XCircularMesh.CreateCylinderMesh(radius1, radius2, length, stacks, angle), material, 1)
		{
			UsingProgressiveMesh = true;
		}

		public XCylinderMesh(float radius1, float radius2, float length, int stacks, float angle)
			: this(radius1, radius2, length, stacks, angle, XMaterial.Default)
		{
		}

		protected override IXTextureMappingAlgorithm DefaultTextureMappingAlgorithm
		{
			get { return (XTextureMapping.SphericalAlgorithm); }
		}
	}

	public class XTorusMesh : XMaterialMesh
	{
		/// <summary>
		/// Replaces the base default texture mapping with the spherical algorithm.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override IXTextureMappingAlgorithm DefaultTextureMappingAlgorithm
		{
			get { return (XTextureMapping.SphericalAlgorithm); }
		}

		public XTorusMesh(float innerRadius, float outerRadius, int sides, int rings, float angle, XMaterial material)
			: base(XCircularMesh.CreateTorusMesh(innerRadius, outerRadius, sides, rings, angle), material, 1)
		{
			UsingProgressiveMesh = true;
		}

		public XTorusMesh(float innerRadius, float outerRadius, int sides, int rings, float angle)
			: this(innerRadius, outerRadius, sides, rings, angle, XMaterial.Default)
		{
		}
	}

	public class XTeapotMesh : XMaterialMesh
	{
#region Construction

		public XTeapotMesh(XMaterial material)
			: base(Mesh.Teapot(XSpace.DefaultScreen.Device), material, 1)
		{
			UsingProgressiveMesh = true;
		}

		public XTeapotMesh()
			: this(XMaterial.Default)
		{
		}

#endregion Construction
#region Methods

		/// <summary>
		/// The teapot uses cube mapping, where the cylinder and torus use spherical mapping.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override IXTextureMappingAlgorithm DefaultTextureMappingAlgorithm
		{
			get { return (XTextureMapping.CubeAlgorithm); }
		}

#endregion Methods
	}
}
