// Stands in for Managed DirectX: the D3DX mesh. The vertices, indices and attributes live in
// memory; intersection, normals, adjacency and the attribute table are computed for real.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.DirectX.Direct3D
{
	/// <summary>The creation options of a mesh.</summary>
	public struct MeshOptions
	{
		MeshFlags value;

		internal MeshOptions(MeshFlags value)
		{
			this.value = value;
		}

		public MeshFlags Value
		{
			get { return value; }
		}

		public bool Managed
		{
			get { return (value & MeshFlags.Managed) == MeshFlags.Managed; }
		}
	}

	/// <summary>A hit of a ray on a mesh face: the hit point is v0 + U (v1 - v0) + V (v2 - v0), at Dist times the ray direction from its origin.</summary>
	public struct IntersectInformation
	{
		public int FaceIndex;
		public float U;
		public float V;
		public float Dist;
	}

	/// <summary>A run of faces with the same attribute id.</summary>
	public struct AttributeRange
	{
		public int AttributeId;
		public int FaceStart;
		public int FaceCount;
		public int VertexStart;
		public int VertexCount;
	}

	/// <summary>A material and its texture file name, as stored in an X file.</summary>
	public struct ExtendedMaterial
	{
		public Material Material3D;
		public string TextureFilename;
	}

	/// <summary>What is common to meshes.</summary>
	public abstract class BaseMesh : IDisposable
	{
		internal VertexBuffer vertexBuffer;
		internal IndexBuffer indexBuffer;
		internal int[] attributes;
		internal MeshFlags options;
		internal VertexFormats vertexFormat;
		bool disposed;
		static int nextPointer;
		IntPtr pointer = new IntPtr(System.Threading.Interlocked.Increment(ref nextPointer));

		public bool Disposed
		{
			get { return disposed; }
		}

		/// <summary>A non-zero handle while the mesh lives, zero once it is disposed.</summary>
		public IntPtr UnmanagedComPointer
		{
			get { return disposed ? IntPtr.Zero : pointer; }
		}

		public VertexBuffer VertexBuffer
		{
			get { return vertexBuffer; }
		}

		public IndexBuffer IndexBuffer
		{
			get { return indexBuffer; }
		}

		public VertexFormats VertexFormat
		{
			get { return vertexFormat; }
		}

		public MeshOptions Options
		{
			get { return new MeshOptions(options); }
		}

		public int NumberFaces
		{
			get { return attributes.Length; }
		}

		public int NumberVertices
		{
			get { return vertexBuffer.Description.Size / VertexInformation.GetFormatSize(vertexFormat); }
		}

		/// <summary>Draws the faces of one attribute id; the stand-in device draws nothing.</summary>
		public void DrawSubset(int attributeId)
		{
			if (disposed)
				throw new ObjectDisposedException("mesh");
		}

		public void Dispose()
		{
			if (disposed)
				return;
			disposed = true;
			vertexBuffer.Dispose();
			indexBuffer.Dispose();
		}
	}

	/// <summary>A triangle mesh held in memory; it draws nothing.</summary>
	public partial class Mesh : BaseMesh
	{
		public Mesh(int numFaces, int numVertices, MeshFlags options, VertexFormats vertexFormat, Device device)
		{
			this.options = options;
			this.vertexFormat = vertexFormat;
			vertexBuffer = new VertexBuffer(VertexInformation.GetFormatSize(vertexFormat), numVertices, Usage.None, vertexFormat, Pool.Managed);
			indexBuffer = new IndexBuffer((options & MeshFlags.Use32Bit) != 0, numFaces * 3, Usage.None, Pool.Managed);
			attributes = new int[numFaces];
		}

		int Stride
		{
			get { return VertexInformation.GetFormatSize(vertexFormat); }
		}

		/// <summary>Locks the whole vertex buffer.</summary>
		public GraphicsStream LockVertexBuffer(LockFlags flags)
		{
			return vertexBuffer.Lock(0, 0, flags);
		}

		public void UnlockVertexBuffer()
		{
		}

		/// <summary>Locks the whole index buffer (three indices a face).</summary>
		public GraphicsStream LockIndexBuffer(LockFlags flags)
		{
			return indexBuffer.Lock(0, 0, flags);
		}

		public void UnlockIndexBuffer()
		{
		}

		/// <summary>The attribute id of each face; <see cref="UnlockAttributeBuffer"/> stores the array back.</summary>
		public int[] LockAttributeBufferArray(LockFlags flags)
		{
			return (int[])attributes.Clone();
		}

		public void UnlockAttributeBuffer(int[] dataAttribute)
		{
			if (dataAttribute != null)
				Array.Copy(dataAttribute, attributes, Math.Min(dataAttribute.Length, attributes.Length));
		}

		internal unsafe Vector3 Position(int vertex)
		{
			return *(Vector3*)((byte*)vertexBuffer.memory.Data + vertex * Stride);
		}

		/// <summary>The runs of consecutive faces that share an attribute id.</summary>
		public AttributeRange[] GetAttributeTable()
		{
			List<AttributeRange> table = new List<AttributeRange>();
			for (int face = 0; face < attributes.Length; )
			{
				AttributeRange range = new AttributeRange();
				range.AttributeId = attributes[face];
				range.FaceStart = face;
				int min = int.MaxValue, max = -1;
				for (; face < attributes.Length && attributes[face] == range.AttributeId; face++)
					for (int k = 0; k < 3; k++)
					{
						int index = indexBuffer[face * 3 + k];
						min = Math.Min(min, index);
						max = Math.Max(max, index);
					}
				range.FaceCount = face - range.FaceStart;
				range.VertexStart = min;
				range.VertexCount = max - min + 1;
				table.Add(range);
			}
			return table.ToArray();
		}

		/// <summary>Sets each vertex normal to the normalized sum of the normals of the faces around it.</summary>
		public unsafe void ComputeNormals()
		{
			int normalOffset = VertexInformation.ElementOffset(vertexFormat, DeclarationUsage.Normal, 0);
			if (normalOffset < 0)
				throw new InvalidCallException("The mesh has no normals.");
			int stride = Stride;
			Vector3[] normals = new Vector3[NumberVertices];
			for (int face = 0; face < NumberFaces; face++)
			{
				int i0 = indexBuffer[face * 3], i1 = indexBuffer[face * 3 + 1], i2 = indexBuffer[face * 3 + 2];
				Vector3 p0 = Position(i0);
				Vector3 n = Vector3.Cross(Position(i1) - p0, Position(i2) - p0);
				normals[i0] += n;
				normals[i1] += n;
				normals[i2] += n;
			}
			byte* data = (byte*)vertexBuffer.memory.Data;
			for (int i = 0; i < normals.Length; i++)
				*(Vector3*)(data + i * stride + normalOffset) = Vector3.Normalize(normals[i]);
		}

		/// <summary>Fills three entries a face: the face across each edge (edge k runs from corner k to corner k + 1), or -1. Vertices at the same position count as one.</summary>
		public void GenerateAdjacency(float epsilon, int[] adjacency)
		{
			Dictionary<Vector3, int> welded = new Dictionary<Vector3, int>();
			int[] key = new int[NumberVertices];
			for (int i = 0; i < key.Length; i++)
			{
				Vector3 p = Position(i);
				int first;
				if (!welded.TryGetValue(p, out first))
					welded[p] = first = i;
				key[i] = first;
			}
			Dictionary<long, int> edges = new Dictionary<long, int>();
			for (int i = 0; i < NumberFaces * 3; i++)
				adjacency[i] = -1;
			for (int face = 0; face < NumberFaces; face++)
				for (int k = 0; k < 3; k++)
				{
					int a = key[indexBuffer[face * 3 + k]], b = key[indexBuffer[face * 3 + (k + 1) % 3]];
					int other;
					if (edges.TryGetValue(((long)b << 32) | (uint)a, out other) && adjacency[other] == -1)
					{
						adjacency[face * 3 + k] = other / 3;
						adjacency[other] = face;
						edges.Remove(((long)b << 32) | (uint)a);
					}
					else
						edges[((long)a << 32) | (uint)b] = face * 3 + k;
				}
		}

		/// <summary>With <see cref="MeshFlags.OptimizeAttributeSort"/>, orders the faces by attribute id (keeping their order within an id).</summary>
		public void OptimizeInPlace(MeshFlags flags, int[] adjacencyIn)
		{
			if ((flags & MeshFlags.OptimizeAttributeSort) == 0)
				return;
			int n = NumberFaces;
			int[] order = new int[n];
			for (int i = 0; i < n; i++)
				order[i] = i;
			int[] attributeKeys = (int[])attributes.Clone();
			Array.Sort(attributeKeys, order);
			// Array.Sort is not stable: restore the original order within each attribute id.
			for (int start = 0; start < n; )
			{
				int end = start;
				while (end < n && attributeKeys[end] == attributeKeys[start])
					end++;
				Array.Sort(order, start, end - start);
				start = end;
			}
			int[] indices = new int[n * 3];
			for (int i = 0; i < n * 3; i++)
				indices[i] = indexBuffer[i];
			for (int i = 0; i < n; i++)
			{
				for (int k = 0; k < 3; k++)
					indexBuffer[i * 3 + k] = indices[order[i] * 3 + k];
				attributes[i] = attributeKeys[i];
			}
		}

		public void OptimizeInPlace(MeshFlags flags, GraphicsStream adjacencyIn)
		{
			OptimizeInPlace(flags, (int[])null);
		}

		/// <summary>True when the ray hits a face.</summary>
		public bool Intersect(Vector3 rayPos, Vector3 rayDir)
		{
			IntersectInformation[] hits;
			return Intersect(rayPos, rayDir, out hits);
		}

		/// <summary>The first face the ray hits (nearest to its origin, either side of the face).</summary>
		public bool Intersect(Vector3 rayPos, Vector3 rayDir, out IntersectInformation closestHit)
		{
			IntersectInformation[] hits;
			closestHit = new IntersectInformation();
			if (!Intersect(rayPos, rayDir, out hits))
				return false;
			closestHit = hits[0];
			foreach (IntersectInformation hit in hits)
				if (hit.Dist < closestHit.Dist)
					closestHit = hit;
			return true;
		}

		/// <summary>Every face the ray hits at or beyond its origin.</summary>
		public bool Intersect(Vector3 rayPos, Vector3 rayDir, out IntersectInformation[] allHits)
		{
			List<IntersectInformation> hits = new List<IntersectInformation>();
			for (int face = 0; face < NumberFaces; face++)
			{
				Vector3 v0 = Position(indexBuffer[face * 3]);
				Vector3 e1 = Position(indexBuffer[face * 3 + 1]) - v0;
				Vector3 e2 = Position(indexBuffer[face * 3 + 2]) - v0;
				// Moller-Trumbore: solve rayPos + t rayDir = v0 + u e1 + v e2.
				Vector3 p = Vector3.Cross(rayDir, e2);
				float det = Vector3.Dot(e1, p);
				if (det == 0)
					continue;
				Vector3 s = rayPos - v0;
				float u = Vector3.Dot(s, p) / det;
				if (u < 0 || u > 1)
					continue;
				Vector3 q = Vector3.Cross(s, e1);
				float v = Vector3.Dot(rayDir, q) / det;
				if (v < 0 || u + v > 1)
					continue;
				float t = Vector3.Dot(e2, q) / det;
				if (t < 0)
					continue;
				IntersectInformation hit = new IntersectInformation();
				hit.FaceIndex = face;
				hit.U = u;
				hit.V = v;
				hit.Dist = t;
				hits.Add(hit);
			}
			allHits = hits.ToArray();
			return allHits.Length > 0;
		}

		/// <summary>A copy of the mesh in another vertex format: the elements both formats have are copied, new ones start at zero.</summary>
		public unsafe Mesh Clone(MeshFlags options, VertexFormats vertexFormat, Device device)
		{
			Mesh clone = new Mesh(NumberFaces, NumberVertices, options, vertexFormat, device);
			int sourceStride = Stride, targetStride = clone.Stride;
			byte* source = (byte*)vertexBuffer.memory.Data, target = (byte*)clone.vertexBuffer.memory.Data;
			foreach (VertexElement element in VertexInformation.DeclaratorFromFormat(vertexFormat))
			{
				int sourceOffset = VertexInformation.ElementOffset(this.vertexFormat, element.DeclarationUsage, element.UsageIndex);
				if (sourceOffset < 0)
					continue;
				int size = VertexInformation.ElementSize(element.DeclarationUsage, vertexFormat);
				for (int i = 0; i < NumberVertices; i++)
					VertexBuffer.Copy(new IntPtr(source + i * sourceStride + sourceOffset), new IntPtr(target + i * targetStride + element.Offset), size);
			}
			for (int i = 0; i < NumberFaces * 3; i++)
				clone.indexBuffer[i] = indexBuffer[i];
			Array.Copy(attributes, clone.attributes, attributes.Length);
			return clone;
		}

		/// <summary>Cleaning finds nothing to mend in the stand-in's meshes: a copy with the same adjacency.</summary>
		public static Mesh Clean(CleanType cleanType, Mesh mesh, int[] adjacency, out int[] adjacencyOut)
		{
			adjacencyOut = adjacency == null ? null : (int[])adjacency.Clone();
			return mesh.Clone(mesh.options, mesh.vertexFormat, null);
		}

		/// <summary>Cleaning finds nothing to mend in the stand-in's meshes: a copy, the adjacency copied across.</summary>
		public static Mesh Clean(CleanType cleanType, Mesh mesh, GraphicsStream adjacency, GraphicsStream adjacencyOut)
		{
			if (adjacency != null && adjacencyOut != null && adjacency != adjacencyOut)
			{
				byte[] data = new byte[adjacency.Length];
				adjacency.Position = 0;
				adjacency.Read(data, 0, data.Length);
				adjacencyOut.Position = 0;
				adjacencyOut.Write(data, 0, (int)Math.Min(data.Length, adjacencyOut.Length));
			}
			return mesh.Clone(mesh.options, mesh.vertexFormat, null);
		}

		/// <summary>A flat regular polygon of <paramref name="sides"/> edges of the given length, centred on the origin in the z = 0 plane, facing -z.</summary>
		public static unsafe Mesh Polygon(Device device, float length, int sides)
		{
			Mesh mesh = new Mesh(sides, sides + 1, MeshFlags.Managed, VertexFormats.PositionNormal, device);
			float radius = length / (2 * (float)Math.Sin(Math.PI / sides));
			CustomVertex.PositionNormal* v = (CustomVertex.PositionNormal*)mesh.vertexBuffer.memory.Data;
			v[0].Nz = -1;
			for (int i = 0; i < sides; i++)
			{
				double angle = 2 * Math.PI * i / sides;
				v[i + 1].X = radius * (float)Math.Cos(angle);
				v[i + 1].Y = radius * (float)Math.Sin(angle);
				v[i + 1].Nz = -1;
				mesh.indexBuffer[i * 3] = 0;
				mesh.indexBuffer[i * 3 + 1] = (i + 1) % sides + 1;
				mesh.indexBuffer[i * 3 + 2] = i + 1;
			}
			return mesh;
		}

		/// <summary>The stand-in has no teapot data: an axis-aligned box of size 3 x 1.6 x 2 (about the teapot's extent) centred on the origin.</summary>
		public static Mesh Teapot(Device device)
		{
			return Box(device, new Vector3(-1.5f, -0.8f, -1f), new Vector3(1.5f, 0.8f, 1f));
		}

		/// <summary>The stand-in makes no glyph outlines: a box over the text's extent (em height 1, <paramref name="extrusion"/> deep from z = 0).</summary>
		public static Mesh TextFromFont(Device device, System.Drawing.Font font, string text, float deviation, float extrusion)
		{
			float width;
			using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(1, 1))
			using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b))
				width = g.MeasureString(text, font).Width / font.Height;
			return Box(device, new Vector3(0, 0, 0), new Vector3(Math.Max(width, 0.01f), 1, Math.Max(extrusion, 0.01f)));
		}

		static unsafe Mesh Box(Device device, Vector3 min, Vector3 max)
		{
			Mesh mesh = new Mesh(12, 24, MeshFlags.Managed, VertexFormats.PositionNormal, device);
			CustomVertex.PositionNormal* v = (CustomVertex.PositionNormal*)mesh.vertexBuffer.memory.Data;
			Vector3[] normals = { new Vector3(-1, 0, 0), new Vector3(1, 0, 0), new Vector3(0, -1, 0), new Vector3(0, 1, 0), new Vector3(0, 0, -1), new Vector3(0, 0, 1) };
			for (int side = 0; side < 6; side++)
			{
				Vector3 n = normals[side];
				int axis = n.X != 0 ? 0 : n.Y != 0 ? 1 : 2;
				for (int corner = 0; corner < 4; corner++)
				{
					// The two other axes walk the face's corners in order.
					bool a = corner == 1 || corner == 2, b = corner >= 2;
					float[] p = new float[3];
					p[axis] = (axis == 0 ? n.X : axis == 1 ? n.Y : n.Z) > 0 ? Get(max, axis) : Get(min, axis);
					p[(axis + 1) % 3] = a ? Get(max, (axis + 1) % 3) : Get(min, (axis + 1) % 3);
					p[(axis + 2) % 3] = b ? Get(max, (axis + 2) % 3) : Get(min, (axis + 2) % 3);
					int i = side * 4 + corner;
					v[i].X = p[0]; v[i].Y = p[1]; v[i].Z = p[2];
					v[i].Nx = n.X; v[i].Ny = n.Y; v[i].Nz = n.Z;
				}
				bool flip = (axis == 0 ? n.X : axis == 1 ? n.Y : n.Z) < 0;
				int[] order = flip ? new int[] { 0, 2, 1, 0, 3, 2 } : new int[] { 0, 1, 2, 0, 2, 3 };
				for (int k = 0; k < 6; k++)
					mesh.indexBuffer[side * 6 + k] = side * 4 + order[k];
			}
			return mesh;
		}

		static float Get(Vector3 v, int axis)
		{
			return axis == 0 ? v.X : axis == 1 ? v.Y : v.Z;
		}
	}

	/// <summary>A mesh whose detail can be reduced. The stand-in keeps every face.</summary>
	public class ProgressiveMesh : BaseMesh
	{
		public ProgressiveMesh(Mesh mesh, int[] adjacency, float[] vertexWeights, int minValue, MeshFlags options)
		{
			Mesh copy = mesh.Clone(mesh.options, mesh.vertexFormat, null);
			vertexBuffer = copy.vertexBuffer;
			indexBuffer = copy.indexBuffer;
			attributes = copy.attributes;
			this.options = mesh.options;
			vertexFormat = mesh.vertexFormat;
		}

		/// <summary>Keeps every face (the stand-in does no simplification).</summary>
		public void TrimByFaces(int newFacesMin, int newFacesMax)
		{
		}
	}

	/// <summary>Bounding volumes of vertex data.</summary>
	public static class Geometry
	{
		/// <summary>The centre (midpoint of the bounding box) and radius of a sphere around the vertices read from the stream's current position.</summary>
		public static unsafe float ComputeBoundingSphere(GraphicsStream pointsFvf, int numVertices, VertexFormats vertexFormat, out Vector3 center)
		{
			int stride = VertexInformation.GetFormatSize(vertexFormat);
			byte* data = (byte*)pointsFvf.InternalDataPointer + pointsFvf.Position;
			center = new Vector3();
			if (numVertices <= 0)
				return 0;
			Vector3 min = *(Vector3*)data, max = min;
			for (int i = 1; i < numVertices; i++)
			{
				Vector3 p = *(Vector3*)(data + i * stride);
				min = new Vector3(Math.Min(min.X, p.X), Math.Min(min.Y, p.Y), Math.Min(min.Z, p.Z));
				max = new Vector3(Math.Max(max.X, p.X), Math.Max(max.Y, p.Y), Math.Max(max.Z, p.Z));
			}
			center = (min + max) * 0.5f;
			float radius = 0;
			for (int i = 0; i < numVertices; i++)
				radius = Math.Max(radius, (*(Vector3*)(data + i * stride) - center).Length());
			return radius;
		}
	}
}
